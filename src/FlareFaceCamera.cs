/*
 * Every frame, turns this object to face the main camera.
 */
using UnityEngine;

public class FlareFaceCamera : MonoBehaviour 
{
	private void Update()
	{
		transform.LookAt(Camera.main.transform);
	}
}
