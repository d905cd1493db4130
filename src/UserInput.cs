using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Mouse and touches behind one API. Index i is touch i while any finger is down, otherwise
/// mouse button i; each held mouse button counts as one touch.
/// </summary>
public static class UserInput
{
	/// <summary>
	/// One mouse button in the shape of a touch, for bbTouch.
	/// </summary>
	public struct Mouse
	{
		public Vector2 position;
		public Vector2 deltaPosition;
		public int mouseButton;
		public TouchPhase phase;
		public float deltaTime;
	}

	private const int _mouseButtons = 3;

	private static int _sampleFrame = -1;
	private static Vector2 _mousePosition;
	private static Vector2 _mouseDelta;
	private static float _sampleTime;
	private static float _mouseDeltaTime;

	public static bool Down()
	{
		return Down(0);
	}

	/// <summary>
	/// Touch i began, or mouse button i went down, this frame.
	/// </summary>
	public static bool Down(int i)
	{
		if (Input.touchCount > 0)
		{
			return i < Input.touchCount && Input.GetTouch(i).phase == TouchPhase.Began;
		}
		return Input.GetMouseButtonDown(i);
	}

	public static bool Up()
	{
		return Up(0);
	}

	/// <summary>
	/// Touch i ended, or mouse button i was released, this frame.
	/// </summary>
	public static bool Up(int i)
	{
		if (Input.touchCount > 0)
		{
			return i < Input.touchCount && (Input.GetTouch(i).phase == TouchPhase.Ended || Input.GetTouch(i).phase == TouchPhase.Canceled);
		}
		return Input.GetMouseButtonUp(i);
	}

	public static bool Stay()
	{
		return Stay(0);
	}

	/// <summary>
	/// Held since an earlier frame: false on the Down frame, as a touch's Began phase is.
	/// </summary>
	public static bool Stay(int i)
	{
		if (Input.touchCount > 0)
		{
			return i < Input.touchCount && (Input.GetTouch(i).phase == TouchPhase.Moved || Input.GetTouch(i).phase == TouchPhase.Stationary);
		}
		return Input.GetMouseButton(i) && !Input.GetMouseButtonDown(i);
	}

	public static Vector3 Position()
	{
		return Position(0);
	}

	/// <summary>
	/// Screen pixels. Every mouse button shares the pointer's position.
	/// </summary>
	public static Vector3 Position(int i)
	{
		if (i < Input.touchCount)
		{
			return Input.GetTouch(i).position;
		}
		return Input.mousePosition;
	}

	/// <summary>
	/// Counts a touch or button on its release frame too.
	/// </summary>
	public static int Touches()
	{
		return touches.Length;
	}

	public static bbTouch[] touches
	{
		get
		{
			if (Input.touchCount > 0)
			{
				return System.Array.ConvertAll(Input.touches, t => new bbTouch(t));
			}

			SampleMouse();
			List<bbTouch> mouseTouches = new List<bbTouch>();
			for (int button = 0; button < _mouseButtons; ++button)
			{
				Mouse mouse = new Mouse();
				if (Input.GetMouseButtonDown(button))
				{
					mouse.phase = TouchPhase.Began;
				}
				else if (Input.GetMouseButtonUp(button))
				{
					mouse.phase = TouchPhase.Ended;
				}
				else if (Input.GetMouseButton(button))
				{
					mouse.phase = _mouseDelta != Vector2.zero ? TouchPhase.Moved : TouchPhase.Stationary;
				}
				else
				{
					continue;
				}
				mouse.mouseButton = button;
				mouse.position = _mousePosition;
				mouse.deltaPosition = _mouseDelta;
				mouse.deltaTime = _mouseDeltaTime;
				mouseTouches.Add(new bbTouch(mouse));
			}
			return mouseTouches.ToArray();
		}
	}

	/// <summary>
	/// Takes the pointer once a frame, on the first read; the delta and its time span reach back
	/// to the previous read.
	/// </summary>
	private static void SampleMouse()
	{
		if (_sampleFrame == Time.frameCount)
		{
			return;
		}
		Vector2 position = Input.mousePosition;
		_mouseDelta = _sampleFrame < 0 ? Vector2.zero : position - _mousePosition;
		_mouseDeltaTime = Time.realtimeSinceStartup - _sampleTime;
		_mousePosition = position;
		_sampleTime = Time.realtimeSinceStartup;
		_sampleFrame = Time.frameCount;
	}
}
