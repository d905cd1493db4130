// Stand-in for Unity's Mesh and MeshFilter (UnityEngine): mesh arrays, normals and bounds, for running the game headless.
using System;

namespace UnityEngine
{
	// Data lives in plain array fields, so Instantiate (which clones arrays field by field) gives an independent copy.
	public sealed class Mesh : Object
	{
		Vector3[] _vertices = new Vector3[0];
		Vector3[] _normals = new Vector3[0];
		Vector4[] _tangents = new Vector4[0];
		Vector2[] _uv = new Vector2[0];
		Vector2[] _uv2 = new Vector2[0];
		Color[] _colors = new Color[0];
		int[][] _subMeshes = { new int[0] };
		Bounds _bounds;

		static T[] Copy<T>(T[] array)
		{
			return array == null ? new T[0] : (T[])array.Clone();
		}

		public Vector3[] vertices
		{
			get { return Copy(_vertices); }
			set
			{
				// As Unity, a vertex array smaller than the triangles reference is refused.
				foreach (int i in triangles)
					if (i >= (value == null ? 0 : value.Length))
					{
						Debug.LogError("Mesh.vertices is too small. The supplied vertex array has less vertices than are referenced by the triangles array.");
						return;
					}
				_vertices = Copy(value);
			}
		}
		public Vector3[] normals { get { return Copy(_normals); } set { _normals = Copy(value); } }
		public Vector4[] tangents { get { return Copy(_tangents); } set { _tangents = Copy(value); } }
		public Vector2[] uv { get { return Copy(_uv); } set { _uv = Copy(value); } }
		public Vector2[] uv2 { get { return Copy(_uv2); } set { _uv2 = Copy(value); } }
		public Color[] colors { get { return Copy(_colors); } set { _colors = Copy(value); } }
		public int vertexCount { get { return _vertices.Length; } }
		public Bounds bounds { get { return _bounds; } set { _bounds = value; } }

		/// <summary>All submeshes' indices, one after another.</summary>
		public int[] triangles
		{
			get
			{
				int n = 0, at = 0;
				foreach (var s in _subMeshes)
					n += s.Length;
				var all = new int[n];
				foreach (var s in _subMeshes)
				{
					s.CopyTo(all, at);
					at += s.Length;
				}
				return all;
			}
			set
			{
				if (!IndicesValid(value))
					return;
				_subMeshes = new[] { Copy(value) };
				RecalculateBounds();
			}
		}

		bool IndicesValid(int[] indices)
		{
			foreach (int i in indices ?? new int[0])
				if (i < 0 || i >= _vertices.Length)
				{
					Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices.");
					return false;
				}
			return true;
		}

		public void Clear()
		{
			_vertices = new Vector3[0];
			_normals = new Vector3[0];
			_tangents = new Vector4[0];
			_uv = new Vector2[0];
			_uv2 = new Vector2[0];
			_colors = new Color[0];
			_subMeshes = new[] { new int[0] };
			_bounds = default(Bounds);
		}

		/// <summary>Each vertex gets the normalized sum of the unit normals of the faces that use it.</summary>
		public void RecalculateNormals()
		{
			var sums = new Vector3[_vertices.Length];
			foreach (var s in _subMeshes)
				for (int i = 0; i + 2 < s.Length; i += 3)
				{
					Vector3 a = _vertices[s[i]];
					var n = Vector3.Cross(_vertices[s[i + 1]] - a, _vertices[s[i + 2]] - a).normalized;
					sums[s[i]] += n;
					sums[s[i + 1]] += n;
					sums[s[i + 2]] += n;
				}
			for (int i = 0; i < sums.Length; i++)
				sums[i] = sums[i].normalized;
			_normals = sums;
		}

		public void RecalculateBounds()
		{
			if (_vertices.Length == 0)
			{
				_bounds = default(Bounds);
				return;
			}
			var b = new Bounds(_vertices[0], Vector3.zero);
			foreach (var v in _vertices)
				b.Encapsulate(v);
			_bounds = b;
		}

		/// <summary>No GPU here: nothing to do.</summary>
		public void MarkDynamic()
		{
		}

		/// <summary>No GPU here: the arrays stay readable.</summary>
		public void UploadMeshData(bool markNoLongerReadable)
		{
		}
	}

	public sealed class MeshFilter : Component
	{
		[SerializeField]
		Mesh _mesh;
		Mesh _instance;

		public Mesh sharedMesh { get { return _mesh; } set { _mesh = value; } }

		/// <summary>As in Unity, the first read gives this filter its own copy of the shared mesh (or a new empty one) and keeps it as sharedMesh.</summary>
		public Mesh mesh
		{
			get
			{
				if (_mesh == null)
					_mesh = _instance = new Mesh();
				else if (!ReferenceEquals(_mesh, _instance))
				{
					var source = _mesh;
					_mesh = _instance = Instantiate(source);
					_mesh.name = source.name + " Instance";
				}
				return _mesh;
			}
			set { _mesh = _instance = value; }
		}
	}
}
