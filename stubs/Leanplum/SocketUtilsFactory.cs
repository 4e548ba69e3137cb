// Stands in for the Leanplum SDK's socket helper factory: holds the helper the game installs (no socket is opened).
namespace LeanplumSDK
{
	public static class SocketUtilsFactory
	{
		public static SocketUtils Utils { get; set; }
	}
}
