// Stand-in for Unity's Canvas and CanvasGroup (UnityEngine): render mode, enabled state and group alpha, as data.
namespace UnityEngine
{
	public enum RenderMode
	{
		ScreenSpaceOverlay = 0,
		ScreenSpaceCamera = 1,
		WorldSpace = 2
	}

	[RequireComponent(typeof(RectTransform))]
	public sealed class Canvas : Behaviour
	{
		[SerializeField]
		RenderMode _renderMode;

		public RenderMode renderMode { get { return _renderMode; } set { _renderMode = value; } }
	}

	public sealed class CanvasGroup : Behaviour
	{
		[SerializeField]
		float _alpha = 1f;

		public float alpha { get { return _alpha; } set { _alpha = value; } }
	}
}
