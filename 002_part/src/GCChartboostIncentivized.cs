/*
 * Static facade forwarding every incentivized call unchanged to GCChartboostIncentivizedAndroid.
 * request_incentivized takes a flag that is true to preload and false to show.
 * has_cached_incentivized is keyed by the same placement ID that ChartboostAdapter sends as the
 * provider ID.
 */
using System.Collections.Generic;
using UnityEngine;

public class GCChartboostIncentivized
{
    public static void set_callback_handler(string target)
    {
        GCChartboostIncentivizedAndroid.set_callback_handler(target);
    }

    public static void init(string appId, string appSignature)
    {
        GCChartboostIncentivizedAndroid.init(appId, appSignature);
    }

    /// <summary>
    /// The table reaches the Android layer as-is and is serialized there.
    /// </summary>
    public static void request_incentivized(Dictionary<string, object> value_table, bool cache)
    {
        GCChartboostIncentivizedAndroid.request_incentivized(value_table, cache);
    }

    public static bool has_cached_incentivized(string placement_id)
    {
        return GCChartboostIncentivizedAndroid.has_cached_incentivized(placement_id);
    }

    public static void back_button_pressed()
    {
        GCChartboostIncentivizedAndroid.back_button_pressed();
    }

    public static void stop()
    {
        GCChartboostIncentivizedAndroid.stop();
    }

    public static void destroy()
    {
        GCChartboostIncentivizedAndroid.destroy();
    }

    public static void unpaused()
    {
        GCChartboostIncentivizedAndroid.unpaused();
    }

    /// <summary>
    /// ChartboostAdapter fills GC_PROVIDER_ID before calling this.
    /// </summary>
    public static void create_platform_incentivized(Dictionary<string, object> value_table)
    {
        GCChartboostIncentivizedAndroid.create_platform_incentivized(value_table);
    }

    public static void enable_sdk_logging()
    {
        GCChartboostIncentivizedAndroid.enable_sdk_logging();
    }
}
