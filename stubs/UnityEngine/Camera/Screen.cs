// Stand-in for Unity's Screen and SleepTimeout (UnityEngine): a fixed-size screen the host may resize; the
// fullscreen mode is kept between runs, as the player keeps it.
namespace UnityEngine
{
	public static class Screen
	{
		public static int width { get; private set; } = 1280;
		public static int height { get; private set; } = 720;
		public static float dpi { get { return 96f; } }
		public static bool fullScreen { get { return PlayerPrefs.GetInt("Screenmanager Fullscreen mode", 0) == 1; } set { PlayerPrefs.SetInt("Screenmanager Fullscreen mode", value ? 1 : 0); } }
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
			fullScreen = fullscreen;
		}
	}

	public sealed class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}
}
