// Stands in for the device-plugin bridge: AndroidJNIHelper (its debug switch only).
namespace UnityEngine
{
	public static class AndroidJNIHelper
	{
		public static bool debug { get; set; }
	}
}
