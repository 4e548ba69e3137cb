// Stands in for the Facebook Audience Network interstitial plug-in: every request fills, every shown ad is watched (see AdNetwork).
using System.Collections.Generic;

public class GCFacebookANInterstitial
{
	public static void set_callback_handler(string target)
	{
		AdNetwork.FacebookAN.CallbackObject = target;
	}

	public static void request_interstitial(Dictionary<string, object> value_table, bool cache)
	{
		AdNetwork.FacebookAN.request_interstitial(value_table, cache);
	}

	public static bool has_cached_interstitial(string provider_id)
	{
		return true;
	}

	public static void create_platform_interstitial(Dictionary<string, object> value_table)
	{
	}
}
