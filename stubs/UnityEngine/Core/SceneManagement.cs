// Stand-in for Unity's SceneManager (UnityEngine.SceneManagement): scenes the host registers, built in code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single = 0,
		Additive = 1
	}

	public struct Scene
	{
		internal int handle;

		public string name { get; internal set; }
		public int buildIndex { get; internal set; }
		public bool isLoaded { get { return handle != 0 && (handle == SceneManager.ActiveHandle || buildIndex == -1); } }

		public bool IsValid()
		{
			return handle != 0;
		}

		public GameObject[] GetRootGameObjects()
		{
			int h = handle;
			return EngineLoop.SceneObjects().Where(go => go.transform.parent == null && SceneManager.SceneFor(go).handle == h).ToArray();
		}

		public static bool operator ==(Scene a, Scene b) { return a.handle == b.handle; }
		public static bool operator !=(Scene a, Scene b) { return a.handle != b.handle; }
		public override bool Equals(object other) { return other is Scene s && s.handle == handle; }
		public override int GetHashCode() { return handle; }
	}

	public static class SceneManager
	{
		static readonly List<(string name, Action build)> _scenes = new List<(string, Action)>();
		static readonly List<(int index, AsyncOperation operation)> _queue = new List<(int, AsyncOperation)>();
		static Scene _active;
		static int _nextHandle = 1;
		static readonly Scene _dontDestroy = new Scene { handle = -1, name = "DontDestroyOnLoad", buildIndex = -1 };

		public static event Action<Scene, LoadSceneMode> sceneLoaded;

		internal static int ActiveHandle { get { return _active.handle; } }

		/// <summary>Host: registers a scene under the next build index; build makes its objects.</summary>
		public static void AddScene(string name, Action build)
		{
			_scenes.Add((name, build));
		}

		internal static int IndexOf(string name)
		{
			return _scenes.FindIndex(s => s.name == name || s.name.EndsWith("/" + name));
		}

		internal static int Count { get { return _scenes.Count; } }

		internal static Scene SceneFor(GameObject go)
		{
			if (go.persistent || go.transform.root.gameObject.persistent)
				return _dontDestroy;
			return go.sceneHandle == _active.handle ? _active : new Scene { handle = go.sceneHandle, name = "", buildIndex = -1 };
		}

		internal static void Reset()
		{
			_scenes.Clear();
			_queue.Clear();
			_active = default(Scene);
			sceneLoaded = null;
		}

		public static Scene GetActiveScene()
		{
			return _active;
		}

		/// <summary>
		/// The mode is ignored: every load, Additive included, destroys the non-persistent root
		/// objects and reports Single to sceneLoaded, where Unity's Additive load keeps the scenes
		/// already loaded.
		/// </summary>
		public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
		{
			Queue(sceneBuildIndex);
		}

		public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
		{
			Queue(IndexOf(sceneName), sceneName);
		}

		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
		{
			return Queue(IndexOf(sceneName), sceneName);
		}

		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
		{
			return Queue(sceneBuildIndex);
		}

		static AsyncOperation Queue(int index, string name = null)
		{
			if (index < 0 || index >= _scenes.Count)
			{
				Debug.LogError("Scene '" + (name ?? index.ToString()) + "' couldn't be loaded because it has not been added to the build settings.");
				return null;
			}
			var operation = new AsyncOperation();
			_queue.Add((index, operation));
			return operation;
		}

		/// <summary>Called at the start of each frame: a queued load completes, or an async one advances.</summary>
		internal static void Update()
		{
			foreach (var entry in _queue.ToList())
			{
				var operation = entry.operation;
				if (!operation.allowSceneActivation)
				{
					operation.progress = 0.9f;
					continue;
				}
				_queue.Remove(entry);
				Load(entry.index);
				operation.progress = 1f;
				operation.isDone = true;
			}
		}

		static void Load(int index)
		{
			foreach (var go in EngineLoop.SceneObjects().Where(go => go.transform.parent == null && !go.persistent).ToList())
				go.DestroyNow();
			_active = new Scene { handle = _nextHandle++, name = _scenes[index].name, buildIndex = index };
			EngineLoop.BeginDeferred();
			try
			{
				_scenes[index].build();
			}
			finally
			{
				EngineLoop.EndDeferred();
			}
			sceneLoaded?.Invoke(_active, LoadSceneMode.Single);
		}
	}
}
