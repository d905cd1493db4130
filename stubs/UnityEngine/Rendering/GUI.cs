// Stand-in for Unity's immediate-mode GUI (UnityEngine): GUI, GUILayout, GUISkin, GUIStyle; nothing is drawn and no control is ever pressed, for running the game headless.
using System;

namespace UnityEngine
{
	public enum ScaleMode
	{
		StretchToFill = 0,
		ScaleAndCrop = 1,
		ScaleToFit = 2
	}

	[Serializable]
	public class GUIStyleState
	{
		public Texture2D background;
		public Color textColor;
	}

	[Serializable]
	public class GUIStyle
	{
		public GUIStyleState normal = new GUIStyleState();
		public GUIStyleState hover = new GUIStyleState();
		public GUIStyleState active = new GUIStyleState();
		public GUIStyleState focused = new GUIStyleState();
		public float fixedWidth;
		public float fixedHeight;
		public int fontSize;

		/// <summary>A style named by a string is looked up in the current skin.</summary>
		public static implicit operator GUIStyle(string name)
		{
			// GetStyle hands out a new plain style on every call, so changes made to a style
			// fetched by name are lost; in Unity the name finds the skin's own style object.
			return GUI.skin.GetStyle(name);
		}
	}

	public sealed class GUISkin : ScriptableObject
	{
		public GUIStyle label = new GUIStyle();
		public GUIStyle button = new GUIStyle();
		public GUIStyle horizontalSlider = new GUIStyle();
		public GUIStyle horizontalSliderThumb = new GUIStyle();
		public GUIStyle verticalScrollbar = new GUIStyle();
		public GUIStyle verticalScrollbarThumb = new GUIStyle();
		public GUIStyle verticalScrollbarUpButton = new GUIStyle();
		public GUIStyle verticalScrollbarDownButton = new GUIStyle();

		/// <summary>No custom styles are kept: every name gives a plain style.</summary>
		public GUIStyle GetStyle(string styleName)
		{
			return new GUIStyle();
		}
	}

	public sealed class GUILayoutOption
	{
	}

	public class GUI
	{
		static GUISkin _skin;

		public static Color color { get; set; } = Color.white;
		public static Color backgroundColor { get; set; } = Color.white;

		public static GUISkin skin
		{
			// The first read makes a skin whose styles are all blank, while Unity's default skin
			// comes with its built-in styles filled in.
			get { return _skin != null ? _skin : (_skin = ScriptableObject.CreateInstance<GUISkin>()); }
			set { _skin = value; }
		}

		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { }
	}

	public class GUILayout
	{
		/// <summary>
		/// The size or flag is dropped, whereas in Unity the option carries it to the layout.
		/// </summary>
		public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
		public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }
		public static GUILayoutOption ExpandWidth(bool expand) { return new GUILayoutOption(); }

		public static void BeginArea(Rect screenRect, GUIStyle style) { }
		public static void EndArea() { }
		public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		/// <summary>
		/// The position comes back unchanged, whereas Unity returns it moved by the user's
		/// scrolling.
		/// </summary>
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
		public static void EndScrollView() { }
		public static void Space(float pixels) { }
		public static void Label(string text, params GUILayoutOption[] options) { }
		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { }
		public static bool Button(string text, params GUILayoutOption[] options) { return false; }
		public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return false; }
		public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) { return value; }
	}
}
