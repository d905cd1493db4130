// Stand-in for the Post-processing Stack (v1) GraphicsUtils: only Destroy, which MaterialFactory calls.
namespace UnityEngine.PostProcessing
{
	public static class GraphicsUtils
	{
		/// <summary>
		/// Destroy while playing, DestroyImmediate otherwise (in the editor).
		/// </summary>
		public static void Destroy(Object obj)
		{
			if (Application.isPlaying)
			{
				Object.Destroy(obj);
			}
			else
			{
				Object.DestroyImmediate(obj);
			}
		}
	}
}
