// Stands in for the Leanplum SDK's Android object: a marker; the stand-in's state lives in Leanplum.
namespace LeanplumSDK
{
	public class LeanplumAndroid
	{
	}
}
