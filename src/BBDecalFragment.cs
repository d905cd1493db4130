/*
 * A child object that holds one mesh piece of a parent decal. Nearly all of its settings are
 * forwarded from the parent. CreateFragment parents a new object to the decal with an identity
 * local transform and builds its mesh through the parent's BuildMeshFromTriangles. It copies
 * lightmap data from the first triangle's source renderer and takes the parent renderer's shared
 * material.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("bbDecals/Internals (here be dragons)/Decal Fragment")]
public class BBDecalFragment : MonoBehaviour{
	public BBDecalBase parent;
	public MeshFilter meshFilter;
	public MeshRenderer meshRenderer;
	public Mesh decalMesh;
	private MaterialPropertyBlock materialProperty;
	#region convenience delegates to point back to the parent object
	public BBDecalUVOperation Uv1Operation{
		get{return parent.Uv1Operation;}
	}
	public BBDecalUVOperation Uv2Operation{
		get{return parent.Uv2Operation;}
	}
	public bool UseLightmap{
		get{return parent.UseLightmap;}
	}	
	public BBDecalUVTransform Uv1Transform{
		get{return parent.Uv1Transform;}
	}
	public BBDecalUVTransform Uv2Transform{
		get{return parent.Uv2Transform;}
	}	
	public BBDecalColourOperation ColourOperation{
		get{return parent.ColourOperation;}
	}
	public Color Colour{
		get{return parent.Colour;}
	}
	public BBDecalData DecalData{
		get{return parent.DecalData;}
	}
	public float MaxAngle{
		get{return parent.MaxAngle;}
	}
	public float OffsetDistance{
		get{return parent.OffsetDistance;}
	}
	public bool SmoothNormals{
		get{return parent.SmoothNormals;}
	}
	public int LightmapIndex{
		get{return parent.LightmapIndex;}
	}
	#endregion
	
	#region statics
	public static BBDecalFragment CreateFragment(BBDecalBase parentDecal, List<BBDecalTriangle> triangles){
		// Creating the GameObject with this type list attaches a BBDecalFragment at once, so
		// GetComponent on the next line finds it.
		GameObject o = new GameObject("DecalFragment", new System.Type[]{typeof(BBDecalFragment)});
		BBDecalFragment f = o.GetComponent<BBDecalFragment>();
		f.parent = parentDecal;
		f.transform.parent = parentDecal.transform;
		// An identity local transform makes the fragment's space match the parent decal's space.
		f.transform.localPosition = Vector3.zero;
		f.transform.localRotation = Quaternion.identity;
		f.transform.localScale = Vector3.one;
		f.BuildFragment(triangles);	
		// This works because BuildFragment has already added a MeshRenderer through
		// VerifyComponents, so the order of these calls matters.
		f.GetComponent<Renderer>().sharedMaterial = parentDecal.GetComponent<Renderer>().sharedMaterial; // get the material from the parent gameObject
		return f;
	}	
	protected void BuildFragment(List<BBDecalTriangle> tris){
		VerifyComponents();
		// Null triangles leave an empty, cleared fragment and skip the property block and lightmap
		// setup.
		if(tris == null){
			meshFilter.sharedMesh = null;
			return;
		}
		Validate();
		parent.BuildMeshFromTriangles(decalMesh,tris);
		Renderer r = GetComponent<Renderer>();
		// Only the first triangle's source renderer supplies the lightmap index and scale-offset
		// for the whole fragment.
		r.lightmapIndex = tris[0].sourceRenderer.lightmapIndex;
		r.lightmapScaleOffset = tris[0].sourceRenderer.lightmapScaleOffset;
		meshFilter.sharedMesh = decalMesh;
		GetComponent<Renderer>().hideFlags = HideFlags.HideInInspector | HideFlags.NotEditable;
		meshFilter.hideFlags = HideFlags.HideInInspector | HideFlags.NotEditable;
	}
	#endregion
	
	private void VerifyComponents(){
		if(meshFilter == null){
			// attempt to find it
			meshFilter = GetComponent<MeshFilter>();
			if(meshFilter == null)
				meshFilter = gameObject.AddComponent<MeshFilter>();
		}
		if(meshRenderer == null){
			// attempt to find it
			meshRenderer = GetComponent<MeshRenderer>();
			if(meshRenderer == null)
				meshRenderer = gameObject.AddComponent<MeshRenderer>();
		}
		if(decalMesh == null){
			decalMesh = new Mesh();
			decalMesh.name = "DecalMesh" + GetInstanceID();
		}
		// The mesh is kept and cleared, so each rebuild reuses one Mesh object per fragment
		// instead of creating a new one.
		decalMesh.Clear();
	}
	private void Validate(){
		if(DecalData != null){
			// The property block sets the atlas as _MainTex on this renderer only, so the shared
			// material stays unchanged.
			GetComponent<Renderer>().SetPropertyBlock(DecalData.materialProperty);
		}
	}
}
