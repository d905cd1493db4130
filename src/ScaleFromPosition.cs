/*
 * Each frame stretches Y by the reference's local height and scales X and Z by its inverse.
 */
using UnityEngine;

public class ScaleFromPosition : MonoBehaviour {
    public Transform referenceTransform;
    void Update () {
        float localY = referenceTransform.localPosition.y;
        this.transform.localScale = new Vector3(1 / localY, localY, 1 / localY);
	}
}
