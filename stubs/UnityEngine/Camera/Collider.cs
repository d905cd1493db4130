// Stand-in for Unity's Collider, BoxCollider, SphereCollider, MeshCollider and Collision (UnityEngine): shapes for ray and overlap tests.
using System;

namespace UnityEngine
{
	public class Collider : Component
	{
		[SerializeField]
		bool _enabled = true;
		[SerializeField]
		bool _isTrigger;

		public bool enabled { get { return _enabled; } set { _enabled = value; } }
		public bool isTrigger { get { return _isTrigger; } set { _isTrigger = value; } }
		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
		/// <summary>
		/// Computed whether or not the collider is enabled or its object active, whereas Unity
		/// gives an empty box for a disabled collider or an inactive object.
		/// </summary>
		public Bounds bounds { get { return WorldBounds(); } }

		internal bool Live { get { return !destroyed && _enabled && gameObject.activeInHierarchy; } }

		/// <summary>Tests this collider alone; as in Unity, a ray starting inside a box or sphere misses it.</summary>
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = default(RaycastHit);
			if (!Live || !Hit(ray.origin, ray.direction.normalized, out float distance, out Vector3 normal) || distance > maxDistance)
				return false;
			hitInfo = new RaycastHit(this, ray.origin + ray.direction.normalized * distance, normal, distance);
			return true;
		}

		/// <summary>Distance along the unit direction to the entry point, and the surface normal there.</summary>
		internal virtual bool Hit(Vector3 origin, Vector3 direction, out float distance, out Vector3 normal)
		{
			// A collider type that does not override this is never hit by rays and, through
			// OverlapsSphere below, overlaps nothing; in Unity every collider shape has a real
			// surface.
			distance = 0;
			normal = Vector3.zero;
			return false;
		}

		internal virtual bool OverlapsSphere(Vector3 center, float radius)
		{
			return false;
		}

		internal virtual Bounds WorldBounds()
		{
			// A collider type without an override gets zero-size bounds at its transform's
			// position, whereas Unity sizes the bounds to the shape.
			return new Bounds(transform.position, Vector3.zero);
		}

