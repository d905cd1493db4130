using UnityEngine;

/// <summary>
/// Camera helpers.
/// </summary>
public static class bbCameraUtility
{
	/// <summary>
	/// Casts the ray from Camera.main through Input.mousePosition onto the plane given by normal
	/// and distance (as in Plane(normal, distance)). Returns false, with point zero, when there is
	/// no main camera or the ray does not meet the plane in front of the camera.
	/// </summary>
	public static bool MouseOnPlane(out Vector3 point, Vector3 normal, float distance)
	{
		point = Vector3.zero;

		Camera camera = Camera.main;
		if (camera == null)
		{
			return false;
		}

		Ray ray = camera.ScreenPointToRay(Input.mousePosition);
		float enter;
		if (!new Plane(normal, distance).Raycast(ray, out enter))
		{
			return false;
		}

		point = ray.GetPoint(enter);
		return true;
	}
}
