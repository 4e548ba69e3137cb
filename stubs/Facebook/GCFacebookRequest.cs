// Stands in for the Facebook plug-in's app request: who sent it and its type.
public class GCFacebookRequest
{
	public GCFacebookFriend Friend { get; private set; }
	public string RequestType { get; private set; }

	public GCFacebookRequest(GCFacebookFriend friend, string request_type)
	{
		Friend = friend;
		RequestType = request_type;
	}
}
