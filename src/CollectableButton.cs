/*
 * Shows a collectable slot: isLost picks the base sprite, isCollected shows the collectable
 * graphic, shadowVisible shows the shadow, and a pointer click invokes onClicked.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class CollectableButton : MonoBehaviour, IPointerClickHandler
{
	public CollectableButtonEvent onClicked;

	public GameObject baseGraphic;
	public Image baseImage;
	public Sprite baseSpriteDefault;
	public Sprite baseSpriteLost;

	public GameObject collectableGraphic;
	public GameObject shadowGraphic;


	public bool isLost
	{
		get{ return _lost; }
		set
		{ 
			_lost = value;
			
			baseImage.sprite = _lost? baseSpriteLost : baseSpriteDefault;
		}
	}

	public bool isCollected
	{
		get{ return _collected; }
		set
		{
			collectableGraphic.SetActive (value);

			_collected = value;

			// Clearing collection also hides the shadow; setting it leaves the shadow as it was.
			if(!value)
			{
				shadowVisible = value;
			}

		}
	}

	public bool shadowVisible
	{
		// The state lives in the shadow object's active flag, so shadowGraphic must be assigned.
		get{ return shadowGraphic.activeSelf; }
		set{ shadowGraphic.SetActive (value); }
	}

	private bool _collected = false;
	private bool _lost = false;

	private bool _initialized = false;


	#region IPointerClickHandler implementation

	public void OnPointerClick (PointerEventData eventData)
	{
		if(onClicked != null)
			onClicked.Invoke();
	}

	#endregion


    /// <summary>
    /// Serializable so that onClicked can be wired in the Inspector.
    /// </summary>
    [Serializable]
    public class CollectableButtonEvent : UnityEvent
    {
    }
}