		internal static Bounds Enclose(Vector3[] points)
		{
			var b = new Bounds(points.Length > 0 ? points[0] : Vector3.zero, Vector3.zero);
			foreach (var p in points)
				b.Encapsulate(p);
			return b;
		}
	}

	public class BoxCollider : Collider
	{
		[SerializeField]
		Vector3 _center = Vector3.zero;
		[SerializeField]
		Vector3 _size = Vector3.one;

		public Vector3 center { get { return _center; } set { _center = value; } }
		public Vector3 size { get { return _size; } set { _size = value; } }

		internal override bool Hit(Vector3 origin, Vector3 direction, out float distance, out Vector3 normal)
		{
			// Slab test in the box's local space, where the box is axis aligned; t is the same in both spaces.
			var toLocal = transform.worldToLocalMatrix;
			Vector3 o = toLocal.MultiplyPoint3x4(origin) - _center, d = toLocal.MultiplyVector(direction);
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			int axis = 0;
			distance = 0;
			normal = Vector3.zero;
			for (int i = 0; i < 3; i++)
			{
				float half = Math.Abs(_size[i]) * 0.5f;
				if (Math.Abs(d[i]) < 1e-12f)
				{
					if (o[i] < -half || o[i] > half)
						return false;
					continue;
				}
				float t1 = (-half - o[i]) / d[i], t2 = (half - o[i]) / d[i];
				if (t1 > t2)
					(t1, t2) = (t2, t1);
				if (t1 > near)
				{
					near = t1;
					axis = i;
				}
				far = Math.Min(far, t2);
			}
			if (near < 0 || near > far)
				return false;
			var n = Vector3.zero;
			n[axis] = d[axis] > 0 ? -1f : 1f;
			distance = near;
			normal = transform.TransformDirection(n);
			return true;
		}

		internal override bool OverlapsSphere(Vector3 center, float radius)
		{
			// In the box's unscaled frame the half extents carry the scale.
			var local = transform.InverseTransformDirection(center - transform.TransformPoint(_center));
			var half = Vector3.Scale(_size, transform.lossyScale) * 0.5f;
			var delta = Vector3.zero;
			for (int i = 0; i < 3; i++)
				delta[i] = local[i] - Mathf.Clamp(local[i], -Math.Abs(half[i]), Math.Abs(half[i]));
			return delta.sqrMagnitude <= radius * radius;
		}

		internal override Bounds WorldBounds()
		{
			var corners = new Vector3[8];
			for (int i = 0; i < 8; i++)
				corners[i] = transform.TransformPoint(_center + Vector3.Scale(_size * 0.5f, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1)));
			return Enclose(corners);
		}
	}

	public class SphereCollider : Collider
	{
		[SerializeField]
		Vector3 _center = Vector3.zero;
		[SerializeField]
		float _radius = 0.5f;

		public Vector3 center { get { return _center; } set { _center = value; } }
		public float radius { get { return _radius; } set { _radius = value; } }

		Vector3 WorldCenter { get { return transform.TransformPoint(_center); } }

		float WorldRadius
		{
			get
			{
				var s = transform.lossyScale;
				return _radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
			}
		}

		internal override bool Hit(Vector3 origin, Vector3 direction, out float distance, out Vector3 normal)
		{
			Vector3 c = WorldCenter, m = origin - c;
			float r = WorldRadius, b = Vector3.Dot(m, direction), q = m.sqrMagnitude - r * r, disc = b * b - q;
			distance = -b - Mathf.Sqrt(Math.Max(disc, 0));
			normal = Vector3.zero;
			if (q <= 0 || disc < 0 || distance < 0)
				return false;
			normal = (origin + direction * distance - c).normalized;
			return true;
		}

		internal override bool OverlapsSphere(Vector3 center, float radius)
		{
			float r = WorldRadius + radius;
			return (center - WorldCenter).sqrMagnitude <= r * r;
		}

		internal override Bounds WorldBounds()
		{
			return new Bounds(WorldCenter, Vector3.one * 2f * WorldRadius);
		}
	}

	public class MeshCollider : Collider
	{
		[SerializeField]
		Mesh _sharedMesh;
		[SerializeField]
		bool _convex;

		public Mesh sharedMesh { get { return _sharedMesh; } set { _sharedMesh = value; } }

		/// <summary>Data only: rays always test the mesh's own triangles.</summary>
		public bool convex { get { return _convex; } set { _convex = value; } }

		Vector3[] WorldVertices()
		{
			var toWorld = transform.localToWorldMatrix;
			var local = _sharedMesh == null ? new Vector3[0] : _sharedMesh.vertices;
			var world = new Vector3[local.Length];
			for (int i = 0; i < local.Length; i++)
				world[i] = toWorld.MultiplyPoint3x4(local[i]);
			return world;
		}

		/// <summary>The nearest front face (clockwise as seen from the ray), as Unity's mesh raycasts skip back faces.</summary>
		internal override bool Hit(Vector3 origin, Vector3 direction, out float distance, out Vector3 normal)
		{
			distance = float.PositiveInfinity;
			normal = Vector3.zero;
			if (_sharedMesh == null)
				return false;
			var v = WorldVertices();
			var tris = _sharedMesh.triangles;
			for (int i = 0; i + 2 < tris.Length; i += 3)
			{
				Vector3 a = v[tris[i]], e1 = v[tris[i + 1]] - a, e2 = v[tris[i + 2]] - a;
				var n = Vector3.Cross(e1, e2);
				if (Vector3.Dot(n, direction) >= 0)
					continue;
				var p = Vector3.Cross(direction, e2);
				float det = Vector3.Dot(e1, p);
				var s = origin - a;
				float u = Vector3.Dot(s, p) / det;
				var qv = Vector3.Cross(s, e1);
				float w = Vector3.Dot(direction, qv) / det, t = Vector3.Dot(e2, qv) / det;
				if (u < 0 || w < 0 || u + w > 1 || t < 0 || t >= distance)
					continue;
				distance = t;
				normal = n.normalized;
			}
			return !float.IsPositiveInfinity(distance);
		}

		/// <summary>Approximated by the world bounds.</summary>
		internal override bool OverlapsSphere(Vector3 center, float radius)
		{
			var b = WorldBounds();
			var delta = Vector3.zero;
			for (int i = 0; i < 3; i++)
				delta[i] = center[i] - Mathf.Clamp(center[i], b.min[i], b.max[i]);
			return delta.sqrMagnitude <= radius * radius;
		}

		internal override Bounds WorldBounds()
		{
			return Enclose(WorldVertices());
		}
	}

	/// <summary>The argument of OnCollisionEnter/Stay/Exit; nothing here simulates contacts.</summary>
	public class Collision
	{
	}
}
