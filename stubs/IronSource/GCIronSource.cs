// Stands in for the IronSource plug-in: videos and interstitials fill and are watched; the offer wall opens and credits nothing (see AdNetwork).
public class GCIronSource
{
	public static void set_callback_handler(string target)
	{
		AdNetwork.IronSource.CallbackObject = target;
	}

	public static void enable_logging()
	{
	}

	public static void init(string app_key, string user_id)
	{
	}

	public static void init_offerwall()
	{
	}

	public static void init_rewarded_video()
	{
	}

	public static void init_interstitial()
	{
	}

	public static void show_offerwall(string placement_alias)
	{
		AdNetwork.IronSource.show_offerwall(placement_alias);
	}

	// No offers are done here, so the account has no credits to report.
	public static void check_offerwall_account()
	{
	}

	public static void request_incentivized(string placement_alias, string placement_id, bool cache)
	{
		AdNetwork.IronSource.request_incentivized(AdNetwork.IronSource.table(placement_alias, placement_id), cache);
	}

	public static bool has_cached_incentivized()
	{
		return true;
	}

	public static void request_interstitial(string placement_alias, string placement_id, bool cache)
	{
		AdNetwork.IronSource.request_interstitial(AdNetwork.IronSource.table(placement_alias, placement_id), cache);
	}

	public static bool has_cached_interstitial()
	{
		return true;
	}
}
