/*
 * On start, statically combines every batchable decal under this object into batches rooted at
 * this object, then disables those decal components.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("bbDecals/Decal Utilities/Decal Batch")]
public class BBDecalBatch : MonoBehaviour {
	public BBDecalBase[] Decals{
		get{
			// Passing true also collects decals on inactive children; any decal whose Batchable is
			// false is then dropped.
			List<BBDecalBase> decals = new List<BBDecalBase>(GetComponentsInChildren<BBDecalBase>(true));
			decals.RemoveAll(delegate(BBDecalBase s){return !s.Batchable;});
			return decals.ToArray();
		}
	}
	public GameObject[] DecalObjects{
		get{
			BBDecalBase[] d = Decals;
			GameObject[] o = new GameObject[d.Length];
			for(int i = 0;i<d.Length;i++){
				o[i] = d[i].gameObject;
			}
			return o;	
		}
	}
	private void Batch(){
		StaticBatchingUtility.Combine(DecalObjects, gameObject);
		// Decals is read again here, so the same filtered set is found after combining.
		foreach(BBDecalBase d in Decals){
			d.enabled = false;
		}
	}
	void Start () {
		Batch();
	}
}
