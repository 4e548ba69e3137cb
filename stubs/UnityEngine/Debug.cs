// Stands in for the engine's API: Debug logging to the console (standard error) and LogType.
using System;

namespace UnityEngine
{
	public enum LogType
	{
		Error = 0,
		Warning = 2,
		Log = 3,
		Exception = 4,
	}

	public static class Debug
	{
		public static bool isDebugBuild { get; set; }

		public static void Log(object message)
		{
			write(LogType.Log, message);
		}

		public static void LogWarning(object message)
		{
			write(LogType.Warning, message);
		}

		public static void LogError(object message)
		{
			write(LogType.Error, message);
		}

		public static void LogException(Exception exception)
		{
			Console.Error.WriteLine("Exception: " + exception);
			Application.raise_log(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "", LogType.Exception);
		}

		// The editor's pause button; a player build does nothing.
		public static void Break()
		{
		}

		static void write(LogType type, object message)
		{
			string text = message == null ? "Null" : message.ToString();
			Console.Error.WriteLine(type == LogType.Log ? text : type + ": " + text);
			Application.raise_log(text, "", type);
		}
	}
}
