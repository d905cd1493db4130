/*
 * Describes a lens flare as a list of FlareBlob layers plus color, brightness and size. It keeps
 * static tables, shared by every instance, that map each material to the blobs using it. OnEnable
 * registers this flare's blobs in those tables, OnDisable removes them, and EnableBlob
 * re-registers after enabling. It also keeps a per-layer visibility value from 0 to 1 that fades
 * toward 0 while a raycast finds a blocker and toward 1 otherwise. ExecuteInEditMode makes these
 * callbacks run in the editor too.
 */
using UnityEngine;
using UnityEngine.Serialization;
using System.Collections.Generic;


[ExecuteInEditMode]
public class bbFlare : MonoBehaviour {
	
	public Color color = Color.white;
	public float brightness = 1f;
	public float size = 1f;
    public float worldSize = 1f;
	
	/// <summary>
	/// Only colliders on these layers can hide the flare; the default 0 matches no layer.
	/// </summary>
	public LayerMask blockLayer = 0;
	public List<Collider> ignoreColliders = new List<Collider>();
	
	/// <summary>
	/// Seconds for visibility to move fully between 0 and 1.
	/// </summary>
	public float fadeTime = 0.1f;

	
	public Color FlareColor {
		get {
			return color; 
		}
		set {
			color = value;
		}
	}
	public float Size {
		get {
			return size; 
		}
		set {
			size = value;
		}
	}
	
	Dictionary<bbFlareLayer, float> occlusion = new Dictionary<bbFlareLayer, float>();
	
	/// <summary>
	/// With ignoreColliders empty, a single Linecast decides. Otherwise every blocking hit along
	/// the segment is collected, and any hit whose collider is not in the list occludes.
	/// </summary>
	public void Occlude(bbFlareLayer layer, Vector3 rendererPosition){
		bool occlude = false;
		
		if (ignoreColliders.Count > 0) {
			Vector3 delta = rendererPosition - transform.position;
			float dist = delta.magnitude;
			delta /= dist;
			List<RaycastHit> hits = new List<RaycastHit>(Physics.RaycastAll(transform.position, delta, dist, blockLayer));
			hits.Sort((RaycastHit a, RaycastHit b) => {
				return b.distance.CompareTo(a.distance);
			});
			
			for (int c = 0; c < hits.Count; c++) {
				if (ignoreColliders.Contains(hits[c].collider)) {
					continue;
				}
				occlude = true;
				break;
			}
		} else {
			occlude = Physics.Linecast(transform.position, rendererPosition, blockLayer);
		}
		
		Occlude(layer, occlude);
	}
	
	
	/// <summary>
	/// A layer's first call only records 1, fully visible. Later calls step by deltaTime /
	/// fadeTime, for example 0.02 / 0.1 = 0.2 per frame, so a full fade takes five such frames.
	/// </summary>
	public void Occlude(bbFlareLayer layer, bool occlude){
		if (occlusion.ContainsKey(layer)) {
			float v = occlusion[layer];
			occlusion[layer] = Mathf.MoveTowards(v, occlude ? 0f : 1f, Time.deltaTime / fadeTime);
		}  else {
			occlusion.Add(layer, 1f);
		}
	}
	
	/// <summary>
	/// Unknown layers start fully visible at 1 and are remembered.
	/// </summary>
	public float Occlusion(bbFlareLayer layer) {
		if (occlusion.ContainsKey(layer)){
			return occlusion[layer];
		}
		occlusion.Add(layer, 1f);
		return 1f;
	}
	
	
	
	
	
	public static Dictionary<Material, List<FlareBlob>> flares = new Dictionary<Material,List<FlareBlob>>();
	public static List<Material> materials = new List<Material>();
	
	[System.Serializable] 
	public class FlareBlob {
		
		public FlareBlob (){
            _name = "Blob";
			enabled = true;
			useWorldSize = false;
			worldSize = 1f;
			useColor = true;
			color = Color.white;
			screenSize = 1f;
			useScreenSizeCurve = false;
			screenSizeCurve = null;
			aspect = 1f;
			useAspectCurve = false;
			aspectCurve = null;
			brightness = 1f;
			useBrightnessCurve = false;
			brightnessCurve = null;
			angle = 0f;
			screenPosition = 0f;
			useRotation = false;
			useLossyScale = false;
		}
        
