// Stand-in for Unity's Input (UnityEngine): key, mouse and touch state that the host sets between frames.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum KeyCode
	{
		/// <summary>
		/// Only a subset of Unity's key codes is defined, with the same numbers as Unity's.
		/// </summary>
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		BackQuote = 96,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127,
		KeypadMultiply = 268, KeypadMinus = 269, KeypadPlus = 270, KeypadEnter = 271,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306,
		Mouse0 = 323, Mouse1, Mouse2
	}

	public enum TouchPhase
	{
		Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 rawPosition { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> _held = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> _previous = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> _down = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> _up = new HashSet<KeyCode>();
		static Touch[] _touches = new Touch[0];

		public static Vector3 mousePosition { get; private set; }
		public static Touch[] touches { get { return (Touch[])_touches.Clone(); } }
		public static int touchCount { get { return _touches.Length; } }
		public static bool anyKey { get { return _held.Count > 0; } }
		public static bool anyKeyDown { get { return _down.Count > 0; } }

		/// <summary>Host: holds or releases a key or mouse button (Mouse0..Mouse2) from the next frame on.</summary>
		public static void SetKey(KeyCode key, bool held)
		{
			if (held)
				_held.Add(key);
			else
				_held.Remove(key);
		}

		/// <summary>Host: moves the pointer, in screen pixels.</summary>
		public static void SetMousePosition(Vector3 position)
		{
			mousePosition = position;
		}

		/// <summary>Host: the touches of the next frames.</summary>
		public static void SetTouches(params Touch[] touches)
		{
			_touches = touches ?? new Touch[0];
		}

		internal static void BeginFrame()
		{
			_down.Clear();
			_up.Clear();
			_down.UnionWith(_held.Except(_previous));
			_up.UnionWith(_previous.Except(_held));
		}

		internal static void EndFrame()
		{
			_previous.Clear();
			_previous.UnionWith(_held);
		}

		internal static void Reset()
		{
			_held.Clear();
			_previous.Clear();
			_down.Clear();
			_up.Clear();
			_touches = new Touch[0];
			mousePosition = Vector3.zero;
		}

		public static bool GetKey(KeyCode key) { return _held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return _down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return _up.Contains(key); }
		public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }

		public static Touch GetTouch(int index)
		{
			return _touches[index];
		}

		public static void ResetInputAxes()
		{
			_down.Clear();
			_up.Clear();
		}

		/// <summary>
		/// Only Horizontal and Vertical give a value, from the arrow and WASD keys alone; any other
		/// name gives 0, where Unity throws for an axis that is not set up.
		/// </summary>
		public static float GetAxisRaw(string axisName)
		{
			switch (axisName)
			{
				case "Horizontal":
					return (GetKey(KeyCode.RightArrow) || GetKey(KeyCode.D) ? 1 : 0) - (GetKey(KeyCode.LeftArrow) || GetKey(KeyCode.A) ? 1 : 0);
				case "Vertical":
					return (GetKey(KeyCode.UpArrow) || GetKey(KeyCode.W) ? 1 : 0) - (GetKey(KeyCode.DownArrow) || GetKey(KeyCode.S) ? 1 : 0);
			}
			return 0f;
		}

		public static float GetAxis(string axisName)
		{
			// Returns the raw value with no smoothing, unlike Unity's GetAxis.
			return GetAxisRaw(axisName);
		}

		public static bool GetButtonDown(string buttonName)
		{
			// Only Fire1 is known and other names give false, where Unity throws for a button that
			// is not set up.
			return buttonName == "Fire1" && (GetKeyDown(KeyCode.LeftControl) || GetKeyDown(KeyCode.Mouse0));
		}

		/// <summary>The game's own "Reset Camera" button is bound to C.</summary>
		public static bool GetButtonUp(string buttonName)
		{
			return buttonName == "Fire1" ? GetKeyUp(KeyCode.LeftControl) || GetKeyUp(KeyCode.Mouse0)
				: buttonName == "Reset Camera" && GetKeyUp(KeyCode.C);
		}

		public static string[] GetJoystickNames()
		{
			return new string[0];
		}
	}
}
