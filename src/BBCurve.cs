/*
 * Serializable pairing of a name with an AnimationCurve that is edited through CurveAttribute.
 */
using UnityEngine;

[System.Serializable]
public class BBCurve{
	public string name;
	[CurveAttribute(0f,-1f,1f,2f)]
	public AnimationCurve curve;
}
