/*
 * Static facade over GCAppLovinAndroid with its own once-only init guard. init reaches the plugin
 * only on its first call. The two request methods silently drop calls until then. The cache
 * queries, logging and platform-creation calls forward without that check.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// AppLovin platform class for Android
/// </summary>
public class GCAppLovin
{
    /// <summary>
    /// Separate from AppLovinAdapter's own flag; set once and never reset.
    /// </summary>
    private static bool s_initialized = false;

    public static void set_callback_handler( string target )
    {
        GCAppLovinAndroid.set_callback_handler( target );
    }

    public static void init()
    {
        // Repeated init calls are ignored, so the plugin's init runs at most once per run of the
        // app.
        if(!s_initialized)
        {
            GCAppLovinAndroid.init();
            s_initialized = true;
        }
    }

    public static void enable_logging()
    {
        GCAppLovinAndroid.enable_logging();
    }

    public static void request_interstitial( Dictionary<string, object> value_table, bool cache)
    {
        // Before init the request is dropped without any error.
        if(s_initialized)
            GCAppLovinAndroid.request_interstitial(value_table, cache);
    }

    public static bool has_cached_interstitial()
    {
        // Not gated on s_initialized, so it queries the plugin even before init.
        return GCAppLovinAndroid.has_cached_interstitial();
    }

    public static void request_incentivized( Dictionary<string, object> value_table, bool cache)
    {
        if(s_initialized)
            GCAppLovinAndroid.request_incentivized(value_table, cache);
    }

    public static bool has_cached_incentivized()
    {
        return GCAppLovinAndroid.has_cached_incentivized();
    }

    public static void create_platform_interstitial(Dictionary<string, object> value_table)
    {
        GCAppLovinAndroid.create_platform_interstitial(value_table);
    }

    public static void create_platform_incentivized(Dictionary<string, object> value_table)
    {
        GCAppLovinAndroid.create_platform_incentivized(value_table);
    }
}
