/*
 * Controls the cottage goal tile. ShowMessage opens one level-complete bubble near
 * endCameraTarget. StartKnock plays the knock by moving the graphic under knockAxis, and EndKnock
 * puts it back in its start pose; the two must be called in pairs. StartTile closes any leftover
 * bubble.
 */
using UnityEngine;
using BBUnity.Actions;
using BBUnity.Fabric;

[AddComponentMenu("A Day in the Woods/Hex Cottage")]
public class HexCottage : HexTile {
	
	public Transform endCamera;
	public Transform endCameraTarget;
	
	public Animator knockAnimation;
	public Transform knockAxis;
	public Transform knockCenter;
	
	private Bubble bubble;
	
	public bool BubbleShowing { get { return bubble != null; } }
	
	public override void StartTile()
	{
		base.StartTile();
		if(bubble != null) {
			bubble.Close();
			bubble = null;
		}
	}
	
	public override void OnSpawn()
	{
		base.OnSpawn();
	}
	
	public void ShowMessage()
	{
		Vector3 viewport = BubbleController.Instance.GetViewportPosition(endCameraTarget.position);
		
		if(bubble == null) {
			// The tail style is 2 when the target is in the top quarter of the viewport. Viewport
			// x is mapped from 0..1 to -1..1, so 0.75 becomes 0.5. The close callback clears
			// bubble so a later call can open a new one.
			bubble = BubbleController.Instance.ShowBubble(
				Arena.Instance.CurrentLevelData.completeString, 
				endCameraTarget.position,
				Color.white,
				viewport.y > 0.75f ? 2 : 1,
				(viewport.x * 2) - 1,
				() => { bubble = null; } 
			);
			bubble.clickToClose = true;
			bubble.lifeTime = 8;
		}
	}
	
	public void StartKnock(HexTile girl)
	{
		// The knock starts 0.35 s later.
		SelneVio.NextThink(0.35f, () => {
			SoundFactory.Prefetch("sfxGirlAtHouse").Play();
			knockCenter.rotation = Quaternion.LookRotation(girl.transform.position - knockCenter.position, transform.up) * Quaternion.Euler(-90, 180, 180);
			// Passing true keeps the graphic where it is in world space, so the Knock animation
			// moves it around knockAxis.
			graphic.transform.SetParent(knockAxis, true);
			knockAnimation.SetTrigger("Knock");
		} );
	}
	
	public void EndKnock()
	{
		// _startPosition, _startRotation and _startScale undo the reparenting done in StartKnock.
		graphic.transform.SetParent(transform);
		graphic.transform.localPosition = _startPosition;
		graphic.transform.localRotation = _startRotation;
		graphic.transform.localScale = _startScale;
	}
}
