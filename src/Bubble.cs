/*
 * Popup bubble with an arrow and a text box, pinned to a world position projected through the main
 * camera. Show fills the fields, lays the bubble out once at full scale, then tweens it up from
 * zero. Close runs the callback once, tweens down and recycles the object. A static list of
 * enabled bubbles lets CloseAll close every open one. Each frame, Update re-anchors to the world
 * position and closes the bubble on a press that misses every Selectable UI element.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class Bubble : MonoBehaviour 
{
	[TextArea(3, 4), SerializeField, FormerlySerializedAs("text")]
	string _text;

	[SerializeField, Range(0, 2), FormerlySerializedAs("arrowSide")]
	int _arrowSide;

	[SerializeField, FormerlySerializedAs("bubbleColor")]
	Color _bubbleColor;

	[SerializeField, FormerlySerializedAs("arrowScale")]
	float _arrowScale = 3;

	[SerializeField, FormerlySerializedAs("arrowLength")]
	float _arrowLength = 2;

	[SerializeField, FormerlySerializedAs("arrowDeltaLength")]
	float _arrowDeltaLength = 2;

	[SerializeField, FormerlySerializedAs("fontColor")]
	Color _fontColor = Color.black;

	[SerializeField, FormerlySerializedAs("clickToClose")]
	bool _clickToClose = true;

	[SerializeField, Range(-1, 1)]
	float bubbleJustification;

	[SerializeField]
	Image _arrow;

	[SerializeField]
	Image _bubble;

	[SerializeField]
	Text _bubbleText;

	RectTransform _rectTransform;

	public Vector3 worldPosition;
	System.Action callback;
	bool _closing;

	public static Bubble Get(GameObject gameObject)
	{
		return gameObject.GetComponent<Bubble>();
	}

	/// <summary>
	/// Registry filled in OnEnable and pruned in OnDisable; it stays null until the first bubble is
	/// enabled.
	/// </summary>
	static List<Bubble> bubbles;

	public static bool Raycast(Vector3 screenPosition)
	{
		return false;
	}

	public static void CloseAll()
	{
		if(bubbles != null)
		{
			bubbles.ForEach(b => b.Close());
		}
	}

	public bool clickToClose { get { return _clickToClose; } set { _clickToClose = value; } }

	public float lifeTime
	{
		set
		{
			// Runs a do-nothing tween of value seconds, whose end callback closes the bubble.
			SelneVio.Juice(gameObject, (t) => {}, value, SelneVio.Options.CallbackEnd((go) => {this.Close();}).Single("lifetime"));
		}
	}
	
	void Awake()
	{
		_rectTransform = GetComponent<RectTransform>();
	}


	void OnEnable()
	{
		if(bubbles == null)
		{
			bubbles = new List<Bubble>();
		}

		if(!bubbles.Contains(this))
		{
			bubbles.Add(this);
		}
	}

	void OnDisable()
	{
		if(bubbles != null)
		{
			bubbles.RemoveAll(b => b == this);
		}

		// Dropping the callback means a bubble that is disabled before it closes never invokes it.
		callback = null;
	}

	void UpdateBubble()
	{
		if(BubbleController.Instance == null)
		{
			return;
		}

		if(_rectTransform == null)
		{
			_rectTransform = GetComponent<RectTransform>();
		}

		Vector3 size = Vector3.zero;

		_rectTransform.anchoredPosition3D = Vector3.zero;
		// Out-of-range sides clamp to 0 or 2; side 0 gets a zero-size rect, so it shows no arrow.
		_arrowSide = Mathf.Clamp(_arrowSide, 0, 2);

		_arrow.color = _bubbleColor;
		_bubble.color = _bubbleColor;

		_bubbleText.color = _fontColor;
		_bubbleText.text = _text;

		float deltaScale = 0;

		//top
		if(_arrowSide == 1)
		{
			_rectTransform.sizeDelta = new Vector2(_arrowScale, _arrowLength * _arrowDeltaLength);
			deltaScale = 1;
		}
		//bottom
		else if(_arrowSide == 2)
		{
			_rectTransform.sizeDelta = new Vector2(_arrowScale, _arrowLength * _arrowDeltaLength);
			deltaScale = 0;
		}
		else
		{
			_rectTransform.sizeDelta = new Vector2(0, 0);
			deltaScale = 0;
		}

		// deltaScale picks the edge: side 1 (top) gives a rect pivot y of 0 and a bubble anchor y
		// of 1, while sides 0 and 2 give pivot y 1 and anchor y 0.
		_rectTransform.pivot = new Vector2(0.5f, 1-deltaScale);
		// Both anchors sit on the same viewport point, which is in the same 0..1 space as anchors,
		// so the rect follows the projected position at any canvas size.
		_rectTransform.anchorMax = _rectTransform.anchorMin = Camera.main.WorldToViewportPoint(worldPosition);
	
		_bubble.rectTransform.anchorMax = _bubble.rectTransform.anchorMin = new Vector2(0.5f, deltaScale);
		// Justification -1..1 maps to pivot x 0..1; at 1, with the default arrow scale of 3, the
		// box also shifts x by 3/2 + 10 = 11.5.
		_bubble.rectTransform.pivot = new Vector2(bubbleJustification * 0.5f + 0.5f, 1-deltaScale);
		_bubble.rectTransform.anchoredPosition3D = new Vector3(bubbleJustification * (_arrowScale/2 + 10), (deltaScale * 2 - 1) * -5, 0);

		// deltaScale*2-1 is +1 for side 1 and -1 otherwise, so the arrow is mirrored for sides 0
		// and 2.
		_arrow.rectTransform.localScale = Vector3.one * (deltaScale * 2 - 1);
	}

	public void Show(string text, Vector3 position, Color color, int arrowSide, float justification, System.Action callback)
	{
		_text = text;
		_bubbleColor = color;
		_arrowSide = arrowSide;
		worldPosition = position;
		this.callback = callback;
		bubbleJustification = justification;

		// Layout runs at unit scale, then the scale drops to zero so the elastic tween grows the
		// bubble from nothing.
		transform.localScale = Vector3.one;
		UpdateBubble();
		transform.localScale = Vector3.zero;

		SelneVio.ScaleTo(gameObject, Vector3.one, 1, SelneVio.Options.TweenElasticOut().Single("bubble"));
		// Cleared after the tween starts, so a reused bubble accepts Close again.
		_closing = false;
	}

	public void Close()
	{
		// The guard means repeated closes, from a click, the lifetime or CloseAll, run the
		// callback and the shrink only once.
		if(_closing) return;

		_closing = true;
		
		if(callback != null) callback();
		callback = null;

		// The object is recycled only when the shrink ends, and _closing resets then so the pooled
		// instance can be shown again.
		SelneVio.ScaleTo(gameObject, Vector3.zero, 0.2f, SelneVio.Options.TweenBackIn().CallbackEnd((go) => { ObjectFactory.Recycle(gameObject); _closing = false; }).Single("bubble"));
	}



	void Update()
	{
		// A press closes the bubble unless it hits a Selectable; with no controller in the scene,
		// every press closes it.
		if(_clickToClose && UserInput.Down() && (BubbleController.Instance == null || !BubbleController.Instance.RaycastUI(UserInput.Position())))
		{
			Close();
		}

		if(BubbleController.Instance != null)
		{
			_rectTransform.anchorMax = _rectTransform.anchorMin = Camera.main.WorldToViewportPoint(worldPosition);
		}
	}
}
