/*
 * Draws a soft shadow band around a polygon as extra triangles ahead of a UI Graphic's own mesh.
 * OnPolygonUpdated marks the Graphic's vertices dirty, and on rebuild ModifyMesh takes the
 * resultant points from the base class and adds, for each point, a quad along its outgoing edge
 * and a fan around the point. Inner vertices carry _color and outer ones the same color with zero
 * alpha, so the band fades out over _radius.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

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
			List<UIVertex> stream = new List<UIVertex>(54);
			List<UIVertex> shadow = new List<UIVertex>(base.Points.Count * (6 + _segments));
			vh.GetUIVertexStream(stream);
			List<UIPolygonPoint> points = new List<UIPolygonPoint>();
			ResultantPoints(points);
			for (int i = 0; i < points.Count; i++)
			{
				AddEdge(shadow, points[i], points[(i + 1) % points.Count]);
				AddCorner(shadow, points, i);
			}
			// Shadow triangles go first in the stream so they draw under the Graphic's own
			// triangles.
			stream.InsertRange(0, shadow);
			vh.Clear();
			vh.AddUIVertexTriangleStream(stream);
		}
	}

	/// <summary>
	/// Fills the gap between edge bands at a corner: inNormal and outNormal are the normals AddEdge
	/// would give an edge from points[Repeat(index - 1)] to this point and one from this point to
	/// points[Repeat(index + 1)], and Slerp sweeps between them. With _segments 3, slice is 0.25,
	/// giving four triangles whose outer points sit at t = 0, 0.25, 0.5, 0.75 and 1.
	/// </summary>
	private void AddCorner(List<UIVertex> verts, List<UIPolygonPoint> points, int index)
	{
		Vector2 inEdge = points[RetroMath.Repeat(index - 1, points.Count)].position - points[index].position;
		inEdge.Normalize();
		Vector2 inNormal = new Vector2(inEdge.y, 0f - inEdge.x);
		Vector2 outEdge = points[index].position - points[RetroMath.Repeat(index + 1, points.Count)].position;
		outEdge.Normalize();
		Vector2 outNormal = new Vector2(outEdge.y, 0f - outEdge.x);
		float slice = 1f / (_segments + 1);
		Color color = _color;
		color.a = 0f;
		for (int i = 0; i < _segments + 1; i++)
		{
			UIVertex vertex = new UIVertex();
			vertex.position = points[index].position;
			vertex.color = _color;
			vertex.uv0 = _uv;
			verts.Add(vertex);
			vertex.position = points[index].position + (Vector2)Vector3.Slerp(inNormal, outNormal, i * slice) * _radius;
			vertex.color = color;
			vertex.uv0 = _uv;
			verts.Add(vertex);
			vertex.position = points[index].position + (Vector2)Vector3.Slerp(inNormal, outNormal, (i + 1) * slice) * _radius;
			vertex.color = color;
			vertex.uv0 = _uv;
			verts.Add(vertex);
		}
	}

	/// <summary>
	/// Two triangles, (end, start, outerStart) and (end, outerStart, outerEnd), form a quad pushed
	/// _radius along the normal; a direction of (1, 0) gives a normal of (0, 1).
	/// </summary>
	private void AddEdge(List<UIVertex> verts, UIPolygonPoint point1, UIPolygonPoint point2)
	{
		Vector2 direction = point2.position - point1.position;
		direction.Normalize();
		// Normal rotated the opposite way from AddCorner's only because this direction points from
		// point1 to point2; both land on the same side.
		Vector2 normal = new Vector2(0f - direction.y, direction.x);
		UIVertex start = new UIVertex();
		start.position = point1.position;
		start.color = _color;
		start.uv0 = _uv;
		UIVertex end = new UIVertex();
		end.position = point2.position;
		end.color = _color;
		end.uv0 = _uv;
		Color color = _color;
		color.a = 0f;
		UIVertex outerStart = new UIVertex();
		outerStart.position = point1.position + normal * _radius;
		outerStart.color = color;
		outerStart.uv0 = _uv;
		UIVertex outerEnd = new UIVertex();
		outerEnd.position = point2.position + normal * _radius;
		outerEnd.color = color;
		outerEnd.uv0 = _uv;
		verts.Add(end);
		verts.Add(start);
		verts.Add(outerStart);
		verts.Add(end);
		verts.Add(outerStart);
		verts.Add(outerEnd);
	}
}
