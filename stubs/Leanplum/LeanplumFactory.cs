// Stands in for the Leanplum SDK's factory: holds the platform SDK object the game installs.
namespace LeanplumSDK
{
	public static class LeanplumFactory
	{
		public static LeanplumAndroid SDK { get; set; }
	}
}
