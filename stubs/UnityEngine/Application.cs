// Stands in for the engine's API: Application (an Android player; save folder from a setting; quit and URLs recorded).
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		Android = 11,
	}

	public enum NetworkReachability
	{
		NotReachable = 0,
		ReachableViaLocalAreaNetwork = 2,
	}

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		static string s_persistent_data_path;

		public static event LogCallback logMessageReceived;

		public static RuntimePlatform platform => RuntimePlatform.Android;
		public static bool isEditor => false;
		public static bool isPlaying => true;
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
		public static int targetFrameRate { get; set; } = -1;
		// The build's version text; settable by the host.
		public static string version { get; set; } = "1.0";
		// Online by default; the host may set it to test the offline paths.
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

		// Where the game saves: settable by the host; default the TYCOON_DATA_DIR setting, else ./save.
		public static string persistentDataPath
		{
			get
			{
				if (s_persistent_data_path == null)
				{
					string dir = Environment.GetEnvironmentVariable("TYCOON_DATA_DIR");
					s_persistent_data_path = Path.GetFullPath(string.IsNullOrEmpty(dir) ? "save" : dir);
				}
				Directory.CreateDirectory(s_persistent_data_path);
				return s_persistent_data_path;
			}
			set { s_persistent_data_path = value == null ? null : Path.GetFullPath(value); }
		}

		public static string dataPath => AppContext.BaseDirectory.TrimEnd('/', '\\');

		// Set once the engine's quit has run (Application.Quit or EngineLoop.quit).
		public static bool QuitRequested { get; internal set; }

		// The last address OpenURL was asked to open.
		public static string LastOpenedURL { get; private set; }

		public static void OpenURL(string url)
		{
			LastOpenedURL = url;
		}

		public static void Quit()
		{
			EngineLoop.quit();
		}

		internal static void raise_log(string condition, string stack_trace, LogType type)
		{
			logMessageReceived?.Invoke(condition, stack_trace, type);
		}
	}
}
