// Stand-in for Unity's GL, Graphics, StaticBatchingUtility, SystemInfo, QualitySettings, Cursor, Gizmos and ScreenCapture (UnityEngine): drawing calls do nothing, settings are kept, for running the game headless.

namespace UnityEngine
{
	/// <summary>Immediate-mode drawing: nothing is drawn.</summary>
	public sealed class GL
	{
		public const int QUADS = 7;

		public static void PushMatrix() { }
		public static void PopMatrix() { }
		public static void LoadOrtho() { }
		public static void Begin(int mode) { }
		public static void End() { }
		public static void Color(Color c) { }
		public static void Vertex3(float x, float y, float z) { }
		public static void Vertex(Vector3 v) { }
		public static void TexCoord(Vector3 v) { }
	}

	public sealed class Graphics
	{
		/// <summary>Nothing is drawn.</summary>
		public static void Blit(Texture source, RenderTexture dest, Material mat) { }
	}

	public sealed class StaticBatchingUtility
	{
		/// <summary>Batching only changes how meshes reach the GPU: nothing to do.</summary>
		public static void Combine(GameObject[] gos, GameObject staticBatchRoot) { }
	}

	public sealed class SystemInfo
	{
		public static bool supportsImageEffects { get { return true; } }
	}

	public sealed class QualitySettings : Object
	{
		static int _level = 5;

		public static string[] names { get { return new[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" }; } }

		public static int GetQualityLevel()
		{
			return _level;
		}

		public static void SetQualityLevel(int index, bool applyExpensiveChanges = true)
		{
			_level = Mathf.Clamp(index, 0, names.Length - 1);
		}
	}

	public enum CursorMode
	{
		Auto = 0,
		ForceSoftware = 1
	}

	public class Cursor
	{
		/// <summary>No pointer is drawn: nothing to do.</summary>
		public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { }
	}

	/// <summary>Editor drawing: the colour and matrix are kept, nothing is drawn.</summary>
	public sealed class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawRay(Vector3 from, Vector3 direction) { }
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
	}

	public static class ScreenCapture
	{
		/// <summary>Nothing is rendered headless, so no picture is written.</summary>
		public static void CaptureScreenshot(string filename, int superSize)
		{
			Debug.Log("ScreenCapture: " + filename);
		}
	}
}
