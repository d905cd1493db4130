// Stand-in for Unity's Time (UnityEngine): game time advanced by the host, one fixed frame step at a time.
namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static int frameCount { get; private set; }
		public static float timeScale { get; set; } = 1f;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static int captureFramerate { get; set; }

		internal static void Advance(float frameTime)
		{
			if (captureFramerate > 0)
				frameTime = 1f / captureFramerate;
			frameCount++;
			unscaledDeltaTime = frameTime;
			unscaledTime += frameTime;
			// In Unity this follows the wall clock, but here it advances only by each simulated
			// frame step.
			realtimeSinceStartup += frameTime;
			deltaTime = frameTime * timeScale;
			time += deltaTime;
		}

		internal static void Reset()
		{
			time = deltaTime = unscaledTime = unscaledDeltaTime = realtimeSinceStartup = 0f;
			frameCount = 0;
			timeScale = 1f;
			fixedDeltaTime = 0.02f;
			captureFramerate = 0;
		}
	}
}
