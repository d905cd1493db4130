/*
 * Runs a beast tile that stays active until a neighbouring tile flagged DistractBeast with a
 * matching tileType turns up, then switches it to the "disabled" state. ResolveTileAdjacencies
 * chooses that distractor, plays the attack sound, sets state and calls JumpTo. SetState turns
 * _disabled on or off and crossfades between the attack and idle animations. While disabled,
 * Rotate faces the distractor. StartTile gives the clips their animation layers and starts the
 * idle loop, and ValidTileAdjacency decides whether the Girl may stand next to the beast.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BBUnity.Actions;
using BBUnity.Fabric;
using BBUnity.Fabric.Serializers;

[AddComponentMenu("A Day in the Woods/Hex Beast")]
public class HexBeast : HexTile, IVariable {
	public GameObject beast;
	
	public bool permanentDistract;
	public Animation animationObject;
	public string[] idleAnimations;
	public int index;
	public Material[] materials;
	
	public string distractorType = string.Empty;
	public float exclamationHeight = 3;
	
	public string attackAnimation = string.Empty;
	public string idleAnimation = string.Empty;
	public string nudgeAnimation = string.Empty;
	public string attackSound = string.Empty;
	
	protected ObjectFactoryInstance exclamation;
	
	protected HexTile distractor {
		get; set;
	}
	
	/// <summary>
	/// While disabled, the target rotation looks from the beast's position offset by argDirection
	/// toward the distractor, so this branch needs a distractor to be held.
	/// </summary>
	public override void Rotate(Vector3 argDirection)
	{
		if(_disabled)
			_targetRotation = Quaternion.LookRotation(distractor.transform.position - (transform.position + argDirection));	
		else
			base.Rotate(argDirection);
	}
	
	public override void ResolveTileAdjacencies()
	{
		// A non-permanent beast clears its state on every resolve, so it stays disabled only while
		// the loop below finds a distractor again; a permanent beast keeps "disabled".
		if(!permanentDistract)
			state = string.Empty;
		
		// The previous distractor is kept so JumpTo can later be told whether anything changed.
		HexTile lastDistractor = distractor;
		bool found = false;
		foreach(HexTile t in _adjacent) {
			if(t == lastDistractor)
				found = true;
		}
		// A distractor that is no longer adjacent is forgotten, so the next matching neighbour can
		// take its place; a beast still disabled (a permanent one) keeps it to face in Rotate.
		if(!found && !_disabled)
			distractor = null;
		
		foreach(HexTile t in _adjacent) {
			if(((t.flags & DistractBeast) > 0) && (t.tileType == distractorType) && !_disabled) { 
				state = "disabled";
				
				// A permanent beast uses up its distractor: HexDistraction answers
				// RemoveDistraction by playing its remove sound and setting its state to
				// "removed".
				if(permanentDistract)
					t.SendMessage("RemoveDistraction", SendMessageOptions.DontRequireReceiver);
				
				// A new distractor is taken only when none is held or the held one moved this
				// turn; a held distractor that did not move keeps the beast as it is.
				if(distractor == null || distractor.MovedThisTurn) {	
					// When no distractor is held, distractor != t is true, so a first match plays
					// the attack sound. Resolving the same unmoved pair again stays silent.
					if(distractor != t || distractor.MovedThisTurn) {
						if(!string.IsNullOrEmpty(attackSound))
							SoundFactory.Prefetch(attackSound).SetPosition(transform.position, false).SetVolume(1).Play();
				
						distractor = t;
					}
					// The flag is true when the distractor changed or either tile moved. With the
					// same distractor and nothing moved it is false.
					JumpTo(this, (lastDistractor != distractor || distractor.MovedThisTurn || MovedThisTurn));
				}
			}
		}
	}
	
	public override void SetState(string argState)
	{		
		// A repeated state returns at once, so setting "disabled" twice does not restart the
		// attack clip.
		if(state == argState)
			return;
		
		if(argState == "disabled") {
			_disabled = true;		
			if(animationObject != null && attackAnimation != string.Empty && state != "disabled") {
				// The attack clip is rewound to zero before its 0.2 s crossfade, so every
				// distraction plays it from the start.
				animationObject[attackAnimation].time = 0;
				animationObject.CrossFade(attackAnimation, 0.2f);
			}		
		} else if(argState == string.Empty) {
			_disabled = false;
			if(animationObject != null) {
				distractor = null;
				if(attackAnimation != string.Empty) {
					// Disabling the attack clip and zeroing its weight stops layer 5 from
					// overriding the idle clip, which then crossfades in with no fade time.
					animationObject[attackAnimation].enabled = false;
					animationObject[attackAnimation].weight = 0;
				}
				if(idleAnimation != string.Empty) {
					animationObject.CrossFade(idleAnimation, 0);
				}
			}
		}
	}
	
	/// <summary>
	/// With an empty state, any exclamation is recycled. Otherwise, for a non-permanent beast, a
	/// "preExclamation" is spawned under the graphic at exclamationHeight, unless one is already
	/// spawned.
	/// </summary>
	void ShowExclamation()
	{
		if(state == string.Empty && exclamation != null) {
			ObjectFactory.Recycle(exclamation.gameObject);
		} else if(state != string.Empty && !permanentDistract) {
			if(exclamation == null || exclamation.state != ObjectFactoryInstanceState.Spawned) {
				exclamation = ObjectFactory.Prefetch("preExclamation")
					.Parent(graphic.transform)
					.LocalPosition(Vector3.up * exclamationHeight)
					.LocalRotation(Quaternion.identity)
					.Action<ParticleSystem>((psys) => {
						ParticleSystem.EmissionModule emission = psys.emission;
						emission.enabled = true;
					})
					.Spawn() as ObjectFactoryInstance;
			}
		}
	}
	
	/// <summary>
	/// Slot `index` of every renderer under beast, except those tagged Invariant, gets its own new
	/// copy of a material. argVariant is clamped, so 7 with three materials picks materials[2] and
	/// -1 picks materials[0]. Renderers with too few slots are logged and skipped.
	/// </summary>
	public void SetVariant(int argVariant) {
		if(beast != null) {
			Renderer[] renders = beast.GetComponentsInChildren<Renderer>();
			foreach(Renderer r in renders) {
				
				if(r.CompareTag("Invariant"))
					continue;
				
				Material[] shared = r.sharedMaterials;
				if(shared.Length > index) {
					shared[index] = GameObject.Instantiate(materials[Mathf.Clamp(argVariant, 0, materials.Length-1)]) as Material;
					r.sharedMaterials = shared;
				} else {
					Debug.LogFormat("{0} is trying to access a material beyond it's limits, wants {1} got {2}", name, index, shared.Length );
				}
			}
		}
	}
	
	public override void StartTile()
	{
		base.StartTile();
		if(animationObject != null)
		{
			if(animationObject[idleAnimation] != null) {
				// A random start time keeps several beasts from idling in sync.
				animationObject[idleAnimation].normalizedTime = Random.value;
			}
			
			if(animationObject[attackAnimation] != null) {
				// Layers rank attack (5) over nudge (4) over the extra idles (3), so a higher clip
				// wins while it plays.
				animationObject[attackAnimation].layer = 5;
			}
			
			if(animationObject[nudgeAnimation] != null) {
				animationObject[nudgeAnimation].layer = 4;
			}
			
			if(idleAnimations != null && idleAnimations.Length > 0) {
				foreach(string anim in idleAnimations) {
					if(animationObject[anim] != null) {
						animationObject[anim].layer = 3;
					}
				}
				StartCoroutine("IdleAnimations");
			}
		}
	}
	
	/// <summary>
	/// Loops until stopped: it waits 3–5 s, fades a random clip in over a quarter of its length and
	/// fades it out over the last quarter. For a 2 s clip that is a 0.5 s fade-in, a 1.5 s wait, a
	/// 0.5 s fade-out and a 0.5 s wait.
	/// </summary>
	IEnumerator IdleAnimations()
	{
		while(true) {
			float delay = UnityEngine.Random.Range(3f, 5f);
			yield return new WaitForSeconds(delay);
			
			int anim = UnityEngine.Random.Range(0, idleAnimations.Length);
			float length = animationObject[idleAnimations[anim]].length;
			
			animationObject.CrossFade(idleAnimations[anim], length * 0.25f);
			yield return new WaitForSeconds(length * 0.75f);
			
			animationObject.Blend(idleAnimations[anim], 0, length * 0.25f);
			yield return new WaitForSeconds(length * 0.25f);
		}
	}
	
	IEnumerator StartNudge() {
		// The nudge clip fades in over 5% of its length and starts fading out after 75%.
		float length = animationObject[nudgeAnimation].length;
		animationObject.CrossFade(nudgeAnimation, length * 0.05f);
		
		// The illegal sound is started only when no earlier one is tracked, so fast nudges do not
		// overlap it; the reference clears when it finishes.
		if(_illegalSource == null)
			_illegalSource = SoundFactory.Prefetch(illegalSound).SetPosition(transform.position, false).OnComplete((instance) => { _illegalSource = null; }).Play().instance;
		
		yield return new WaitForSeconds(length * 0.75f);
		animationObject.Blend(nudgeAnimation, 0, length * 0.25f);
	}
	
	public override void Nudge() {
		if(animationObject != null) {
			StartCoroutine(StartNudge());
		} else {
			// Without an Animation component the base nudge is used.
			base.Nudge();
		}
	}
	
	public override bool ValidTileAdjacency(HexTile argTile)
	{
		// A tile flagged BlockBeast is never a valid neighbour. Otherwise the tile is valid if a
		// matching distractor is next to spriteTile, if it is not the Girl, or if the beast is
		// disabled. An undistracted beast next to the Girl is therefore invalid.
		if((argTile.flags & BlockBeast) == 0) {
			foreach(HexTile t in spriteTile.adjacent) {
				if(((t.flags & DistractBeast) != 0) && (t.tileType == distractorType)) {
					return true;
				}
			}
			if(argTile.tileType != "Girl" || _disabled)
				return true;
		}
		return false;
	}
}
