/*
 * Sets an AudioSource's pitch and volume from this transform's speed, taken each frame as position
 * change over frame time and mapped through two curves.
 */
using QualaTorUnitySDK.Utils;
using UnityEngine;

public class MovementAudio : MonoBehaviour
{
    [SerializeField] private AudioSource source;
    [SerializeField] private AnimationCurve pitchCurve;
    [SerializeField] private AnimationCurve volumeCurve;
    [SerializeField] private float maxVolume = 1.0f, minVolume, minPitch = 1.0f, maxPitch = 1.0f, minSpeed = 1.0f, maxSpeed = 1.0f;
    [SerializeField] private bool calibrate;
    [SerializeField] private float currentSpeed = 1.0f;
    protected Vector3 lastPosition;
    protected Vector3 velocity; 
    
    void Start ()
    {
        lastPosition = transform.position;
    }
    
    void Update ()
    {
        velocity = (transform.position - lastPosition) / Time.deltaTime;
        currentSpeed = velocity.magnitude;
        
        // Calibrate mode raises maxSpeed to the fastest speed seen and rebuilds both curves as
        // straight lines from the min to the max values; e.g. speeds 1 to 5 and pitch 1 to 2 give
        // pitch 1.5 at speed 3.
        if(calibrate)
        {
            maxSpeed = Mathf.Max(maxSpeed, velocity.magnitude);
            pitchCurve.keys = AnimationCurve.Linear(minSpeed, minPitch, maxSpeed, maxPitch).keys;
            volumeCurve.keys = AnimationCurve.Linear(minSpeed, minVolume, maxSpeed, maxVolume).keys;
        }

        lastPosition = transform.position;
        source.pitch = pitchCurve.Evaluate(currentSpeed);
        source.volume = volumeCurve.Evaluate(currentSpeed);
    }
}
