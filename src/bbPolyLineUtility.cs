using UnityEngine;

/// <summary>
/// Poly-line and spline helpers.
/// </summary>
public static class bbPolyLineUtility
{
	/// <summary>
	/// Samples the uniform Catmull-Rom segment from knots[index] (t = 0) to knots[index + 1]
	/// (t = 1). The neighbouring knots shape the tangents; at the ends of an open line the end knot
	/// stands in for the missing neighbour, and a closed line wraps around. Returns false, with
	/// result zero, when the segment does not exist.
	/// </summary>
	public static bool CatmullRomSplineSample(out Vector3 result, Vector3[] knots, int index, float t, bool closed)
	{
		result = Vector3.zero;

		int count = knots == null ? 0 : knots.Length;
		if (count < 2 || index < 0 || index >= (closed ? count : count - 1))
		{
			return false;
		}

		Vector3 p0 = knots[closed ? (index - 1 + count) % count : Mathf.Max(index - 1, 0)];
		Vector3 p1 = knots[index];
		Vector3 p2 = knots[(index + 1) % count];
		Vector3 p3 = knots[closed ? (index + 2) % count : Mathf.Min(index + 2, count - 1)];

		float t2 = t * t;
		float t3 = t2 * t;
		result = 0.5f * (2f * p1 + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t2 + (3f * p1 - p0 - 3f * p2 + p3) * t3);
		return true;
	}
}
