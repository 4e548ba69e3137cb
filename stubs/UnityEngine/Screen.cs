// Stands in for the engine's API: Screen, a fixed portrait phone screen.
namespace UnityEngine
{
	public static class Screen
	{
		public static int width => 1080;
		public static int height => 1920;
	}
}
