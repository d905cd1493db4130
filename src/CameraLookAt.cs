/*
 * Aims mainCamera at lookAtTarget every frame and tracks a current camera position and target
 * pair. The pan methods store a new pair and report whether it changed, and CameraPanImmediate
 * also moves the camera there at once. CameraPanClear forgets the pair.
 */
using UnityEngine;

public class CameraLookAt : MonoBehaviour 
{
	public Camera mainCamera;
	public Transform lookAtTarget;
	
	public Transform arenaTarget;
	public Transform menuTarget;
	
	public OrbitCamera orbit;
	
	public float blendSpeed = 0.1f;
	public float targetBlendSpeed = 0.1f;
	public float distance = 10;
	
	Transform cameraPosition;
	Transform target;

	public float multiplier = 1;

	void Update () 
	{
		mainCamera.transform.LookAt(lookAtTarget);
	}
	
	void MenuActive(bool setActive)
	{
		multiplier = 1;
	}

	public bool CameraPan(Transform camPosition, Transform camTarget)
	{
		multiplier = 1;
		
		// Returns false when the pair is unchanged, e.g. a repeat call with the same transforms.
		if(cameraPosition == camPosition && 
		   target == camTarget)
		{
			return false;
		}

		cameraPosition = camPosition;
		target = camTarget;
		
		return true;
	}
	
	public bool CameraPanImmediate(Transform camPosition, Transform camTarget)
	{	
		multiplier = 1;
		
		if(cameraPosition == camPosition && 
		   target == camTarget)
		{
			return false;
		}

		cameraPosition = camPosition;
		target = camTarget;
		
		mainCamera.transform.position = cameraPosition.position;
		mainCamera.transform.LookAt(target);
		
		return true;
	}
	
	public bool CameraPanClear(Transform camPosition, Transform camTarget)
	{
		// Returns false only when both the position and the target differ; a match on either one
		// clears the pair.
		if(cameraPosition != camPosition && 
		   target != camTarget)
		{
			return false;
		}
		
		cameraPosition = null;
		target = null;
		
		return true;
	}
}
