// Stands in for the AppLovin Java plug-in reached through AndroidJavaClass: interstitials and rewarded videos (methods named as in Java).
public class AppLovinAndroidPlugin
{
	public void set_callback_object(string target)
	{
		AdNetwork.AppLovin.CallbackObject = target;
	}

	public void request_interstitial(string json, bool cache)
	{
		AdNetwork.AppLovin.request_interstitial(AdNetwork.from_json(json), cache);
	}

	public bool has_cached_interstitial()
	{
		return true;
	}

	public void request_incentivized(string json, bool cache)
	{
		AdNetwork.AppLovin.request_incentivized(AdNetwork.from_json(json), cache);
	}

	public bool has_cached_incentivized()
	{
		return true;
	}
}
