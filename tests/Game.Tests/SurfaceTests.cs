/*
 * Drives two game components through the engine's input surfaces: a UI click on a toggle must
 * reach FullscreenToggle, and a mouse position projected from a world point must be picked back on
 * the ground plane.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>The engine surfaces as the game's own components use them: clicks and picking.</summary>
public class SurfaceTests : EngineTest
{
	[Fact]
	public void ClickOnAToggleReachesTheGameListener()
	{
		var canvas = new GameObject("canvas", typeof(RectTransform)).AddComponent<Canvas>();
		new GameObject("events").AddComponent<EventSystem>();
		var toggle = new GameObject("toggle", typeof(RectTransform)).AddComponent<Toggle>();
		toggle.transform.SetParent(canvas.transform, false);
		var fullscreen = toggle.gameObject.AddComponent<FullscreenToggle>();
		fullscreen.toggleButton = toggle;
		// Fullscreen is switched off while the listener is disabled, so the click below starts
		// from a known windowed state.
		fullscreen.enabled = false;
		Screen.fullScreen = false;
		fullscreen.enabled = true;

		EventSystem.Click(toggle.gameObject);
		Assert.True(Screen.fullScreen);

		// With the listener disabled, the click only flips the toggle and leaves fullscreen as it
		// was.
		fullscreen.enabled = false;
		EventSystem.Click(toggle.gameObject);
		Assert.True(Screen.fullScreen);
		Assert.False(toggle.isOn);
	}

	[Fact]
	public void ThePointAimedAtOnScreenIsThePointTheGamePicks()
	{
		var camera = new GameObject("camera").AddComponent<Camera>();
		camera.tag = "MainCamera";
		camera.transform.position = new Vector3(3f, 10f, -6f);
		camera.transform.LookAt(Vector3.zero);
		var aimed = new Vector3(1.5f, 0f, 2.6f);
		// The mouse sits exactly on the screen projection of the aimed point.
		Input.SetMousePosition(camera.WorldToScreenPoint(aimed));

		Vector3 picked;
		// The plane with normal up at distance zero is the ground; x and z must match to three
		// decimals.
		Assert.True(bbCameraUtility.MouseOnPlane(out picked, Vector3.up, 0f));
		Assert.Equal(aimed.x, picked.x, 3);
		Assert.Equal(aimed.z, picked.z, 3);

		// Far above the screen's top, the ray misses the ground, so nothing is picked.
		Input.SetMousePosition(new Vector3(Screen.width / 2f, Screen.height + 4000f, 0f));
		Assert.False(bbCameraUtility.MouseOnPlane(out picked, Vector3.up, 0f));
	}
}
