/*
 * Static facade forwarding each interstitial call unchanged to GCAdMobInterstitialAndroid.
 * AdMobAdapter calls init and set_callback_handler from initialize. It sends request_interstitial
 * with true to preload or false to show, queries has_cached_interstitial with the resolved
 * provider ID, and calls stop then destroy at shutdown.
 */
using System.Collections.Generic;
using UnityEngine;

public class GCAdMobInterstitial
{
    public static void set_callback_handler(string target)
    {
        GCAdMobInterstitialAndroid.set_callback_handler(target);
    }

    public static void enable_test_mode()
    {
        GCAdMobInterstitialAndroid.enable_test_mode();
    }

    public static void init(string app_id)
    {
        GCAdMobInterstitialAndroid.init(app_id);
    }

    public static void request_interstitial( Dictionary<string, object> map, bool cache)
    {
        GCAdMobInterstitialAndroid.request_interstitial(map, cache);
    }

    /// <summary>
    /// The parameter is named placement_id, but AdMobAdapter passes the resolved provider ID.
    /// </summary>
    public static bool has_cached_interstitial(string placement_id)
    {
        return GCAdMobInterstitialAndroid.has_cached_interstitial(placement_id);
    }

    public static void unpaused()
    {
        GCAdMobInterstitialAndroid.unpaused();
    }

    public static void stop()
    {
        GCAdMobInterstitialAndroid.stop();
    }

    public static void destroy()
    {
        GCAdMobInterstitialAndroid.destroy();
    }

    public static void create_platform_interstitial(Dictionary<string, object> value_table)
    {
        GCAdMobInterstitialAndroid.create_platform_interstitial(value_table);
    }
}
