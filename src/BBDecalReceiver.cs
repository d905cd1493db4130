/*
 * Marks a mesh as one that can take decals. Enabled receivers are kept in a static list. Each
 * receiver stores the decals placed on it and tells them to recalculate. On Start, if it has no
 * mesh yet, it takes the MeshFilter's shared mesh, waiting frame by frame when the target is
 * dynamic. It then recalculates its decals and disables itself if it still has no mesh.
 */
using UnityEngine;
using UnityEngine.Serialization;
using System.Collections.Generic;

[AddComponentMenu("bbDecals/Decal Receivers/Simple")]
[ExecuteInEditMode]
public class BBDecalReceiver : MonoBehaviour{
	#region "static" hax
	/// <summary>
	/// Null until the first receiver is enabled; receivers are added in OnEnable and removed in
	/// OnDisable.
	/// </summary>
	private static List<BBDecalReceiver> receivers;
	public static List<BBDecalReceiver> Receivers{
		get{return receivers;}
	}
	#endregion
	
	/// <summary>
	/// FormerlySerializedAs keeps data that was saved under the old public field names.
	/// </summary>
	[FormerlySerializedAs("layers")]
	[SerializeField]
	private LayerMask _layers;
	[FormerlySerializedAs("sharedMesh")]
	[SerializeField]
	private Mesh _sharedMesh;
	[FormerlySerializedAs("targetIsDynamic")]
	[SerializeField]
	private bool _targetIsDynamic = false;
	[FormerlySerializedAs("decals")]
	[SerializeField]
	private List<BBDecalBase> _decals;
	private MeshRenderer _meshRenderer;
	
	public virtual LayerMask layers{
		get{return _layers;}	
	}
	
	public virtual Mesh sharedMesh{
		get{return _sharedMesh;}
		set{_sharedMesh = value;}
	}
	public MeshRenderer meshRenderer{
		get{
			// The renderer is fetched again when the cached one is missing or no longer current;
			// the result is null if the renderer is not a MeshRenderer.
			if(_meshRenderer == null || _meshRenderer != GetComponent<Renderer>())
				_meshRenderer = GetComponent<Renderer>() as MeshRenderer;
			return _meshRenderer;
		}
	}
	
	private void OnEnable(){
		if(receivers == null)
			receivers = new List<BBDecalReceiver>();
		receivers.Add(this);
	}
	private void OnDisable(){
		if(receivers == null)
			return;
		receivers.RemoveAll(delegate(BBDecalReceiver s){return s == this;});
	}
	
	private void Reset(){
		_layers = LayerMask.NameToLayer("Everything");
		Init();
	}
	private System.Collections.IEnumerator Start(){
		if(_sharedMesh == null){
			if(!_targetIsDynamic){
				Init();
			}else{
				// Start waits until DynamicInit ends before checking for a mesh.
				yield return StartCoroutine(DynamicInit());
			}
			if(_sharedMesh == null){
				enabled = false;
			}
		}
		yield break;
	}

	public void AddDecal(BBDecalBase decal){
		if(_decals == null)
			_decals = new List<BBDecalBase>();
		// Destroyed decals are pruned first, and a decal is never listed twice.
		_decals.RemoveAll(delegate(BBDecalBase d){return d == null;});
		if(!_decals.Contains(decal))
			_decals.Add(decal);
	}
	public void UpdateDecals(){
		if(_decals != null){
			_decals.RemoveAll(delegate(BBDecalBase decal){return decal == null;});
			for(int i=0;i<_decals.Count;i++){
				_decals[i].CalculateDecal();
			}
		}
	}
	private System.Collections.IEnumerator DynamicInit(){
		MeshFilter filter = GetComponent<MeshFilter>();
		if(filter != null){
			// Polls once per frame; if no mesh is ever assigned, the coroutine never ends and the
			// receiver stays enabled.
			while(filter.sharedMesh == null){
				yield return null;
			}
			_sharedMesh = filter.sharedMesh;
		}
		
		if(_decals != null){
			_decals.RemoveAll(delegate(BBDecalBase decal){return decal == null;});
			// Decals are recalculated only once a mesh has been found.
			if(_sharedMesh != null){
				_decals.ForEach(
				delegate(BBDecalBase decal){
					decal.CalculateDecal();
				});
			}
		}
	}
	private void Init(){
		MeshFilter filter = GetComponent<MeshFilter>();
		if(filter != null){
			_sharedMesh = filter.sharedMesh;
		}
		
		if(_sharedMesh != null && _decals != null){
			_decals.RemoveAll(delegate(BBDecalBase decal){return decal == null;});
			_decals.ForEach(
			delegate(BBDecalBase decal){
				decal.CalculateDecal();
			});
		}
	}

	public bool Test(BBDecalBase decal){
		// A coarse world-space bounding-box overlap test, not an exact mesh intersection.
		return GetComponent<Renderer>().bounds.Intersects(decal.bounds);
	}
}
