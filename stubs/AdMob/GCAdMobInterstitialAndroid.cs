// Stands in for the AdMob interstitial plug-in: every request fills, every shown ad is watched (see AdNetwork).
using System.Collections.Generic;

public class GCAdMobInterstitialAndroid
{
	public static void set_callback_handler(string target)
	{
		AdNetwork.AdMob.CallbackObject = target;
	}

	public static void enable_test_mode()
	{
	}

	public static void init(string app_id)
	{
	}

	public static void request_interstitial(Dictionary<string, object> map, bool cache)
	{
		AdNetwork.AdMob.request_interstitial(map, cache);
	}

	public static bool has_cached_interstitial(string placement_id)
	{
		return true;
	}

	public static void unpaused()
	{
	}

	public static void stop()
	{
	}

	public static void destroy()
	{
	}

	public static void create_platform_interstitial(Dictionary<string, object> value_table)
	{
	}
}
