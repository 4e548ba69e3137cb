/*
 * Static facade that forwards each banner call unchanged to GCAdMobBannerAndroid, giving
 * AdMobAdapter one entry point. There is no editor check here, so any such guard must be made by
 * the caller, as AdMobAdapter.enable and initialize do.
 */
using UnityEngine;
using System.Collections.Generic;

public class GCAdMobBanner
{
    public static void set_callback_handler(string target)
    {
        GCAdMobBannerAndroid.set_callback_handler(target);
    }

    public static void init(string appId)
    {
        GCAdMobBannerAndroid.init(appId);
    }

    /// <summary>
    /// The position enum travels as-is here and is turned into an int one layer down.
    /// </summary>
    public static void create_banner(int refresh_frequency, AdSystemBannerPosition position)
    {
        GCAdMobBannerAndroid.create_banner(refresh_frequency, position);
    }

    public static void show_banner()
    {
        GCAdMobBannerAndroid.show_banner();
    }

    public static void hide_banner()
    {
        GCAdMobBannerAndroid.hide_banner();
    }

    public static void refresh_banner()
    {
        GCAdMobBannerAndroid.refresh_banner();
    }

    public static void destroy_banner()
    {
        GCAdMobBannerAndroid.destroy_banner();
    }

    public static void create_platform_banner(Dictionary<string, object> value_table)
    {
        GCAdMobBannerAndroid.create_platform_banner(value_table);
    }

    /// <summary>
    /// Called from AdMobAdapter.initialize right after init and the handler setup.
    /// </summary>
    public static void use_smart_banners(bool enable)
    {
        GCAdMobBannerAndroid.use_smart_banners(enable);
    }
}
