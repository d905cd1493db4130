/*
 * Scene singleton that spawns pooled bubbles under a parent transform and maps world positions
 * between the game and UI cameras. The first enabled instance claims Instance and frees it on
 * disable. RaycastUI tells Bubble whether a screen point hits any Selectable UI element.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[ExecuteInEditMode]
public class BubbleController : MonoBehaviour 
{
	static BubbleController _instance;
	public static BubbleController Instance { get { return _instance; } }
	
	public Camera uiCamera;
	public Camera gameCamera;

	[SerializeField]
	Transform _bubbleParent;

	public bool debug;

	public bool RaycastUI(Vector3 screenPosition)
	{
		if(_system == null)
		{
			// The EventSystem is found lazily and cached.
			_system = FindObjectOfType<EventSystem>();
		}

		PointerEventData eventData = new PointerEventData(_system);
		eventData.position = screenPosition;
		List<RaycastResult> results = new List<RaycastResult>();
		_system.RaycastAll(eventData, results);
		// Only hits on objects carrying a Selectable count, so plain images and text are ignored.
		results.RemoveAll(res => res.gameObject.GetComponent<Selectable>() == null);
		return results.Count > 0;
	}

	EventSystem _system;

	void OnEnable()
	{
		// A later instance leaves the first in place.
		if(_instance == null)
		{
			_instance = this;
		}
	}

	void OnDisable()
	{
		if(_instance == this)
		{
			_instance = null;
		}
	}

	public void Clear()
	{
		Bubble.CloseAll();
	}

	public Vector3 GetCameraPosition(Vector3 position)
	{
		// World point to game-camera screen space, then to a UI-camera world point, then into this
		// transform's local space.
		Vector3 targetPos = gameCamera.WorldToScreenPoint(position);
		targetPos = uiCamera.ScreenToWorldPoint(targetPos);
		return transform.InverseTransformPoint(targetPos);
	}

	public Vector3 GetViewportPosition(Vector3 position)
	{
		return gameCamera.WorldToViewportPoint(position);
	}
	
	public Bubble ShowBubble(string text, Vector3 position, Color color, int arrowSide, float justification, System.Action callback)
	{
		GameObject b = (GameObject)ObjectFactory.Prefetch("Bubble").Parent(_bubbleParent).Spawn();
		Bubble bubble = Bubble.Get(b);
		bubble.Show(text, position, color, arrowSide, justification, callback);
		return bubble;
	}
}
