/*
 * Rocks the object's local rotation with per-axis sine and cosine waves, offset by a random start
 * phase.
 */
using UnityEngine;

public class Sway : MonoBehaviour
{
    float _phase;
    [SerializeField]
    Vector3 _time = Vector3.one;
    [SerializeField]
    Vector3 _scale = Vector3.one;

    void Start()
    {
        // A random phase between 0 and 1 second keeps swaying objects out of step.
        _phase = Random.value;
    }

    // Update is called once per frame
    void Update()
    {
        var time = Time.time + _phase;
        var rot = Quaternion.Euler(
            Mathf.Sin(time * _time.x) * _scale.x,
            Mathf.Sin(time * _time.y) * _scale.y,
            Mathf.Cos(time * _time.z) * _scale.z
        );
        transform.localRotation = rot;
    }
}
