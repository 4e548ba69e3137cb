// Stands in for the Chartboost interstitial plug-in: every request fills, every shown ad is watched (see AdNetwork).
using System.Collections.Generic;

public class GCChartboostInterstitial
{
	public static void set_callback_handler(string target)
	{
		AdNetwork.Chartboost.CallbackObject = target;
	}

	public static void enable_sdk_logging()
	{
	}

	public static void init(string app_id, string app_signature)
	{
	}

	public static void request_interstitial(Dictionary<string, object> value_table, bool cache)
	{
		AdNetwork.Chartboost.request_interstitial(value_table, cache);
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
