/*
 * When enabled, shows "Build #" followed by GameController.BuildNumber in the label.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class BuildNumber : MonoBehaviour
{
	[SerializeField]
	Text _label = null;
	
	void OnEnable()
	{
		Set(GameController.BuildNumber);
	}
	
	void Set(string buildNumber)
	{
		if(_label != null)
		{
			_label.text = "Build #" + buildNumber;
		}
	}
}
