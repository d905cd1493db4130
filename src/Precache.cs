/*
 * Puts each listed material on this renderer in turn, keeping each one for three frames.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Precache : MonoBehaviour {

	public List<Material> materials;

	private IEnumerator Start(){
		foreach (Material mat in materials) {
			GetComponent<Renderer>().material = mat;
			yield return null;
			yield return null;
			yield return null;
		}
	}
}
