/*
 * Shows VersionInfo.BundleVersion in this object's Text each time it is enabled, looking the Text
 * up if unassigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class VersionText : MonoBehaviour
{
	public Text versionText;

	private void Reset()
	{
		versionText = GetComponent<Text>();
	}

	private void OnEnable()
	{
		if (versionText == null)
		{
			versionText = GetComponent<Text>();
		}
		if ((bool)versionText)
		{
			versionText.text = VersionInfo.BundleVersion;
		}
	}
}
