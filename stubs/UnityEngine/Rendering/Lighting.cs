// Stand-in for Unity's TextMesh, Light, ReflectionProbe, RenderSettings, Flare and LineRenderer (UnityEngine): values only, for running the game headless.
using System;

namespace UnityEngine
{
	/// <summary>Holds the text and its look; no glyphs are laid out, but the MeshRenderer beside it gets an estimate of the text's bounds.</summary>
	[RequireComponent(typeof(MeshRenderer))]
	public sealed class TextMesh : Component
	{
		[SerializeField]
		string _text = "";
		[SerializeField]
		Font _font;
		[SerializeField]
		int _fontSize;
		[SerializeField]
		float _characterSize = 1f;

		public string text { get { return _text; } set { _text = value; } }
		public Font font { get { return _font; } set { _font = value; } }
		public int fontSize { get { return _fontSize; } set { _fontSize = value; } }
		public float characterSize { get { return _characterSize; } set { _characterSize = value; } }

		/// <summary>
		/// A plain estimate of the laid-out text from Unity's default upper-left anchor: a line is a tenth of the font
		/// size (the font's own 16 when 0) times characterSize high, and each character advances half a line.
		/// </summary>
		internal bool LocalBounds(out Bounds local)
		{
			var lines = (_text ?? "").Split('\n');
			float line = 0.1f * (_fontSize > 0 ? _fontSize : 16) * _characterSize, width = 0f;
			foreach (var l in lines)
				width = Mathf.Max(width, l.Length * line * 0.5f);
			local = new Bounds(new Vector3(width / 2f, -lines.Length * line / 2f, 0f), new Vector3(width, lines.Length * line, 0f));
			return width > 0f;
		}
	}

	public sealed class Light : Behaviour
	{
		[SerializeField]
		Color _color = Color.white;
		[SerializeField]
		float _intensity = 1f;

		public Color color { get { return _color; } set { _color = value; } }
		public float intensity { get { return _intensity; } set { _intensity = value; } }
	}

	public sealed class ReflectionProbe : Behaviour
	{
		static int _lastRenderId;

		/// <summary>Nothing is rendered; each request gets a new render id, as in Unity.</summary>
		public int RenderProbe()
		{
			return ++_lastRenderId;
		}
	}

	public sealed class RenderSettings : Object
	{
		public static Material skybox { get; set; }
		public static float ambientIntensity { get; set; } = 1f;
	}

	public sealed class Flare : Object
	{
	}

	/// <summary>Keeps the points it is given; a new line has Unity's two default points.</summary>
	public sealed class LineRenderer : Renderer
	{
		[SerializeField]
		Vector3[] _positions = { Vector3.zero, Vector3.forward };

		public int positionCount { get { return _positions.Length; } }

		public void SetVertexCount(int count)
		{
			Array.Resize(ref _positions, count);
		}

		public void SetPosition(int index, Vector3 position)
		{
			_positions[index] = position;
		}

		public Vector3 GetPosition(int index)
		{
			return _positions[index];
		}
	}
}
