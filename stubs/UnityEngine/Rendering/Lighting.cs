// Stand-in for Unity's TextMesh, Light, ReflectionProbe, RenderSettings, Flare and LineRenderer (UnityEngine): values only, for running the game headless.
using System;

namespace UnityEngine
{
	/// <summary>Holds the text and its look; no glyphs are laid out, so the MeshRenderer beside it has no bounds of its own.</summary>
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
