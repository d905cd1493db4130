// Stand-in for Unity's GameObject (UnityEngine): components, activation, tags, layers and messages.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool persistent;
		internal bool isAsset;
		internal int sceneHandle;
		bool _activeSelf = true;
		Transform _transform;

		/// <summary>
		/// Any int is stored as the layer here, where Unity rejects a layer outside 0 to 31 with an
		/// error.
		/// </summary>
		public int layer { get; set; }
		/// <summary>
		/// Any string is accepted as a tag, so the setter, CompareTag and FindGameObjectsWithTag
		/// only compare strings here; Unity reports an error for a tag that is not defined in any
		/// of them.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		public bool isStatic { get; set; }

		public GameObject() : this("GameObject")
		{
		}

		public GameObject(string name) : this(name, new Type[0])
		{
		}

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			EngineLoop.Register(this);
			_transform = (Transform)AttachComponent(components.FirstOrDefault(t => typeof(Transform).IsAssignableFrom(t)) ?? typeof(Transform));
			foreach (var type in components)
				if (!typeof(Transform).IsAssignableFrom(type))
					AddComponent(type);
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return _transform; } }
		public bool activeSelf { get { return _activeSelf; } }
		public Scene scene { get { return SceneManager.SceneFor(this); } }

		public bool activeInHierarchy
		{
			get
			{
				if (!_activeSelf || destroyed)
					return false;
				var parent = _transform.parent;
				return parent == null || parent.gameObject.activeInHierarchy;
			}
		}

		public void SetActive(bool value)
		{
			if (value == _activeSelf)
				return;
			bool was = activeInHierarchy;
			_activeSelf = value;
			if (was != activeInHierarchy)
				EngineLoop.HierarchyActivationChanged(this, !was);
		}

		public bool CompareTag(string value)
		{
			return tag == value;
		}

		internal Component AttachComponent(Type type)
		{
			var component = (Component)Activator.CreateInstance(type, true);
			component.owner = this;
			if (component is Transform t)
			{
				if (_transform != null)
				{
					t.CopyFrom(_transform);
					t.TakeHierarchyFrom(_transform);
					components.Remove(_transform);
				}
				_transform = t;
				components.Insert(0, t);
			}
			else
				components.Add(component);
			Serializer.FillDefaults(component);
			return component;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var needed in new[] { require.m_Type0, require.m_Type1, require.m_Type2 })
					if (needed != null && GetComponent(needed) == null)
						AddComponent(needed);
			var component = AttachComponent(componentType);
			EngineLoop.ComponentAdded(component);
			return component;
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			return components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
		}

		public Component GetComponent(string type)
		{
			return components.FirstOrDefault(c => c.GetType().Name == type && !c.destroyed);
		}

		public T[] GetComponents<T>()
		{
			return GetComponents(typeof(T)).Cast<T>().ToArray();
		}

		public Component[] GetComponents(Type type)
		{
			return components.Where(c => type.IsInstanceOfType(c) && !c.destroyed).ToArray();
		}

		public void GetComponents<T>(List<T> results)
		{
			results.Clear();
			results.AddRange(GetComponents<T>());
		}

		IEnumerable<GameObject> Descendants(bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy)
				yield break;
			yield return this;
			foreach (Transform child in _transform)
				foreach (var go in child.gameObject.Descendants(includeInactive))
					yield return go;
		}

		IEnumerable<GameObject> Ancestors(bool includeInactive)
		{
			for (var t = _transform; t != null; t = t.parent)
				if (includeInactive || t.gameObject.activeInHierarchy)
					yield return t.gameObject;
		}

		public T GetComponentInChildren<T>()
		{
			return GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
		}

		public Component GetComponentInChildren(Type type, bool includeInactive = false)
		{
			return GetComponentsInChildren(type, includeInactive).FirstOrDefault();
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
		}

		public void GetComponentsInChildren<T>(List<T> results)
		{
			GetComponentsInChildren(false, results);
		}

		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
		{
			results.Clear();
			results.AddRange(GetComponentsInChildren<T>(includeInactive));
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			return Descendants(includeInactive).SelectMany(go => go.GetComponents(type)).ToArray();
		}

		public T GetComponentInParent<T>()
		{
			return (T)(object)GetComponentInParent(typeof(T));
		}

		public Component GetComponentInParent(Type type)
		{
			return GetComponentsInParent(type, false).FirstOrDefault();
		}

		public T[] GetComponentsInParent<T>(bool includeInactive = false)
		{
			return GetComponentsInParent(typeof(T), includeInactive).Cast<T>().ToArray();
		}

		public Component[] GetComponentsInParent(Type type, bool includeInactive = false)
		{
			return Ancestors(includeInactive).SelectMany(go => go.GetComponents(type)).ToArray();
		}

		public void SendMessage(string methodName)
		{
			SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, null, options);
		}

		public void SendMessage(string methodName, object value)
		{
			SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			// The message reaches this object's behaviours even while the object is inactive,
			// whereas Unity sends no messages to inactive objects.
			if (!Messages.Send(new[] { this }, methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public void BroadcastMessage(string methodName)
		{
			BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options)
		{
			BroadcastMessage(methodName, null, options);
		}

		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			if (!Messages.Send(Descendants(false).ToList(), methodName, parameter) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}

		public void SendMessageUpwards(string methodName, SendMessageOptions options)
		{
			SendMessageUpwards(methodName, null, options);
		}

		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			if (!Messages.Send(Ancestors(false).ToList(), methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessageUpwards " + methodName + " has no receiver!");
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return EngineLoop.SceneObjects().Where(go => go.activeInHierarchy && go.tag == tag).ToArray();
		}

		internal override void DestroyNow()
		{
			if (destroyed)
				return;
			bool wasActive = activeInHierarchy;
			foreach (Transform child in _transform.Cast<Transform>().ToList())
				child.gameObject.DestroyNow();
			foreach (var component in components.ToList())
				EngineLoop.ComponentDestroyed(component, wasActive);
			destroyed = true;
			foreach (var component in components)
				component.destroyed = true;
			if (_transform.parent != null)
				_transform.SetParent(null, false);
			EngineLoop.Unregister(this);
		}
	}
}
