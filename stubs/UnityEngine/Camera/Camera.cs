// Stand-in for Unity's Camera (UnityEngine): projection and picking, for running the game headless.
// Camera space: x right, y up, z the distance along transform.forward; screen and viewport origins are bottom-left.
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		[SerializeField]
		float _fieldOfView = 60f;
		[SerializeField]
		float _nearClipPlane = 0.3f;
		[SerializeField]
		float _farClipPlane = 1000f;
		[SerializeField]
		bool _orthographic;
		[SerializeField]
		float _orthographicSize = 5f;
		[SerializeField]
		int _cullingMask = -1;
		float _aspect;

		/// <summary>The first enabled camera tagged "MainCamera" on an active object.</summary>
		public static Camera main
		{
			get { return FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera")); }
		}

		/// <summary>The camera being rendered, during the frame loop's render pass; null outside it.</summary>
		public static Camera current { get; internal set; }

		public float fieldOfView { get { return _fieldOfView; } set { _fieldOfView = value; } }
		public float nearClipPlane { get { return _nearClipPlane; } set { _nearClipPlane = value; } }
		public float farClipPlane { get { return _farClipPlane; } set { _farClipPlane = value; } }
		public bool orthographic { get { return _orthographic; } set { _orthographic = value; } }
		public float orthographicSize { get { return _orthographicSize; } set { _orthographicSize = value; } }
		public int cullingMask { get { return _cullingMask; } set { _cullingMask = value; } }

		/// <summary>Width over height: the screen's unless set.</summary>
		public float aspect
		{
			get { return _aspect > 0 ? _aspect : (float)Screen.width / Screen.height; }
			set { _aspect = value; }
		}

		// Half the view's height and width at distance 1 (perspective) or in world units (orthographic).
		Vector2 HalfExtent(float depth)
		{
			float h = _orthographic ? _orthographicSize : Mathf.Tan(_fieldOfView * 0.5f * Mathf.Deg2Rad) * depth;
			return new Vector2(h * aspect, h);
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			var local = transform.InverseTransformDirection(position - transform.position);
			var half = HalfExtent(local.z);
			return new Vector3(0.5f + 0.5f * local.x / half.x, 0.5f + 0.5f * local.y / half.y, local.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			var half = HalfExtent(position.z);
			var local = new Vector3((position.x - 0.5f) * 2f * half.x, (position.y - 0.5f) * 2f * half.y, position.z);
			return transform.position + transform.TransformDirection(local);
		}

		public Vector3 ViewportToScreenPoint(Vector3 position)
		{
			return new Vector3(position.x * Screen.width, position.y * Screen.height, position.z);
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			return new Vector3(position.x / Screen.width, position.y / Screen.height, position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			return ViewportToScreenPoint(WorldToViewportPoint(position));
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewportToWorldPoint(ScreenToViewportPoint(position));
		}

		/// <summary>A ray from the near plane through the viewport point (its z is ignored).</summary>
		public Ray ViewportPointToRay(Vector3 position)
		{
			var origin = ViewportToWorldPoint(new Vector3(position.x, position.y, _nearClipPlane));
			return new Ray(origin, _orthographic ? transform.forward : origin - transform.position);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			return ViewportPointToRay(ScreenToViewportPoint(position));
		}
	}
}
