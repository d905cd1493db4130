/*
 * Turns the object about axis. By default it rotates at speed degrees per second. With
 * useTimeCurve, it instead sets an absolute local angle of speed times timeCurve, sampled at
 * Time.time / timeScale.
 */
using UnityEngine;


public class Spin : MonoBehaviour
{
	public Vector3 axis = Vector3.up; 
	public Space   space = Space.Self; 
	public float speed; 
	public bool  useTimeCurve;
	public float timeScale;
	public AnimationCurve timeCurve;
	public bool randomizedWarmup;

	// Use this for initialization
	void Start () 
	{
		if (randomizedWarmup)
		{
			// In curve mode, Update overwrites this random rotation on the first frame.
			if (useTimeCurve)
				transform.localRotation = Quaternion.AngleAxis(Random.value * 360f, axis);
			else
				transform.Rotate(axis, Random.value * 360f, space);
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (useTimeCurve)
	 		transform.localRotation = Quaternion.AngleAxis(speed * timeCurve.Evaluate(Time.time / timeScale), axis);
		else	
			transform.Rotate(axis, speed * Time.deltaTime, space);
	}
}
