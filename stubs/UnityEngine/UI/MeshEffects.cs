// Stand-in for Unity's UIVertex, VertexHelper, IMeshModifier and BaseMeshEffect: the vertex stream UI mesh modifiers edit.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	/// <summary>Only what the game sets; colour is a Color here (Unity keeps a Color32).</summary>
	public struct UIVertex
	{
		public Vector3 position;
		public Color color;
		public Vector2 uv0;
	}
}

namespace UnityEngine.UI
{
	public interface IMeshModifier
	{
		void ModifyMesh(VertexHelper verts);
	}

	public abstract class BaseMeshEffect : UIBehaviour, IMeshModifier
	{
		public abstract void ModifyMesh(VertexHelper vh);
	}

	/// <summary>Vertices plus a triangle index list.</summary>
	public class VertexHelper : IDisposable
	{
		readonly List<UIVertex> _verts = new List<UIVertex>();
		readonly List<int> _indices = new List<int>();

		public VertexHelper()
		{
		}

		public VertexHelper(Mesh m)
		{
			Vector3[] positions = m.vertices;
			Color[] colors = m.colors;
			Vector2[] uvs = m.uv;
			for (int i = 0; i < positions.Length; i++)
				_verts.Add(new UIVertex
				{
					position = positions[i],
					color = colors != null && i < colors.Length ? colors[i] : Color.white,
					uv0 = uvs != null && i < uvs.Length ? uvs[i] : new Vector2(0f, 0f)
				});
			_indices.AddRange(m.triangles);
		}

		public void Clear()
		{
			_verts.Clear();
			_indices.Clear();
		}

		public void AddVert(UIVertex v)
		{
			_verts.Add(v);
		}

		public void AddTriangle(int idx0, int idx1, int idx2)
		{
			_indices.Add(idx0);
			_indices.Add(idx1);
			_indices.Add(idx2);
		}

		/// <summary>Appends a triangle list: every three vertices make one triangle.</summary>
		public void AddUIVertexTriangleStream(List<UIVertex> verts)
		{
			if (verts == null)
				return;
			int start = _verts.Count;
			for (int i = 0; i < verts.Count; i++)
			{
				_verts.Add(verts[i]);
				_indices.Add(start + i);
			}
		}

		/// <summary>Fills the list with one vertex per triangle corner.</summary>
		public void GetUIVertexStream(List<UIVertex> stream)
		{
			stream.Clear();
			foreach (int i in _indices)
				stream.Add(_verts[i]);
		}

		public void FillMesh(Mesh mesh)
		{
			mesh.Clear();
			mesh.vertices = _verts.Select(v => v.position).ToArray();
			mesh.colors = _verts.Select(v => v.color).ToArray();
			mesh.uv = _verts.Select(v => v.uv0).ToArray();
			mesh.triangles = _indices.ToArray();
			mesh.RecalculateBounds();
		}

		public void Dispose()
		{
			Clear();
		}
	}
}
