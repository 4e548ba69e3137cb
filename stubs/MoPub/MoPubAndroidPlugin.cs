// Stands in for the MoPub Java plug-in reached through AndroidJavaClass: rewarded videos (methods named as in Java).
public class MoPubAndroidPlugin
{
	public void set_callback_object(string target)
	{
		AdNetwork.MoPub.CallbackObject = target;
	}

	public void request_incentivized(string placement_alias, string placement_id, bool cache)
	{
		AdNetwork.MoPub.request_incentivized(AdNetwork.MoPub.table(placement_alias, placement_id), cache);
	}

	public bool has_cached_incentivized(string placement_id)
	{
		return true;
	}
}
