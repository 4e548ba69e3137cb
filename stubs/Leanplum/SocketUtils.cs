// Stands in for the Leanplum SDK's socket helper: a marker; no socket is opened.
namespace LeanplumSDK
{
	public class SocketUtils
	{
	}
}
