using UnityEngine;

/// <summary>
/// Limits the range an AnimationCurve field shows in the inspector to the rectangle x, y,
/// width, height. Editor display only.
/// </summary>
public class CurveAttribute : PropertyAttribute
{
	public readonly Rect range;

	public CurveAttribute(float x, float y, float width, float height)
	{
		range = new Rect(x, y, width, height);
	}
}
