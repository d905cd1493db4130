using UnityEngine;

/// <summary>
/// Geometry helpers.
/// </summary>
public static class bbGeometryUtility
{
	/// <summary>
	/// Squared distance between two points on the XZ plane; y is ignored.
	/// </summary>
	public static float SqrDistanceXZ(Vector3 a, Vector3 b)
	{
		float x = a.x - b.x;
		float z = a.z - b.z;
		return x * x + z * z;
	}
}
