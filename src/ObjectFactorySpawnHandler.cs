using System;
using UnityEngine;

/// <summary>
/// Returned by ObjectFactory.Prefetch. Every setter applies to the fetched instance at once;
/// Spawn activates it and calls OnSpawn. With no instance every call does nothing.
/// </summary>
public class ObjectFactorySpawnHandler
{
	public readonly ObjectFactoryInstance instance;

	public ObjectFactorySpawnHandler(ObjectFactoryInstance instance)
	{
		this.instance = instance;
	}

	public ObjectFactorySpawnHandler Parent(Transform parent)
	{
		if (instance != null)
		{
			instance.transform.SetParent(parent, false);
		}
		return this;
	}

	public ObjectFactorySpawnHandler Position(Vector3 position)
	{
		if (instance != null)
		{
			instance.transform.position = position;
		}
		return this;
	}

	public ObjectFactorySpawnHandler Rotation(Quaternion rotation)
	{
		if (instance != null)
		{
			instance.transform.rotation = rotation;
		}
		return this;
	}

	public ObjectFactorySpawnHandler LocalPosition(Vector3 position)
	{
		if (instance != null)
		{
			instance.transform.localPosition = position;
		}
		return this;
	}

	public ObjectFactorySpawnHandler LocalRotation(Quaternion rotation)
	{
		if (instance != null)
		{
			instance.transform.localRotation = rotation;
		}
		return this;
	}

	public ObjectFactorySpawnHandler Identity()
	{
		return Position(Vector3.zero).Rotation(Quaternion.identity);
	}

	public ObjectFactorySpawnHandler LocalIdentity()
	{
		return LocalPosition(Vector3.zero).LocalRotation(Quaternion.identity);
	}

	/// <summary>
	/// Runs the action on the instance's component of type T, when it has one.
	/// </summary>
	public ObjectFactorySpawnHandler Action<T>(Action<T> action) where T : Component
	{
		T component = GetComponent<T>();
		if (component != null)
		{
			action(component);
		}
		return this;
	}

	public T GetComponent<T>()
	{
		return instance == null ? default(T) : instance.GetComponent<T>();
	}

	public ObjectFactoryInstance Spawn()
	{
		if (instance == null)
		{
			return null;
		}
		instance.state = ObjectFactoryInstanceState.Spawned;
		instance.gameObject.SetActive(true);
		foreach (ISpawnable spawnable in instance.GetComponentsInChildren<ISpawnable>(true))
		{
			spawnable.OnSpawn();
		}
		return instance;
	}
}
