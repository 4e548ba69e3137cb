// Stands in for the Facebook plug-in's app request: who sent it, to whom, and its type.
public class GCFacebookRequest
{
	public GCFacebookFriend Friend { get; private set; }
	public string ToId { get; private set; }
	public string RequestType { get; private set; }

	public GCFacebookRequest(GCFacebookFriend friend, string to_id, string request_type)
	{
		Friend = friend;
		ToId = to_id;
		RequestType = request_type;
	}
}