        [SerializeField]
        private string _name;
        public string name {get {return _name; } }
        
		
		public bool enabled = true;
		
		
		[Header ("Color")]
		public Color color = Color.white;
		public bool useColor = true;
		
		public float brightness = 1f;
		public bool useBrightnessCurve = false;
		public AnimationCurve brightnessCurve;
		
		public bool useWorldSize = false;
		[Header("Size")]
		[FormerlySerializedAs("coreSize")]
		public float worldSize = 1f;
		
		
		[FormerlySerializedAs("useSizeCurve")]
		public bool useScreenSizeCurve = false;
		[FormerlySerializedAs("size")]
		public float screenSize = 1f;
		[FormerlySerializedAs("sizeCurve")]
		public AnimationCurve screenSizeCurve;
		
		[Header("Shape")]
		public float aspect = 1f;
		public bool useAspectCurve = false;
		public AnimationCurve aspectCurve;
		
		public float angle = 0f;
		
		[FormerlySerializedAs("position")]
		public float screenPosition = 0f;
		
		public bool useRotation = false;
		public bool useLossyScale = false;
		
		[Header("Rendering")]
		public Material[] materials;
		/// <summary>
		/// Filled by Validate and not saved.
		/// </summary>
		[System.NonSerialized]
		public bbFlare parent;
	}
	
	
	
	/// <summary>
	/// Unity calls Reset when the component is added or reset in the editor; this guarantees at
	/// least one default blob.
	/// </summary>
	void Reset () {
		if (blobs == null) {
			blobs = new List<FlareBlob>();
		}
		if (blobs.Count == 0) {
			blobs.Add(new FlareBlob());
		}
	}
	
	
	
	public List<FlareBlob> blobs;
	
	
	
	/// <summary>
	/// First removes each of this flare's blobs from every material list, dropping a material from
	/// materials once its list is empty. It then adds each blob back under each of its materials,
	/// so re-running it does not stack earlier entries.
	/// </summary>
	void Validate(){
		if (flares == null) {
			flares = new Dictionary<Material, List<FlareBlob>>();
		}
		if (materials == null) {
			materials = new List<Material>();
		}
		
		
		foreach(KeyValuePair<Material, List<FlareBlob>> flare in flares) {
			blobs.ForEach((FlareBlob b) => {
				flare.Value.RemoveAll((FlareBlob f) => {
					return f == b;
				});
			});
			if (flare.Value.Count == 0) {
				materials.RemoveAll((Material material) => {
					return material == flare.Key || material == null;
				});
			}
		}
		
		
		if (blobs != null){
			foreach (FlareBlob blob in blobs){
				foreach (Material material in blob.materials){
					if (flares.ContainsKey(material)){
						flares[material].Add(blob);
					} else {
						flares.Add(material, new List<FlareBlob>{blob});
					}
					
					if (!materials.Contains(material)){
						materials.Add(material);
					}
				}
				blob.parent = this;
			}
		}
	}
	
	
	void OnEnable(){
		Validate();
	}
	/// <summary>
	/// Takes this flare's blobs out of the shared tables with the same removal pass as Validate.
	/// </summary>
	void OnDisable() {
		if (flares != null && blobs != null) {
			foreach(KeyValuePair<Material, List<FlareBlob>> flare in flares){
				blobs.ForEach((FlareBlob b) => {
					flare.Value.RemoveAll((FlareBlob f) => {
						return f == b;
					});
				});
				if (flare.Value.Count == 0) {
					materials.RemoveAll((Material material) => {
						return material == flare.Key || material == null;
					});
				}
			}
		}
	}
	
	/// <summary>
	/// Sets enabled on every blob with that name. Only enabling re-runs Validate, and disabled
	/// blobs stay registered.
	/// </summary>
	public void EnableBlob(string name, bool enable){
		var found = blobs.FindAll((bbFlare.FlareBlob b) => {
			return b.name == name;
		});
		
		for (int c = 0; c < found.Count;c++)
		{
			found[c].enabled = enable;
		}
		
		if (enable) {
			Validate();
		}
	}
}
