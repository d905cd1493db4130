using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Mesh modifier that rings the polygon with a band fading from _color at the edge to fully
/// transparent at _radius outward.
/// </summary>
public class UIAmbientShadow : UIPolygonBase, IMeshModifier
{
	[SerializeField]
	private Vector2 _uv;

	[NonSerialized]
	private Graphic _graphic;

	[SerializeField]
	private float _radius = 5f;

	[SerializeField]
	private int _segments = 3;

	[SerializeField]
	private Color _color = Color.black;

	protected Graphic graphic
	{
		get
		{
			if (_graphic == null)
			{
				_graphic = GetComponent<Graphic>();
			}
			return _graphic;
		}
	}

	private bool IsActive()
	{
		return base.enabled && base.gameObject.activeInHierarchy;
	}

	protected override void OnPolygonUpdated()
	{
		graphic.SetVerticesDirty();
	}

	public virtual void ModifyMesh(Mesh mesh)
	{
		using (VertexHelper vertexHelper = new VertexHelper(mesh))
		{
			ModifyMesh(vertexHelper);
			vertexHelper.FillMesh(mesh);
		}
	}

	public void ModifyMesh(VertexHelper vh)
	{
		if (IsActive())
		{
			// Capacity 54 is only a starting size; the list grows if the graphic emits more
			// vertices.
			List<UIVertex> stream = new List<UIVertex>(54);
			// Each point adds 6 edge vertices plus 3 per corner slice, so this is a lower bound;
			// 3*(_segments+1) corner vertices overflow it and the list grows.
			List<UIVertex> shadow = new List<UIVertex>(base.Points.Count * (6 + _segments));
			vh.GetUIVertexStream(stream);
			List<UIPolygonPoint> points = new List<UIPolygonPoint>();
			ResultantPoints(points);
			for (int i = 0; i < points.Count; i++)
			{
				AddEdge(shadow, points[i], points[(i + 1) % points.Count]);
				AddCorner(shadow, points, i);
			}
			// Shadow triangles go first in the stream so the graphic's own triangles draw over
			// them.
			stream.InsertRange(0, shadow);
			vh.Clear();
			vh.AddUIVertexTriangleStream(stream);
		}
	}

	private void AddCorner(List<UIVertex> verts, List<UIPolygonPoint> points, int index)
	{
		// Outward normals of the incoming and outgoing edges; the corner fan sweeps between them
		// to close the gap left by the two edge quads.
		Vector2 vector = points[RetroMath.Repeat(index - 1, points.Count)].position - points[index].position;
		vector.Normalize();
		Vector2 v = new Vector2(vector.y, 0f - vector.x);
		Vector2 vector2 = points[index].position - points[RetroMath.Repeat(index + 1, points.Count)].position;
		vector2.Normalize();
		Vector2 v2 = new Vector2(vector2.y, 0f - vector2.x);
		// With _segments = 3 the fan has 4 slices, each spanning a quarter of the angle between
		// the normals.
		float num = 1f / (float)(_segments + 1);
		Color color = _color;
		color.a = 0f;
		// Each slice is one triangle: opaque corner vertex plus two transparent rim vertices at
		// _radius.
		for (int i = 0; i < _segments + 1; i++)
		{
			UIVertex simpleVert = new UIVertex();
			simpleVert.position = points[index].position;
			simpleVert.color = _color;
			simpleVert.uv0 = _uv;
			verts.Add(simpleVert);
			simpleVert.position = points[index].position + (Vector2)Vector3.Slerp(v, v2, (float)i * num) * _radius;
			simpleVert.color = color;
			simpleVert.uv0 = _uv;
			verts.Add(simpleVert);
			simpleVert.position = points[index].position + (Vector2)Vector3.Slerp(v, v2, (float)(i + 1) * num) * _radius;
			simpleVert.color = color;
			simpleVert.uv0 = _uv;
			verts.Add(simpleVert);
		}
	}

	private void AddEdge(List<UIVertex> verts, UIPolygonPoint point1, UIPolygonPoint point2)
	{
		Vector2 vector = point2.position - point1.position;
		vector.Normalize();
		// Normal rotated the opposite way from AddCorner's only because this vector points from
		// point1 to point2; both land on the same side.
		Vector2 vector2 = new Vector2(0f - vector.y, vector.x);
		UIVertex simpleVert = new UIVertex();
		simpleVert.position = point1.position;
		simpleVert.color = _color;
		simpleVert.uv0 = _uv;
		UIVertex simpleVert2 = new UIVertex();
		simpleVert2.position = point2.position;
		simpleVert2.color = _color;
		simpleVert2.uv0 = _uv;
		Color color = _color;
		color.a = 0f;
		UIVertex simpleVert3 = new UIVertex();
		simpleVert3.position = point1.position + vector2 * _radius;
		simpleVert3.color = color;
		simpleVert3.uv0 = _uv;
		UIVertex simpleVert4 = new UIVertex();
		simpleVert4.position = point2.position + vector2 * _radius;
		simpleVert4.color = color;
		simpleVert4.uv0 = _uv;
		// Two triangles forming the quad from the opaque edge to the transparent offset edge.
		verts.Add(simpleVert2);
		verts.Add(simpleVert);
		verts.Add(simpleVert3);
		verts.Add(simpleVert2);
		verts.Add(simpleVert3);
		verts.Add(simpleVert4);
	}
}
