/*
 * Stores an atlas texture and its region rectangles; Clear discards only the regions.
 */
using UnityEngine;

public class AtlasData : ScriptableObject
{
	public Texture2D atlas;
	public Rect[] regions;

	public void Clear()
	{
		regions = null;
	}
}
