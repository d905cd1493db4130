/*
 * Turns a tile into a beast distraction while it is flagged DistractBeast. A permanent beast sends
 * RemoveDistraction, which plays removeSound and sets state "removed". SetState clears the flag,
 * and SteerRotation too for a Rabbit; the empty state restores both flags and shows the renderers.
 * TileJumped shows or hides the renderers to match the flag, and jump and land sounds are muted
 * once the tile is removed.
 */
using UnityEngine;

[AddComponentMenu("A Day in the Woods/Hex Distraction")]
public class HexDistraction : HexTile, IVariable {
	[UnityEngine.Serialization.FormerlySerializedAs("distraction")]
	[SerializeField]
	private GameObject _localDistractionObject;
	
	public string removeSound;
	public Material[] materials;
	
	public override bool playJump { get { return state != "removed"; } }
	public override bool playLand { get { return state != "removed"; } }
	
	private bool _wasEverEaten;
	
	public override void OnSpawn()
	{
		base.OnSpawn();
		_wasEverEaten = false;
	}
	
	private void RemoveDistraction()
	{	
		if(removeSound != string.Empty)
			SoundFactory.Prefetch(removeSound).SetPosition(transform.position, false).Play();
		
		state = "removed";
	}
	
	public void SetVariant(int argVariant) {
		// With an empty materials array the renderers are left unchanged; Invariant-tagged
		// renderers are always skipped.
		if(materials.Length > 0) {
			Renderer[] rends = _localDistractionObject.GetComponentsInChildren<Renderer>();
			foreach(Renderer r in rends) {
				
				if(r.CompareTag("Invariant"))
					continue;

				r.sharedMaterial = materials[RetroMath.Repeat(argVariant, materials.Length)];
			}
		}
	}
	
	void EnableRenderers(GameObject argObject, bool argEnabled)
	{
		Renderer[] rends = argObject.GetComponentsInChildren<Renderer>();
		foreach(Renderer r in rends) {
			r.enabled = argEnabled;
		}
	}
	
	public override void SetState(string argString)
	{
		// Without a distraction object, no state change touches the flags.
		if(_localDistractionObject == null)
			return;
		
		if(argString == "removed") {
			_flags &= 0xFFFFFFFF ^ DistractBeast;
			if(tileType == "Rabbit") {
				_flags &= 0xFFFFFFFF ^ SteerRotation;
			}
		} else if (argString == string.Empty) {
			EnableRenderers(_localDistractionObject, true);
			_flags |= DistractBeast;
			if(tileType == "Rabbit") {
				_flags |= SteerRotation;
			}
		}
	}
	
	public override void TileJumped() 
	{		
		EnableRenderers(_localDistractionObject, (_flags & DistractBeast) != 0);
	}
}
