// Stand-in for Unity's player loop (UnityEngine): the object registry, the lifecycle and one frame at a time.
// The host drives it: it registers scenes (SceneManager.AddScene), makes prefabs inside CreateAssets, and calls Step.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class EngineLoop
	{
		static readonly List<GameObject> _objects = new List<GameObject>();
		static readonly List<Component> _pending = new List<Component>();
		static readonly List<Component> _toStart = new List<Component>();
		static readonly List<(Object target, float time)> _destroyQueue = new List<(Object, float)>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static int _deferred;
		static int _assets;
		static float _fixedAccumulator;

		/// <summary>True once Application.Quit has been called.</summary>
		public static bool QuitRequested { get; internal set; }

		/// <summary>Objects made inside build are prefabs and assets: no lifecycle, not in any scene.</summary>
		public static void CreateAssets(Action build)
		{
			_assets++;
			try
			{
				build();
			}
			finally
			{
				_assets--;
			}
		}

		/// <summary>Makes a ScriptableObject asset as loading it does: fill sets its data, then Awake and OnEnable run.</summary>
		public static T CreateAsset<T>(Action<T> fill) where T : ScriptableObject
		{
			return (T)ScriptableObject.Create(typeof(T), so => fill((T)so));
		}

		/// <summary>Drops every object (as ending the process would: no messages), scene, preference and timer, for a fresh start in the same process.</summary>
		public static void Reset()
		{
			foreach (var go in _objects)
			{
				go.destroyed = true;
				foreach (var component in go.components)
					component.destroyed = true;
			}
			_objects.Clear();
			_pending.Clear();
			_toStart.Clear();
			_destroyQueue.Clear();
			coroutines.Clear();
			_deferred = 0;
			_fixedAccumulator = 0;
			QuitRequested = false;
			SceneManager.Reset();
			Resources.Reset();
			Time.Reset();
			Input.Reset();
			PlayerPrefs.Reload();
		}

		internal static void Register(GameObject go)
		{
			go.isAsset = _assets > 0;
			if (!go.isAsset)
			{
				go.sceneHandle = SceneManager.ActiveHandle;
				_objects.Add(go);
			}
		}

		internal static void Unregister(GameObject go)
		{
			_objects.Remove(go);
		}

		internal static IEnumerable<GameObject> SceneObjects()
		{
			return _objects.Where(go => !go.destroyed).ToList();
		}

		internal static IEnumerable<Object> FindObjects(Type type)
		{
			var active = SceneObjects().Where(go => go.activeInHierarchy);
			if (type == typeof(GameObject))
				return active.Where(go => type.IsInstanceOfType(go));
			return active.SelectMany(go => go.components).Where(c => type.IsInstanceOfType(c) && !c.destroyed).Cast<Object>().ToList();
		}

		internal static void BeginDeferred()
		{
			_deferred++;
		}

		internal static void EndDeferred()
		{
			if (--_deferred > 0)
				return;
			while (_pending.Count > 0)
			{
				var batch = _pending.ToList();
				_pending.Clear();
				foreach (var c in batch)
					Activate(c);
			}
		}

		static bool IsEnabled(Component c)
		{
			return !(c is Behaviour b) || b.enabled;
		}

		internal static void ComponentAdded(Component c)
		{
			if (c.owner.isAsset)
				return;
			if (_deferred > 0)
				_pending.Add(c);
			else
				Activate(c);
		}

		static void Activate(Component c)
		{
			if (c.destroyed || c.owner.isAsset || !c.owner.activeInHierarchy)
				return;
			if (!c.awoken)
			{
				c.awoken = true;
				Messages.Run(c, "Awake");
				if (c.destroyed || !c.owner.activeInHierarchy)
					return;
			}
			if (IsEnabled(c) && !c.enableCalled)
			{
				c.enableCalled = true;
				Messages.Run(c, "OnEnable");
				if (!c.started && !_toStart.Contains(c))
					_toStart.Add(c);
			}
		}

		static void Deactivate(Component c)
		{
			if (c.enableCalled)
			{
				c.enableCalled = false;
				Messages.Run(c, "OnDisable");
			}
			if (c is MonoBehaviour mb && !c.owner.activeInHierarchy)
				mb.StopAllCoroutines();
		}

		internal static void HierarchyActivationChanged(GameObject go, bool nowActive)
		{
			if (go.isAsset)
				return;
			var subtree = go.GetComponentsInChildren<Component>(true).Where(c => c.owner.activeInHierarchy == nowActive).ToList();
			foreach (var c in subtree)
			{
				if (nowActive && _deferred > 0 && !c.awoken)
				{
					if (!_pending.Contains(c))
						_pending.Add(c);
				}
				else if (nowActive)
					Activate(c);
				else
					Deactivate(c);
			}
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (b.owner == null || b.owner.isAsset || !b.awoken || !b.owner.activeInHierarchy)
				return;
			if (b.enabled)
				Activate(b);
			else
				Deactivate(b);
		}

		internal static void ComponentDestroyed(Component c, bool wasActive)
		{
			if (c.enableCalled)
			{
				c.enableCalled = false;
				Messages.Run(c, "OnDisable");
			}
			if (c is MonoBehaviour mb)
				mb.StopAllCoroutines();
			if (c.awoken)
				Messages.Run(c, "OnDestroy");
			_toStart.Remove(c);
		}

		internal static void QueueDestroy(Object target, float delay)
		{
			_destroyQueue.Add((target, Time.time + delay));
		}

		static IEnumerable<Component> Live()
		{
			return _objects.Where(go => go.activeInHierarchy).SelectMany(go => go.components)
				.Where(c => c.started && c.enableCalled && !c.destroyed).ToList();
		}

		static void Broadcast(string message)
		{
			foreach (var c in Live())
				if (c.enableCalled && !c.destroyed && Messages.Has(c, message))
					Messages.Run(c, message);
		}

		static void ResumeCoroutines(Coroutine.Phase phase)
		{
			foreach (var c in coroutines.ToList())
				if (c.Ready(phase))
					c.Step();
		}

		/// <summary>The render pass draws nothing, but for each enabled camera the scripts beside an enabled renderer get
		/// OnWillRenderObject, and the camera's scripts OnPreRender and OnPostRender.</summary>
		static void Render()
		{
			foreach (Camera camera in FindObjects(typeof(Camera)))
			{
				if (!camera.enabled)
					continue;
				Camera.current = camera;
				foreach (Renderer renderer in FindObjects(typeof(Renderer)))
					if (renderer.enabled)
						foreach (var c in renderer.gameObject.components.ToArray())
							if (c.enableCalled && !c.destroyed)
								Messages.Run(c, "OnWillRenderObject");
				foreach (var message in new[] { "OnPreRender", "OnPostRender" })
					foreach (var c in camera.gameObject.components.ToArray())
						if (c.enableCalled && !c.destroyed)
							Messages.Run(c, message);
			}
			Camera.current = null;
		}

		/// <summary>Runs one frame of deltaTime seconds (before timeScale).</summary>
		public static void Step(float deltaTime)
		{
			Time.Advance(deltaTime);
			Input.BeginFrame();
			SceneManager.Update();
			while (_toStart.Count > 0)
			{
				var batch = _toStart.ToList();
				_toStart.Clear();
				foreach (var c in batch)
				{
					if (c.destroyed || c.started)
						continue;
					if (!c.enableCalled)
						continue;
					c.started = true;
					Messages.Run(c, "Start");
				}
			}
			_fixedAccumulator += Time.deltaTime;
			while (_fixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0)
			{
				_fixedAccumulator -= Time.fixedDeltaTime;
				Broadcast("FixedUpdate");
				PhysicsStep.Run();
				ResumeCoroutines(Coroutine.Phase.Fixed);
			}
			Broadcast("Update");
			ResumeCoroutines(Coroutine.Phase.Update);
			Broadcast("LateUpdate");
			Render();
			ResumeCoroutines(Coroutine.Phase.EndOfFrame);
			foreach (var entry in _destroyQueue.Where(e => e.time <= Time.time).ToList())
			{
				_destroyQueue.Remove(entry);
				if (entry.target)
					entry.target.DestroyNow();
			}
			Input.EndFrame();
		}

		/// <summary>Runs frames of frameTime seconds until seconds of game time have passed or the game quits.</summary>
		public static void Run(float seconds, float frameTime = 1f / 60f)
		{
			int frames = Mathf.Max(1, Mathf.RoundToInt(seconds / frameTime));
			for (int i = 0; i < frames && !QuitRequested; i++)
				Step(frameTime);
		}

		/// <summary>Ends the player as Unity does: OnApplicationQuit to every script, then every object destroyed (OnDisable, OnDestroy).</summary>
		public static void Shutdown()
		{
			Broadcast("OnApplicationQuit");
			foreach (var go in SceneObjects().Where(go => go.transform.parent == null).ToList())
				go.DestroyNow();
		}

		/// <summary>Loads the scene at build index 0 at once, as the player does at launch.</summary>
		public static void Boot()
		{
			SceneManager.LoadScene(0);
			SceneManager.Update();
		}
	}
}
