/*
 * Describes one decal region inside an atlas texture: its rectangle, its centre offset, a cached
 * aspect ratio and a MaterialPropertyBlock that carries the atlas. TransformPoint maps a point in
 * decal space into the atlas rectangle.
 */
using UnityEngine;
using System.Collections.Generic;

public class BBDecalData : ScriptableObject{
	public Rect region;
	public List<BBDecalData> subRegions;
	public bool isSubRegion;
	public Texture2D atlas;
	public BBDecalLibrary library;
	public Vector2 centerOffset = Vector2.zero;
	/// <summary>
	/// Zero means not yet computed, so a true aspect of zero would be recomputed on every read.
	/// </summary>
	private float _aspect = 0f; // acts as a cache for the aspect ratio
	public float Aspect{
		get{
			// Region width over height times atlas width over height: a 0.5 by 0.25 region on a
			// 1024 by 512 atlas gives 2 × 2 = 4. ResetAspect must be called after region or atlas
			// change.
			if(_aspect == 0f)
				_aspect = (region.width / region.height) * ((float)atlas.width/atlas.height);
			return _aspect;
		}
	}
	public void ResetAspect(){_aspect = 0f;}
	public Vector2 NormalisedCenterOffset{get{
		Vector2 o = centerOffset;
		// Maps the -1 to 1 offset range onto 0 to 1, so -1 becomes 0, 0 becomes 0.5 and 1 becomes
		// 1.
		o.x = o.x * .5f + .5f;
		o.y = o.y * .5f + .5f;
		return o;
	}}
	
	public MaterialPropertyBlock materialProperty{
		get{
			if(atlas == null){
				Debug.LogWarning(string.Format("Atlas is null in {0} ({1} library)", name, library.name));
				return null;
			}
			if(_materialProperty == null){
				_materialProperty = new MaterialPropertyBlock();
				if(atlas != null){
					_materialProperty.SetTexture("_MainTex", atlas);
				}
			}else if(_materialProperty.GetTexture("_MainTex") != atlas){
				_materialProperty.Clear();
				if(atlas != null){
					_materialProperty.SetTexture("_MainTex", atlas);
				}
			}
			
			return _materialProperty;
		}
	}
	private MaterialPropertyBlock _materialProperty;

	public Vector2 TransformPoint(Vector2 point){
		Vector2 offset = centerOffset * .5f;
		// Point (0.5, 0.5) in region (0.2, 0.4, 0.1, 0.2) with offset (0.2, 0.2) gives x = 0.05 +
		// 0.2 + 0.01 = 0.26 and y = 0.1 + 0.4 − 0.02 = 0.48; y subtracts the offset while x adds
		// it.
		point.x = (point.x * region.width) + region.x + (region.width * offset.x);
		point.y = (point.y * region.height) + region.y - (region.height * offset.y);
		return point;
	}
}
