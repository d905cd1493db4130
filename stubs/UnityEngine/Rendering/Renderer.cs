// Stand-in for Unity's Renderer and MeshRenderer (UnityEngine): materials, property blocks and bounds, for running the game headless.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		[SerializeField]
		bool _enabled = true;
		[SerializeField]
		Material[] _materials = new Material[0];
		[SerializeField]
		int _lightmapIndex = -1;
		[SerializeField]
		Vector4 _lightmapScaleOffset = new Vector4(1f, 1f, 0f, 0f);
		// Materials this renderer made for itself on a read of material(s); Unity does not copy them a second time.
		readonly HashSet<Material> _instances = new HashSet<Material>();
		MaterialPropertyBlock _block;

		public bool enabled { get { return _enabled; } set { _enabled = value; } }
		public int lightmapIndex { get { return _lightmapIndex; } set { _lightmapIndex = value; } }
		public Vector4 lightmapScaleOffset { get { return _lightmapScaleOffset; } set { _lightmapScaleOffset = value; } }

		public Material sharedMaterial
		{
			get { return _materials.Length > 0 ? _materials[0] : null; }
			set
			{
				if (_materials.Length == 0)
					_materials = new Material[1];
				_materials[0] = value;
			}
		}

		public Material[] sharedMaterials { get { return (Material[])_materials.Clone(); } set { _materials = value == null ? new Material[0] : (Material[])value.Clone(); } }

		public Material material
		{
			get { return _materials.Length > 0 ? Instance(0) : null; }
			set { sharedMaterial = value; }
		}

		public Material[] materials
		{
			get
			{
				for (int i = 0; i < _materials.Length; i++)
					Instance(i);
				return sharedMaterials;
			}
			set { sharedMaterials = value; }
		}

		Material Instance(int index)
		{
			var m = _materials[index];
			if (m != null && !_instances.Contains(m))
			{
				m = new Material(m);
				m.name = _materials[index].name + " (Instance)";
				_instances.Add(m);
				_materials[index] = m;
			}
			return m;
		}

		/// <summary>The world box around the eight corners of the local bounds; a point at the position when there is nothing to draw.</summary>
		public Bounds bounds
		{
			get
			{
				Bounds local;
				if (!LocalBounds(out local))
					return new Bounds(transform.position, Vector3.zero);
				var toWorld = transform.localToWorldMatrix;
				Vector3 min = local.min, max = local.max;
				var world = new Bounds(toWorld.MultiplyPoint3x4(min), Vector3.zero);
				for (int i = 1; i < 8; i++)
					world.Encapsulate(toWorld.MultiplyPoint3x4(new Vector3((i & 1) == 0 ? min.x : max.x, (i & 2) == 0 ? min.y : max.y, (i & 4) == 0 ? min.z : max.z)));
				return world;
			}
		}

		/// <summary>The drawn geometry's local bounds: the mesh of the MeshFilter beside this renderer.</summary>
		internal virtual bool LocalBounds(out Bounds local)
		{
			var filter = GetComponent<MeshFilter>();
			var mesh = filter == null ? null : filter.sharedMesh;
			local = mesh == null ? default(Bounds) : mesh.bounds;
			return mesh != null;
		}

		/// <summary>The renderer keeps its own copy of the block's values; null clears them.</summary>
		public void SetPropertyBlock(MaterialPropertyBlock properties)
		{
			_block = properties == null ? null : properties.Copy();
		}

		public void GetPropertyBlock(MaterialPropertyBlock dest)
		{
			dest.CopyFrom(_block);
		}
	}

	public class MeshRenderer : Renderer
	{
		/// <summary>A text mesh's renderer draws its text.</summary>
		internal override bool LocalBounds(out Bounds local)
		{
			var text = GetComponent<TextMesh>();
			return text != null ? text.LocalBounds(out local) : base.LocalBounds(out local);
		}
	}
}
