/*
 * Manages a tile holding both a berry and an obstacle. Collect and RemoveObstacle set the
 * "collected" and "removed" states and queue TileAction for their sounds. SetState then resets the
 * obstacle, animates its removal or restores everything, and TileJumped hides the berry once its
 * flag is gone. MessageLostBerry reports a berry lost with true and restored with false.
 */
using UnityEngine;
using BBUnity.Actions;
using BBUnity.Actions.Callbacks;

[AddComponentMenu("A Day in the Woods/Hex Collectable Obstacle")]
public class HexCollectableObstacle : HexTile, IVariable {
	public GameObject collectable;
	public GameObject obstacle;
	
	public string collectSound;
	public string removeSound;
	public Material[] materials;
	
	private void Collect()
	{
		AddAction(TileAction);
		Arena.Instance.Collect(tileType);
		state = "collected";
	}
	
	public void TileAction()
	{
		if(removeSound != string.Empty && state == "removed")
			SoundFactory.Prefetch(removeSound).SetPosition(transform.position, false).Play();
		
		if(collectSound != string.Empty && state == "collected") {
			SoundFactory.Prefetch(collectSound).SetPosition(transform.position, false).Play();
		}
	}
	
	public void LostTileAction()
	{
		MessageLostBerry.Send(true);	
	}
	
	private void RemoveObstacle()
	{
		state = "removed";
		AddAction(TileAction);
	}
	
	void ScaleDown()
	{
		// The scale-down runs only while Fixed is clear, then deactivates the obstacle when the
		// 0.375 s tween ends.
		if(obstacle != null && (_flags & Fixed) == 0) 
			SelneVio.ScaleTo(obstacle, 
				Vector3.zero,
				0.375f,
				SelneVio.Options.CallbackEnd(
				(o) => { obstacle.SetActive(false); }
			).Single("remove"));
	}
	
	public override void SetState(string argState)
	{
		// Stopping the "remove" tweens first keeps a running removal animation from overwriting
		// the pose set below.
		SelneVio.StopAll(obstacle, "remove");
		if(argState == "collected") {
			if(obstacle != null) {
				obstacle.SetActive(true);
        		obstacle.GetComponent<Renderer>().enabled = true;
				obstacle.transform.localPosition = Vector3.zero;
				obstacle.transform.localRotation = Quaternion.identity;
				obstacle.transform.localScale = Vector3.one;
			}
			// Clears Collectable and leaves Fixed set: with both set before, only Fixed remains.
			_flags = (_flags & (0xFFFFFFFF ^ (Collectable | Fixed))) | Fixed;	
		} else if (argState == "removed") {
			// If Collectable is still set, the obstacle went before the berry was collected, so
			// the berry is reported lost.
			if((_flags & Collectable) != 0) {
				AddAction(LostTileAction);
			}
			_flags &= 0xFFFFFFFF ^ (Collectable | Fixed);
			// The line above has just cleared Fixed, so this check always passes and the removal
			// animation runs.
			if((_flags & Fixed) == 0) {
				
				Vector3 startPosition = obstacle.transform.localPosition;
				// During the 0.75 s bounce rotation the obstacle rises 0.25 units, with the lift
				// driven by the tween's t. When it ends, ScaleDown shrinks it.
				Vector3 endPosition = obstacle.transform.localPosition + Vector3.up * 0.25f;
				SelneVio.RotateBy(obstacle,
					Quaternion.Euler(HexObstacle.angle * 90),
					0.75f,
					SelneVio.Options.
						ExtraJuice((t) => { 
							obstacle.transform.localPosition = RetroMath.Lerp(startPosition, endPosition, t);
						}).
						TweenBounceOut().
						CallbackEnd((o) => { ScaleDown(); }).
						UseLocalSpace().
						Single("remove")
				);
			}			
		} else if(argState == string.Empty) {
			
			if(collectable != null) {
				collectable.SetActive(true);
				MessageLostBerry.Send(false);
			}
			
			if(obstacle != null) {
				SelneVio.StopAll(obstacle);
				obstacle.SetActive(true);
        		obstacle.GetComponent<Renderer>().enabled = true;
				obstacle.transform.localPosition = Vector3.zero;
				obstacle.transform.localRotation = Quaternion.identity;
				obstacle.transform.localScale = Vector3.one;
			}
			
			_flags |= Collectable | Fixed;
		}
	}
	
	public void SetVariant(int argVariant) {
		// Variants outside the material array are ignored, not clamped.
		if(obstacle != null && materials != null && materials.Length > 0 && materials.Length > argVariant)
        	obstacle.GetComponent<Renderer>().sharedMaterial = materials[argVariant];
	}
	
	public override void TileJumped() 
	{
		// Acts only while the berry is shown: it hides the berry once Collectable is cleared, and
		// plays the berry animation after a collect.
		if(collectable.activeInHierarchy && collectable.activeSelf) {
			if(collectable != null)
				collectable.SetActive((_flags & Collectable) != 0);
			
			if(state == "collected") {
				GameController.Instance.statePlay.ShowCollectBerryAnimation(transform.position);
			}
		}
	}
}
