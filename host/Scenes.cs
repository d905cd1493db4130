// The scenes of the game's build, made in code from the game's own components, in build order.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Scenes
{
	public static void Register()
	{
		SceneManager.sceneLoaded += (scene, mode) =>
		{
			var kept = Object.FindObjectsOfType<GameObject>().Where(go => go.transform.parent == null && go.scene.buildIndex == -1);
			Debug.Log(string.Format("[host] scene {0} '{1}' loaded; kept across scenes: {2}", scene.buildIndex, scene.name,
				string.Join(", ", kept.Select(go => go.name))));
		};
		SceneManager.AddScene("boot", Boot);
		SceneManager.AddScene("splash", () => { });
	}

	/// <summary>The prefabs Initialize copies and keeps across scenes.</summary>
	static List<GameObject> PersistentPrefabs()
	{
		var prefabs = new List<GameObject>();
		EngineLoop.CreateAssets(() =>
		{
			prefabs.Add(new GameObject("SteamManager", typeof(SteamManager)));
		});
		return prefabs;
	}

	static void Boot()
	{
		var initialize = new GameObject("Initialize").AddComponent<Initialize>();
		initialize.initializeGameObjects = PersistentPrefabs();
	}
}
