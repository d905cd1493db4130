// Stand-in for Unity's Physics queries and RaycastHit (UnityEngine): rays and overlaps against the scene's colliders.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum QueryTriggerInteraction
	{
		UseGlobal = 0,
		Ignore = 1,
		Collide = 2
	}

	public struct RaycastHit
	{
		readonly Collider _collider;

		internal RaycastHit(Collider collider, Vector3 point, Vector3 normal, float distance)
		{
			_collider = collider;
			this.point = point;
			this.normal = normal;
			this.distance = distance;
		}

		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get { return _collider; } }
		public Transform transform { get { return _collider == null ? null : _collider.transform; } }
		public Rigidbody rigidbody { get { return _collider == null ? null : _collider.attachedRigidbody; } }
	}

	public static class Physics
	{
		const int AllLayers = -1;
		const int DefaultRaycastLayers = ~(1 << 2);

		/// <summary>Enabled colliders of active objects on the mask's layers; triggers unless told to ignore them.</summary>
		static IEnumerable<Collider> Candidates(int layerMask, QueryTriggerInteraction triggers)
		{
			// Triggers are left out only for Ignore; there is no global queriesHitTriggers setting
			// here, so UseGlobal always includes them, as Unity does with that setting at its
			// default.
			return Object.FindObjectsOfType<Collider>().Where(c => c.Live && (layerMask & (1 << c.gameObject.layer)) != 0
				&& !(c.isTrigger && triggers == QueryTriggerInteraction.Ignore));
		}

		static RaycastHit[] Hits(Ray ray, float maxDistance, int layerMask, QueryTriggerInteraction triggers)
		{
			var hits = new List<RaycastHit>();
			foreach (var c in Candidates(layerMask, triggers))
				if (c.Raycast(ray, out RaycastHit hit, maxDistance))
					hits.Add(hit);
			return hits.ToArray();
		}

		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return Hits(new Ray(origin, direction), maxDistance, layerMask, queryTriggerInteraction);
		}

		/// <summary>The nearest hit along the ray.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			var hits = Hits(ray, maxDistance, layerMask, queryTriggerInteraction);
			hitInfo = hits.OrderBy(h => h.distance).FirstOrDefault();
			return hits.Length > 0;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
		}

		public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return Raycast(start, end - start, out RaycastHit hit, Vector3.Distance(start, end), layerMask, queryTriggerInteraction);
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return Candidates(layerMask, queryTriggerInteraction).Where(c => c.OverlapsSphere(position, radius)).ToArray();
		}
	}
}
