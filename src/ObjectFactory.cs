using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Makes and pools copies of prefabs found by their GameObject name. The host puts one on a
/// persistent object and fills prototypes; recycled copies wait, inactive, under it.
/// </summary>
public class ObjectFactory : MonoBehaviour
{
	private static ObjectFactory _instance;

	public List<GameObject> prototypes;

	private Dictionary<string, Stack<ObjectFactoryInstance>> _pool = new Dictionary<string, Stack<ObjectFactoryInstance>>();

	void Awake()
	{
		_instance = this;
	}

	/// <summary>
	/// Takes a pooled copy, or makes one at once, so the handler's instance can be set up before
	/// Spawn. An unknown name gives a handler whose Spawn returns null.
	/// </summary>
	public static ObjectFactorySpawnHandler Prefetch(string name)
	{
		GameObject prototype = _instance == null ? null : _instance.prototypes.Find(p => p != null && p.name == name);
		if (prototype == null)
		{
			Debug.LogWarning(name + " does not exist in the object factory");
			return new ObjectFactorySpawnHandler(null);
		}

		ObjectFactoryInstance instance = null;
		Stack<ObjectFactoryInstance> pool;
		if (_instance._pool.TryGetValue(name, out pool))
		{
			// Pooled copies destroyed with a parent or a scene are skipped.
			while (instance == null && pool.Count > 0)
			{
				instance = pool.Pop();
			}
		}

		if (instance != null)
		{
			instance.transform.SetParent(null, false);
			instance.transform.localPosition = prototype.transform.localPosition;
			instance.transform.localRotation = prototype.transform.localRotation;
			instance.transform.localScale = prototype.transform.localScale;
		}
		else
		{
			GameObject go = Instantiate(prototype);
			instance = go.GetComponent<ObjectFactoryInstance>();
			if (instance == null)
			{
				instance = go.AddComponent<ObjectFactoryInstance>();
			}
			instance.prototype = name;
		}
		instance.state = ObjectFactoryInstanceState.Fetched;
		return new ObjectFactorySpawnHandler(instance);
	}

	/// <summary>
	/// Calls OnRecycle, then deactivates the object and pools it. An object the factory did not make
	/// is destroyed.
	/// </summary>
	public static void Recycle(GameObject gameObject)
	{
		if (gameObject == null)
		{
			return;
		}
		ObjectFactoryInstance instance = gameObject.GetComponent<ObjectFactoryInstance>();
		if (instance == null || _instance == null)
		{
			Destroy(gameObject);
			return;
		}
		if (instance.state == ObjectFactoryInstanceState.Pooled)
		{
			return;
		}

		foreach (ISpawnable spawnable in gameObject.GetComponentsInChildren<ISpawnable>(true))
		{
			spawnable.OnRecycle();
		}
		instance.state = ObjectFactoryInstanceState.Pooled;
		gameObject.SetActive(false);
		gameObject.transform.SetParent(_instance.transform, false);

		Stack<ObjectFactoryInstance> pool;
		if (!_instance._pool.TryGetValue(instance.prototype, out pool))
		{
			pool = new Stack<ObjectFactoryInstance>();
			_instance._pool.Add(instance.prototype, pool);
		}
		pool.Push(instance);
	}
}
