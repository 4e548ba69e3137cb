// Stands in for the engine's API: SystemInfo (this machine's plain values), Handheld, ScreenCapture and Social.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public enum DeviceType
	{
		Desktop = 3,
	}

	public enum AndroidActivityIndicatorStyle
	{
		Large = 0,
	}

	public static class SystemInfo
	{
		public static string deviceModel => RuntimeInformation.OSArchitecture.ToString();
		public static string deviceName => Environment.MachineName;
		public static string deviceUniqueIdentifier => Convert.ToHexString(System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName))).ToLowerInvariant();
		public static DeviceType deviceType => DeviceType.Desktop;
		// The engine's Android text ("Android OS <version> / ...") that the game parses, with this machine's values.
		public static string operatingSystem => "Android OS " + Environment.OSVersion.Version + " / " + RuntimeInformation.OSDescription;
		public static int processorCount => Environment.ProcessorCount;
		public static int processorFrequency => 0;
		public static string processorType => RuntimeInformation.ProcessArchitecture.ToString();
		public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
		public static int graphicsDeviceID => 0;
		public static string graphicsDeviceName => "Null Device";
		public static string graphicsDeviceType => "Null";
		public static string graphicsDeviceVendor => "None";
		public static int graphicsMemorySize => 0;
		public static bool graphicsMultiThreaded => false;
		public static int graphicsShaderLevel => 0;
		public static int maxTextureSize => 0;
		public static bool supportsAccelerometer => false;
	}

	// The device's busy spinner: only whether it shows is kept.
	public static class Handheld
	{
		public static bool ActivityIndicatorShown { get; private set; }

		public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle style)
		{
		}

		public static void StartActivityIndicator()
		{
			ActivityIndicatorShown = true;
		}

		public static void StopActivityIndicator()
		{
			ActivityIndicatorShown = false;
		}
	}

	public static class ScreenCapture
	{
		// Nothing is drawn, so the file is written empty, under the save folder as on a device.
		public static void CaptureScreenshot(string filename, int superSize)
		{
			File.WriteAllBytes(Path.Combine(Application.persistentDataPath, filename), new byte[0]);
		}
	}

	// The platform's social UI: there is none here, so the request is only logged.
	public static class Social
	{
		public static void ShowAchievementsUI()
		{
			Debug.Log("Social: achievements UI requested");
		}
	}
}
