/*
 * Describes a source diffuse and normal texture with its region settings and centre offset; its
 * name is the diffuse texture's name, or empty if there is none.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class BBDecalTextureDefinition{
	public Texture2D diffuseTexture;
	public Texture2D normalTexture;
	public bool useWholeRegion;
	public List<BBDecalData> userRegions;
	public int height = -1;
	public Vector2 centerOffset = Vector2.zero;
	
	/// <summary>
	/// NonSerialized, so this expanded flag is never saved.
	/// </summary>
	[System.NonSerialized]
	public bool expanded;
	public BBDecalData region;
	
	public BBDecalTextureDefinition(Texture2D newDiffuseTexture){
		diffuseTexture = newDiffuseTexture;
		useWholeRegion = true;
		// Reads the texture's height, so the constructor needs a non-null texture.
		height = diffuseTexture.height;
	}
	
	public string name{
		get{
			return (diffuseTexture ? diffuseTexture.name : string.Empty);
		}
	}
}
