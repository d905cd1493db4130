/*
 * Binds a UI toggle to fullscreen. On enable, it shows the current state and listens for changes,
 * which set Screen.fullScreen; the listener is removed on disable.
 */
using UnityEngine;
using UnityEngine.UI;

public class FullscreenToggle : MonoBehaviour 
{
	public Toggle toggleButton;

	private void OnEnable()
	{
		toggleButton.isOn = Screen.fullScreen;
		toggleButton.onValueChanged.AddListener(ToggleFullscreen);
	}
	
	private void OnDisable()
	{
		toggleButton.onValueChanged.RemoveListener(ToggleFullscreen);
	}

	private void ToggleFullscreen(bool value)
	{
		Screen.fullScreen = value;
	}	
}
