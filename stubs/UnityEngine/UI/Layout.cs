// Stand-in for Unity's layout pieces (UnityEngine.UI): controller interfaces, LayoutRebuilder, VerticalLayoutGroup spacing, the tracker.
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public struct DrivenRectTransformTracker
	{
	}
}

namespace UnityEngine.UI
{
	public interface ILayoutController
	{
		void SetLayoutHorizontal();
		void SetLayoutVertical();
	}

	public interface ILayoutSelfController : ILayoutController
	{
	}

	public class LayoutRebuilder
	{
		/// <summary>Runs the layout controllers of the rect at once (Unity waits for the canvas update).</summary>
		public static void MarkLayoutForRebuild(RectTransform rect)
		{
			foreach (var controller in rect.GetComponents<ILayoutController>())
			{
				if (controller is Behaviour b && !b.isActiveAndEnabled)
					continue;
				controller.SetLayoutHorizontal();
				controller.SetLayoutVertical();
			}
		}
	}

	/// <summary>Holds spacing only; children are not arranged.</summary>
	[RequireComponent(typeof(RectTransform))]
	public class VerticalLayoutGroup : UIBehaviour
	{
		[SerializeField]
		float _spacing;

		public float spacing { get { return _spacing; } set { _spacing = value; } }
	}
}
