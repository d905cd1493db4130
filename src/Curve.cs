using UnityEngine;

// A Catmull-Rom spline is identified by the number of points in the "knot vector".
// A knot vector is just another term for points.
// "Knots" mean control points in most splines.
// As such, a Catmull-Rom spline with N knots will be constructed from N-1 splines.
// Example to construct a 4-knot spline :
//
// V0 ----------- V1  ----------- V2 ----------- V3
// |               |                 |               |
// |               |                 |               |
// |               |                 |               |
//Spline 1       S2                  S3

public struct Curve
{
	private Vector3[] _knots;
	private float _segmentAlpha;
	private bool _closed;
	
	public Curve( Vector3[] points )
	{
		_knots = null;

		_segmentAlpha = 0.0f;
		_closed = false;

		Set(points);
	}
	
	public void Set(Vector3[] points)
	{
		Set(points, false);	
	}

	public void Set(Vector3[] points, bool closed)
	{
		_knots = points;
		// Each knot-to-knot segment covers this share of the 0..1 range, e.g. 3 knots give 0.5 per
		// segment; fewer than 2 knots divides by zero.
		_segmentAlpha = 1.0f / (_knots.Length - 1);	

		_closed = closed;
	}
	
	public Vector3 Sample(float alpha)
	{
		// Alpha is clamped, so values outside 0..1 sample the ends.
		alpha = Mathf.Clamp01(alpha);

		Vector3 result = Vector3.zero;
		// Segment index for alpha; e.g. 3 knots and alpha 0.75 give index 1.
		int index = Mathf.FloorToInt((_knots.Length-1) * alpha);
		// Alpha 1 would index past the last segment, so the last knot is returned directly.
		if (index >= _knots.Length-1)
		{
			return _knots[_knots.Length-1];
		}
		// Local parameter within the segment; e.g. alpha 0.75 with segment 0.5 gives 0.25 / 0.5 =
		// 0.5.
		if (!bbPolyLineUtility.CatmullRomSplineSample(out result, _knots, index, alpha % _segmentAlpha / _segmentAlpha, _closed))
		{
			Debug.LogFormat("!!{0} {1} {2}", index, alpha % _segmentAlpha, _knots.Length);
		}

		return result;
	}
}
