using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays sounds by prototype name on pooled SoundFactoryInstances. The host puts one on a
/// persistent object and fills prototypes; idle instances wait, inactive, under it.
/// </summary>
public class SoundFactory : MonoBehaviour
{
	private static SoundFactory _instance;
	private static AudioListener _listener;
	private static int _nextId;

	public List<SoundFactoryPrototype> prototypes;

	private Stack<SoundFactoryInstance> _pool = new Stack<SoundFactoryInstance>();

	public static AudioListener Listener
	{
		get
		{
			if (_listener == null)
			{
				_listener = FindObjectOfType<AudioListener>();
			}
			return _listener;
		}
	}

	void Awake()
	{
		_instance = this;
	}

	public static SoundFactoryPrototype GetPrototype(string name)
	{
		if (_instance == null || string.IsNullOrEmpty(name))
		{
			return null;
		}
		return _instance.prototypes.Find(p => p != null && p.name == name);
	}

	/// <summary>
	/// Sets up a pooled or new instance with the prototype's next clip; the handle plays it. An
	/// unknown, empty or null name gives a handle whose calls do nothing.
	/// </summary>
	public static SoundFactoryHandle Prefetch(string name)
	{
		SoundFactoryPrototype prototype = GetPrototype(name);
		if (prototype == null)
		{
			if (!string.IsNullOrEmpty(name))
			{
				Debug.LogWarning(name + " does not exist in the sound factory");
			}
			return new SoundFactoryHandle(null, name, "");
		}

		SoundFactoryInstance instance = null;
		// Idle instances destroyed with a parent they followed are skipped.
		while (instance == null && _instance._pool.Count > 0)
		{
			instance = _instance._pool.Pop();
		}
		if (instance == null)
		{
			instance = new GameObject(name, typeof(AudioSource)).AddComponent<SoundFactoryInstance>();
		}
		instance.transform.SetParent(_instance.transform, false);
		instance.transform.localPosition = Vector3.zero;

		string id = (++_nextId).ToString();
		instance.Setup(prototype, id);
		return new SoundFactoryHandle(instance, name, id);
	}

	internal static void Recycle(SoundFactoryInstance instance)
	{
		instance.gameObject.SetActive(false);
		if (_instance == null)
		{
			Destroy(instance.gameObject);
			return;
		}
		instance.transform.SetParent(_instance.transform, false);
		_instance._pool.Push(instance);
	}
}
