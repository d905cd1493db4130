/*
 * Spins a trim piece about axis and tints its material with the palette entry picked by the
 * profile's wing color index, which is re-read every frame.
 */
using UnityEngine;
public class WispTrim : MonoBehaviour {
	public Color color = Color.white;
	public Color[] colors;
	protected int colorIndex;
	public float speed;
	public bool useTimeCurve;
	public float timeScale;
	public AnimationCurve timeCurve;
	//Directedness!
	public Vector3 axis = Vector3.up;
	public int ColorIndex {
		get {
			return colorIndex;
		}
		set {
			int mod = colors.Length;
			colorIndex = value % mod;
			color = colors[colorIndex];
		}
	}

	public void UpdateColor(){
		ColorIndex = ProfileController<Profiles, Profile>.CurrentProfile.spriteColors.MetricGet("WispWing" );
	}

	void Update () {
		UpdateColor();
		GetComponent<Renderer>().material.color = color;
		if (useTimeCurve) {
			// With the curve, the angle is set outright to speed times the curve value at
			// Time.time / timeScale; otherwise the piece turns speed degrees per second.
			transform.localRotation = Quaternion.AngleAxis (speed * timeCurve.Evaluate (Time.time / timeScale), axis);
		} else {
			transform.Rotate (axis, speed * Time.deltaTime);
		}
	}
}
