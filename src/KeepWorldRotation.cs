/*
 * Resets the object's world rotation to identity every frame, so it takes no rotation from its
 * parent.
 */
using UnityEngine;

public class KeepWorldRotation : MonoBehaviour
{
    Quaternion identity = Quaternion.identity;

    void Update()
    {
        transform.rotation = identity;
    }
}
