/*
 * Rocks the object about Z as a sine of time; the defaults give plus or minus 5 degrees with a
 * period of about 12.6 s (2π / 0.5).
 */
using UnityEngine;

public class Wobbler : MonoBehaviour {
	[SerializeField]
	private float _phase = 0.0f;
	[SerializeField]
	private float _speed = 0.5f;
	[SerializeField]
	private float _amplitude = 5.0f;
	

	// Update is called once per frame
	void Update () {
		transform.localEulerAngles = new Vector3(0.0f,0.0f, Mathf.Sin(Time.time * _speed + _phase) * _amplitude);
	}
}
