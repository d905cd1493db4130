using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Finds sprites by name in the list the host fills on the persistent object.
/// </summary>
public class SpriteFactory : MonoBehaviour
{
	private static SpriteFactory _instance;

	public List<Sprite> sprites;

	void Awake()
	{
		_instance = this;
	}

	/// <summary>
	/// Returns null, with a warning, for an unknown name.
	/// </summary>
	public static Sprite Fetch(string name)
	{
		Sprite sprite = _instance == null ? null : _instance.sprites.Find(s => s != null && s.name == name);
		if (sprite == null)
		{
			Debug.LogWarning(name + " does not exist in the sprite factory");
		}
		return sprite;
	}
}
