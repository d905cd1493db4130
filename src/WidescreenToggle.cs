/*
 * Mirrors Widescreen.Wide on this object's Toggle; isOn is synced before the listener attaches, so
 * syncing doesn't write the setting back.
 */
using UnityEngine;
using UnityEngine.UI;

public class WidescreenToggle : MonoBehaviour
{
	private Toggle _toggle;

	private void OnEnable()
	{
		if (_toggle == null)
		{
			_toggle = GetComponent<Toggle>();
		}
		_toggle.isOn = Widescreen.Wide;
		_toggle.onValueChanged.AddListener(ToggleWidescreen);
	}

	private void OnDisable()
	{
		_toggle.onValueChanged.RemoveListener(ToggleWidescreen);
	}

	private void ToggleWidescreen(bool value)
	{
		Widescreen.Wide = value;
	}
}
