/*
 * Sets a uniform local scale on Awake: mobileScale when GameController.IsMobile is true,
 * desktopScale otherwise.
 */
using UnityEngine;

public class ScaleByPlatform : MonoBehaviour {
    public float desktopScale = 1f;
    public float mobileScale = 1.5f;


	void Awake () {
        this.transform.localScale = Vector3.one * this.Scale;
	}

    public float Scale {
        get {
            return GameController.IsMobile ? mobileScale : desktopScale;
        }
    }
}
