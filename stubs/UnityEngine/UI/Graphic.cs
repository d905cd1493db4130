// Stand-in for Unity's Graphic, Text, Image and RawImage (UnityEngine.UI): content as data; a vertex rebuild runs the mesh modifiers.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public enum TextAnchor
	{
		UpperLeft = 0,
		UpperCenter = 1,
		UpperRight = 2,
		MiddleLeft = 3,
		MiddleCenter = 4,
		MiddleRight = 5,
		LowerLeft = 6,
		LowerCenter = 7,
		LowerRight = 8
	}
}

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	[DisallowMultipleComponent]
	public abstract class Graphic : UIBehaviour
	{
		[SerializeField]
		Color _color = Color.white;
		[SerializeField]
		bool _raycastTarget = true;

		public Color color
		{
			get { return _color; }
			set
			{
				if (_color == value)
					return;
				_color = value;
				SetVerticesDirty();
			}
		}

		public bool raycastTarget { get { return _raycastTarget; } set { _raycastTarget = value; } }

		public RectTransform rectTransform { get { return transform as RectTransform; } }

		/// <summary>Rebuilds at once: the quad of the rect in the graphic's colour, then every IMeshModifier on
		/// this object (a modifier's exception is logged, as the canvas update would).</summary>
		public virtual void SetVerticesDirty()
		{
			var rt = rectTransform;
			if (!IsActive() || rt == null)
				return;
			Rect r = rt.rect;
			using (var vh = new VertexHelper())
			{
				vh.AddVert(new UIVertex { position = new Vector3(r.xMin, r.yMin), color = _color, uv0 = new Vector2(0f, 0f) });
				vh.AddVert(new UIVertex { position = new Vector3(r.xMin, r.yMax), color = _color, uv0 = new Vector2(0f, 1f) });
				vh.AddVert(new UIVertex { position = new Vector3(r.xMax, r.yMax), color = _color, uv0 = new Vector2(1f, 1f) });
				vh.AddVert(new UIVertex { position = new Vector3(r.xMax, r.yMin), color = _color, uv0 = new Vector2(1f, 0f) });
				vh.AddTriangle(0, 1, 2);
				vh.AddTriangle(2, 3, 0);
				foreach (var modifier in GetComponents<IMeshModifier>())
				{
					try
					{
						modifier.ModifyMesh(vh);
					}
					catch (Exception e)
					{
						Debug.LogException(e);
					}
				}
			}
		}
	}

	public class Text : Graphic
	{
		[SerializeField]
		string _text = "";
		[SerializeField]
		Font _font;
		[SerializeField]
		TextAnchor _alignment = TextAnchor.UpperLeft;

		public string text
		{
			get { return _text; }
			set
			{
				value = value ?? "";
				if (_text == value)
					return;
				_text = value;
				SetVerticesDirty();
			}
		}

		/// <summary>
		/// Changing the font or alignment does not rebuild the vertices here, unlike Unity, where
		/// either setter marks the graphic dirty.
		/// </summary>
		public Font font { get { return _font; } set { _font = value; } }
		public TextAnchor alignment { get { return _alignment; } set { _alignment = value; } }
	}

	public class Image : Graphic
	{
		[SerializeField]
		Sprite _sprite;
		[SerializeField]
		float _fillAmount = 1f;

		/// <summary>
		/// Setting a sprite does not rebuild the vertices here, unlike Unity, where a changed
		/// sprite marks the graphic dirty.
		/// </summary>
		public Sprite sprite { get { return _sprite; } set { _sprite = value; } }

		public float fillAmount
		{
			get { return _fillAmount; }
			set
			{
				value = Mathf.Clamp01(value);
				if (_fillAmount == value)
					return;
				_fillAmount = value;
				SetVerticesDirty();
			}
		}
	}

	public class RawImage : Graphic
	{
	}
}
