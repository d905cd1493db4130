// Stand-in for Unity's RectTransform (UnityEngine): anchors, pivot and size laid out in the parent's rect.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>localPosition stays the truth (the pivot's place in the parent); anchoredPosition3D is measured from the
	/// anchor reference point, and changing anchors, pivot or size keeps the anchored positions of this rect and of its
	/// RectTransform descendants, as Unity does.</summary>
	public sealed class RectTransform : Transform
	{
		[SerializeField]
		Vector2 _anchorMin = new Vector2(0.5f, 0.5f);
		[SerializeField]
		Vector2 _anchorMax = new Vector2(0.5f, 0.5f);
		[SerializeField]
		Vector2 _sizeDelta = new Vector2(100f, 100f);
		[SerializeField]
		Vector2 _pivot = new Vector2(0.5f, 0.5f);

		public Vector2 anchorMin
		{
			get { return _anchorMin; }
			set { if (_anchorMin != value) Relayout(() => _anchorMin = value); }
		}

		public Vector2 anchorMax
		{
			get { return _anchorMax; }
			set { if (_anchorMax != value) Relayout(() => _anchorMax = value); }
		}

		public Vector2 sizeDelta
		{
			get { return _sizeDelta; }
			set { if (_sizeDelta != value) Relayout(() => _sizeDelta = value); }
		}

		public Vector2 pivot
		{
			get { return _pivot; }
			set { if (_pivot != value) Relayout(() => _pivot = value); }
		}

		public Vector3 anchoredPosition3D
		{
			get
			{
				Vector2 r = AnchorReference();
				Vector3 p = localPosition;
				return new Vector3(p.x - r.x, p.y - r.y, p.z);
			}
			set
			{
				Vector2 r = AnchorReference();
				localPosition = new Vector3(r.x + value.x, r.y + value.y, value.z);
			}
		}

		/// <summary>The rect in local space: its origin is the pivot.</summary>
		public Rect rect
		{
			get
			{
				Vector2 size = Size();
				return new Rect(-_pivot.x * size.x, -_pivot.y * size.y, size.x, size.y);
			}
		}

		/// <summary>A root rect with a screen-space Canvas is sized to the screen, as Unity drives it.</summary>
		bool FillsScreen
		{
			get
			{
				var canvas = GetComponent<Canvas>();
				return !(parent is RectTransform) && canvas != null && canvas.renderMode != RenderMode.WorldSpace;
			}
		}

		Rect ParentRect()
		{
			return parent is RectTransform p ? p.rect : new Rect(0f, 0f, Screen.width, Screen.height);
		}

		Vector2 Size()
		{
			if (FillsScreen)
				return new Vector2(Screen.width, Screen.height);
			Rect p = ParentRect();
			return new Vector2(p.width * (_anchorMax.x - _anchorMin.x) + _sizeDelta.x, p.height * (_anchorMax.y - _anchorMin.y) + _sizeDelta.y);
		}

		Vector2 AnchorReference()
		{
			Rect p = ParentRect();
			float ax = _anchorMin.x + (_anchorMax.x - _anchorMin.x) * _pivot.x, ay = _anchorMin.y + (_anchorMax.y - _anchorMin.y) * _pivot.y;
			return new Vector2(p.x + p.width * ax, p.y + p.height * ay);
		}

		void Relayout(Action change)
		{
			var saved = new List<(RectTransform rt, Vector3 anchored, Rect rect)>();
			Capture(this, saved);
			change();
			foreach (var (rt, anchored, old) in saved)
			{
				rt.anchoredPosition3D = anchored;
				Rect now = rt.rect;
				if ((now.width != old.width || now.height != old.height) && rt.gameObject.activeInHierarchy)
					Messages.Send(new[] { rt.gameObject }, "OnRectTransformDimensionsChange", null);
			}
		}

		static void Capture(RectTransform rt, List<(RectTransform, Vector3, Rect)> saved)
		{
			saved.Add((rt, rt.anchoredPosition3D, rt.rect));
			foreach (Transform child in rt)
				if (child is RectTransform c)
					Capture(c, saved);
		}

		/// <summary>Maps a point of this rect's local space to screen pixels (origin bottom left), through
		/// the layout chain up to the root rect, whose parent rect is the screen.</summary>
		internal Vector2 ToScreen(Vector2 local)
		{
			Vector3 p = local;
			RectTransform rt = this;
			while (rt.parent is RectTransform up)
			{
				p = Matrix4x4.TRS(rt.localPosition, rt.localRotation, rt.localScale).MultiplyPoint3x4(p);
				rt = up;
			}
			if (rt.FillsScreen)
			{
				Rect r = rt.rect;
				return new Vector2(p.x - r.x, p.y - r.y);
			}
			return Matrix4x4.TRS(rt.localPosition, rt.localRotation, rt.localScale).MultiplyPoint3x4(p);
		}

		internal Vector2 ScreenCenter()
		{
			Rect r = rect;
			return ToScreen(new Vector2(r.x + r.width * 0.5f, r.y + r.height * 0.5f));
		}

		/// <summary>True when the screen point falls inside this rect as placed on screen (scaled, rotated or mirrored).</summary>
		internal bool ContainsScreenPoint(Vector2 point)
		{
			Rect r = rect;
			Vector2 o = ToScreen(new Vector2(r.x, r.y));
			Vector2 u = ToScreen(new Vector2(r.x + r.width, r.y)) - o, v = ToScreen(new Vector2(r.x, r.y + r.height)) - o, d = point - o;
			float det = u.x * v.y - u.y * v.x;
			if (Mathf.Abs(det) < 1e-9f)
				return false;
			float a = (d.x * v.y - d.y * v.x) / det, b = (u.x * d.y - u.y * d.x) / det;
			return a >= 0f && a <= 1f && b >= 0f && b <= 1f;
		}
	}
}
