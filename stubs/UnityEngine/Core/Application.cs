// Stand-in for Unity's Application and Debug (UnityEngine): the player's facts, quitting, and the log.
using System;
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public enum LogType
	{
		Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4
	}

	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
		LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
	}

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		public static event LogCallback logMessageReceived;

		public static bool isPlaying { get { return true; } }
		public static bool isEditor { get { return false; } }
		public static bool isMobilePlatform { get { return false; } }
		public static bool isWebPlayer { get { return false; } }
		/// <summary>
		/// Always LinuxPlayer here, whatever the host; Unity reports the platform the player
		/// actually runs on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		/// <summary>
		/// The folder holding the running program; Unity's Windows and Linux players give the
		/// game's _Data folder instead.
		/// </summary>
		public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }

		/// <summary>The data folder (PlayerPrefs live here): GAME_DATA_DIR, else a folder in the user's local data.</summary>
		public static string persistentDataPath { get; set; } = Environment.GetEnvironmentVariable("GAME_DATA_DIR")
			?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "game-data");

		public static void Quit()
		{
			Debug.Log("Application.Quit");
			EngineLoop.QuitRequested = true;
		}

		public static bool CanStreamedLevelBeLoaded(string levelName)
		{
			return SceneManager.IndexOf(levelName) >= 0;
		}

		public static bool CanStreamedLevelBeLoaded(int levelIndex)
		{
			return levelIndex >= 0 && levelIndex < SceneManager.Count;
		}

		public static void OpenURL(string url)
		{
			// Only logs the address; Unity hands it to the system to open.
			Debug.Log("Application.OpenURL: " + url);
		}

		internal static void Log(LogType type, string message, string stackTrace)
		{
			Console.WriteLine(type == LogType.Log ? message : type + ": " + message);
			logMessageReceived?.Invoke(message, stackTrace, type);
		}
	}

	public static class Debug
	{
		public static bool isDebugBuild { get; set; }

		public static void Log(object message) { Application.Log(LogType.Log, Convert.ToString(message), ""); }
		public static void Log(object message, Object context) { Log(message); }
		public static void LogWarning(object message) { Application.Log(LogType.Warning, Convert.ToString(message), ""); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogError(object message) { Application.Log(LogType.Error, Convert.ToString(message), ""); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
		public static void LogFormat(Object context, string format, params object[] args) { LogFormat(format, args); }
		public static void LogException(Exception exception) { Application.Log(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? ""); }
	}

	public class WWW
	{
		public static string EscapeURL(string s)
		{
			return Uri.EscapeDataString(s).Replace("%20", "+");
		}
	}
}
