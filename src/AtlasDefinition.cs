/*
 * Asset grouping source textures, a padding value and a target AtlasData.
 */
using UnityEngine;

public class AtlasDefinition : ScriptableObject
{
	public AtlasData data;
	public Texture2D[] textures;
	public int padding;
}
