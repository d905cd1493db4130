/*
 * An asset that holds the decal regions of one atlas, the materials and atlas textures that go
 * with them, and lookups of regions by their asset name.
 */
using UnityEngine;
using System.Collections.Generic;

public class BBDecalLibrary : ScriptableObject{
	public List<BBDecalData> regions;
	
	[HideInInspector]
	public Material simpleMaterial;
	[HideInInspector]
	public Material specularMaterial;
	[HideInInspector]
	public Material bumpedMaterial;
	[HideInInspector]
	public Material bumpedSpecularMaterial;
	
	public Texture2D atlas;
	public Texture2D bumpAtlas;

	/// <summary>
	/// With no atlas the aspect falls back to 1.
	/// </summary>
	public float Aspect{get{
		if(atlas == null)
			return 1f;
		return (float)atlas.width / (float)atlas.height;	
	}}
	
	public List<BBDecalData> Regions{
		get{
			// A shallow copy lets callers add to or remove from the list without changing the
			// stored regions.
			List<BBDecalData> copy = new List<BBDecalData>(regions);
			return copy;
		}
	}

	public string RandomDecal(){
		return regions[Random.Range(0, regions.Count)].name;
	}
	
	public void Clear(){
		// After Clear, the indexer returns null and GetRectByName returns -1 instead of failing.
		regions = null;
	}
	
	public BBDecalData this[string reference]{
		get{
			if(regions != null){
				BBDecalData result = regions.Find(delegate(BBDecalData s){return s.name == reference;});
				if(result != null)
					return result;
			}
			return null;
		}
	}
	/// <summary>
	/// Returns the region's position in the list, or -1 if no region has that name.
	/// </summary>
	public int GetRectByName(string textureName){
		int result = -1;
		if(regions != null){
			result = regions.FindIndex(delegate(BBDecalData s){return s.name == textureName;});
			if(result >= 0){
				return result;
			}
		}
		return result;
	}
}
