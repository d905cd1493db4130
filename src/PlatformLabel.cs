/*
 * Sets a UI text and, optionally, its alignment to desktop or mobile variants each time it is
 * enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlatformLabel : MonoBehaviour {

	public Text label;

	[Multiline( 5 )]
	public string desktopText;
		
	public bool overrideDesktopPivot = false;
	public TextAnchor desktopPivot;

	[Multiline( 5 )]
	public string mobileText;

	public bool overrideMobilePivot = false;
	public TextAnchor mobilePivot;
	
	void Reset(){
		OnValidate ();
	}
	
	void OnEnable(){
		if(label != null){
			label.text = GameController.IsMobile ? mobileText : desktopText;

			if(!GameController.IsMobile && overrideDesktopPivot){
				label.alignment = desktopPivot;
			}else if(GameController.IsMobile && overrideMobilePivot){
				label.alignment = mobilePivot;
			}
		}
	}

	/// <summary>
	/// Only when no label is assigned: it takes the Text on this object and copies its text into
	/// both variants as a starting point.
	/// </summary>
	void OnValidate(){
		if (label == null) {
			label = GetComponent<Text>();

			if(label != null){
				desktopText = label.text;
				mobileText = label.text;
			}
		}
	}
}
