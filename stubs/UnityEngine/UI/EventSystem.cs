// Stand-in for Unity's event system (UnityEngine.EventSystems): UIBehaviour, pointer handlers, UI raycasts and a host-facing Click.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void OnEnable()
		{
		}

		protected virtual void OnDisable()
		{
		}

		protected virtual void OnDidApplyAnimationProperties()
		{
		}

		protected virtual void OnRectTransformDimensionsChange()
		{
		}

		public virtual bool IsActive()
		{
			return isActiveAndEnabled;
		}
	}

	public interface IPointerEnterHandler
	{
		void OnPointerEnter(PointerEventData eventData);
	}

	public interface IPointerExitHandler
	{
		void OnPointerExit(PointerEventData eventData);
	}

	public interface IPointerDownHandler
	{
		void OnPointerDown(PointerEventData eventData);
	}

	public interface IPointerUpHandler
	{
		void OnPointerUp(PointerEventData eventData);
	}

	public interface IPointerClickHandler
	{
		void OnPointerClick(PointerEventData eventData);
	}

	public class PointerEventData
	{
		public PointerEventData(EventSystem eventSystem)
		{
		}

		/// <summary>Screen pixels, origin bottom left.</summary>
		public Vector2 position { get; set; }
	}

	public struct RaycastResult
	{
		public GameObject gameObject { get; set; }
	}

	public class EventSystem : UIBehaviour
	{
		static readonly List<EventSystem> _systems = new List<EventSystem>();
		static GameObject _hovered;

		/// <summary>The enabled EventSystem (the first one enabled).</summary>
		public static EventSystem current { get { return _systems.Count > 0 ? _systems[0] : null; } }

		protected override void OnEnable()
		{
			base.OnEnable();
			_systems.Add(this);
		}

		protected override void OnDisable()
		{
			_systems.Remove(this);
			base.OnDisable();
		}

		/// <summary>The raycast-target graphics under the point, topmost (last drawn) first. A graphic counts
		/// when it is active and enabled and its nearest Canvas is enabled.</summary>
		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
		{
			raycastResults.Clear();
			var hits = FindObjectsOfType<Graphic>().Where(g => g.raycastTarget && g.isActiveAndEnabled && g.rectTransform != null
				&& g.GetComponentInParent<Canvas>() is Canvas canvas && canvas.enabled && g.rectTransform.ContainsScreenPoint(eventData.position)).ToList();
			hits.Sort((a, b) => CompareDrawOrder(b.transform, a.transform));
			foreach (var g in hits)
				raycastResults.Add(new RaycastResult { gameObject = g.gameObject });
		}

		static List<int> DrawPath(Transform t)
		{
			var path = new List<int>();
			for (; t.parent != null; t = t.parent)
			{
				int index = 0;
				while (index < t.parent.childCount && t.parent.GetChild(index) != t)
					index++;
				path.Insert(0, index);
			}
			path.Insert(0, t.gameObject.GetInstanceID());
			return path;
		}

		/// <summary>Depth-first drawing order: roots by creation, a parent before its children, siblings in order.</summary>
		static int CompareDrawOrder(Transform a, Transform b)
		{
			List<int> pa = DrawPath(a), pb = DrawPath(b);
			for (int i = 0; i < pa.Count && i < pb.Count; i++)
				if (pa[i] != pb[i])
					return pa[i].CompareTo(pb[i]);
			return pa.Count.CompareTo(pb.Count);
		}

		/// <summary>Host-facing: a left click on the target at its screen position. Pointer exit/enter go to the
		/// objects the pointer leaves and enters, down bubbles to the nearest handler, up goes to the pressed
		/// object, and click goes to it when it is also the nearest click handler of the target.</summary>
		public static void Click(GameObject target)
		{
			var data = new PointerEventData(current) { position = ScreenPosition(target) };
			Hover(target, data);
			var pressed = ExecuteHierarchy<IPointerDownHandler>(target, h => h.OnPointerDown(data)) ?? GetEventHandler<IPointerClickHandler>(target);
			if (pressed == null)
				return;
			Execute<IPointerUpHandler>(pressed, h => h.OnPointerUp(data));
			if (pressed == GetEventHandler<IPointerClickHandler>(target))
				Execute<IPointerClickHandler>(pressed, h => h.OnPointerClick(data));
		}

		static Vector2 ScreenPosition(GameObject target)
		{
			if (target.transform is RectTransform rt)
				return rt.ScreenCenter();
			var camera = Camera.main;
			return camera != null ? (Vector2)camera.WorldToScreenPoint(target.transform.position) : Vector2.zero;
		}

		static List<GameObject> Chain(GameObject go)
		{
			var chain = new List<GameObject>();
			for (var t = go != null ? go.transform : null; t != null; t = t.parent)
				chain.Add(t.gameObject);
			return chain;
		}

		static void Hover(GameObject target, PointerEventData data)
		{
			List<GameObject> before = Chain(_hovered), after = Chain(target);
			foreach (var go in before.Where(go => !after.Contains(go)))
				Execute<IPointerExitHandler>(go, h => h.OnPointerExit(data));
			foreach (var go in after.Where(go => !before.Contains(go)))
				Execute<IPointerEnterHandler>(go, h => h.OnPointerEnter(data));
			_hovered = target;
		}

		static bool Receives<T>(Component c)
		{
			return c is T && (!(c is Behaviour b) || b.isActiveAndEnabled);
		}

		static void Execute<T>(GameObject go, Action<T> call)
		{
			foreach (var c in go.GetComponents<Component>())
				if (Receives<T>(c))
				{
					try
					{
						call((T)(object)c);
					}
					catch (Exception e)
					{
						Debug.LogException(e);
					}
				}
		}

		static GameObject GetEventHandler<T>(GameObject go)
		{
			for (var t = go.transform; t != null; t = t.parent)
				if (t.GetComponents<Component>().Any(Receives<T>))
					return t.gameObject;
			return null;
		}

		static GameObject ExecuteHierarchy<T>(GameObject go, Action<T> call)
		{
			var handler = GetEventHandler<T>(go);
			if (handler != null)
				Execute(handler, call);
			return handler;
		}
	}
}
