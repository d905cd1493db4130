/*
 * Copies the driver's rotation each physics step, with its x Euler angle multiplied by factor.
 */
using UnityEngine;

public class TransformDriver : MonoBehaviour 
{
    public float factor = -1;

    public Transform driver;

    void FixedUpdate()
    {
        var eulers = driver.rotation.eulerAngles;
        eulers.x *= factor;

        transform.rotation = Quaternion.Euler(eulers);
    }
}
