/*
 * Inspector attribute for a sound-name field that stores an optional Type, which the Type property
 * returns as given.
 */
using UnityEngine;

public class SoundPrototypeAttribute : PropertyAttribute
{
	private System.Type _type = null;

	public System.Type Type { get { return _type; } }

	public SoundPrototypeAttribute()
	{
		_type = null;
	}

	public SoundPrototypeAttribute(System.Type type)
	{
		_type = type;
	}
}
