/*
 * Turns a flower tile into a pickup. Collect reports tileType to Arena, queues TileAction to play
 * the collect sound and sets state "collected". SetState clears or restores the Collectable and
 * Fixed flags. TileJumped then shows or hides the flower to match those flags.
 */
using UnityEngine;
using BBUnity.Actions;
using BBUnity.Fabric;
[AddComponentMenu("A Day in the Woods/Hex Collectable")]
public class HexCollectable : HexTile {
	public GameObject collectable;
	public string collectSound;
	public int collectableVariant;
	
	public void Collect()
	{
		Arena.Instance.Collect(tileType);
		AddAction(TileAction);
		state = "collected";
	}
	
	public void TileAction()
	{
		if(collectSound != string.Empty && state == "collected") {
			SoundFactory.Prefetch(collectSound).SetPosition(transform.position, false).Play();
		}
	}
	
	public override void SetState(string argState)
	{
		if(argState == "collected") {
			// XOR with all ones gives the inverse mask, so only Collectable and Fixed are cleared.
			_flags &= 0xFFFFFFFF ^ (Collectable | Fixed);
		} else if(argState == string.Empty) {
			if(collectable != null)
				collectable.SetActive(true);
			
			_flags |= Collectable | Fixed;
		}
	}
	
	public override void TileJumped() 
	{
		// The earlier visibility is captured so the flower animation plays only when the toggle
		// actually changes it.
		bool was = collectable.activeInHierarchy;
		if(collectable != null)
			collectable.SetActive((_flags & (Collectable | Fixed)) != 0);
		
		if(collectable.activeInHierarchy != was) {
			GameController.Instance.statePlay.ShowCollectFlowerAnimation(transform.position, collectableVariant);
		}
	}
}
