// The scenes of the game's build, made in code from the game's own components, in build order.
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Scenes
{
	public static void Register()
	{
		Assets.Load();
		SceneManager.sceneLoaded += (scene, mode) =>
		{
			// Root objects whose scene reports build index -1 are those Unity keeps outside the
			// loaded scenes, such as ones marked DontDestroyOnLoad. The log lists them after every
			// load.
			var kept = Object.FindObjectsOfType<GameObject>().Where(go => go.transform.parent == null && go.scene.buildIndex == -1);
			Debug.Log(string.Format("[host] scene {0} '{1}' loaded; kept across scenes: {2}", scene.buildIndex, scene.name,
				string.Join(", ", kept.Select(go => go.name))));
		};
		// boot is added first, and the other scenes follow in the order given here.
		SceneManager.AddScene("boot", Boot);
		SceneManager.AddScene("splash", FrontScenes.Splash);
		SceneManager.AddScene("intro", FrontScenes.Intro);
		SceneManager.AddScene("mainLevelLoad", FrontScenes.MainLevelLoad);
		SceneManager.AddScene("mainLevel", MainLevel.Build);
		SceneManager.AddScene("credits", FrontScenes.Credits);
		SceneManager.AddScene("endGameCredits", FrontScenes.EndGameCredits);
		SceneManager.AddScene("demoEnd", FrontScenes.DemoEnd);
	}

	static void Boot()
	{
		var initialize = new GameObject("Initialize").AddComponent<Initialize>();
		initialize.initializeGameObjects = Assets.Persistent();
		// MainLevelAudio.Boot creates the Mixer that mainLevel's volume sliders later use. It must
		// therefore run in boot, before MainLevelAudio.Build.
		MainLevelAudio.Boot();
	}
}
