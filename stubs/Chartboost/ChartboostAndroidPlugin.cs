// Stands in for the Chartboost Java plug-in reached through AndroidJavaClass: rewarded videos (methods named as in Java).
public class ChartboostAndroidPlugin
{
	public void set_callback_object(string target)
	{
		AdNetwork.Chartboost.CallbackObject = target;
	}

	public void request_incentivized(string json, bool cache)
	{
		AdNetwork.Chartboost.request_incentivized(AdNetwork.from_json(json), cache);
	}

	public bool has_cached_incentivized(string placement_id)
	{
		return true;
	}
}
