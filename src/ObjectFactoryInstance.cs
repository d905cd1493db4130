using UnityEngine;

/// <summary>
/// Added to every object the ObjectFactory makes: its prototype name (the pool it returns to) and
/// its state.
/// </summary>
public class ObjectFactoryInstance : MonoBehaviour
{
	public ObjectFactoryInstanceState state;
	public string prototype;

	public static explicit operator GameObject(ObjectFactoryInstance instance)
	{
		return instance == null ? null : instance.gameObject;
	}
}
