/*
 * Bridges banner calls to a Java plugin through Unity's JNI helpers. One Java object is fetched
 * lazily from the plugin class's static "instance" method and kept in a static field. Each method
 * then calls one named Java method on that object. Positions are sent as their integer enum values
 * and dictionaries as JSON text, since a C# Dictionary cannot be passed across the bridge.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Object = UnityEngine.Object;

public class GCAdMobBannerAndroid
{
    /// <summary>
    /// Holds the Java object for the rest of the run; nothing here disposes or clears it.
    /// </summary>
    private static AndroidJavaObject s_plugin;

    static AndroidJavaObject plugin_instance()
    {
        // The first call of any method creates the object; later calls reuse it.
        if(s_plugin == null)
        {
            // The class handle is disposed right after use; only the returned instance is kept.
            using (var player_class = new AndroidJavaClass("com.dalratec.GCAdMobAndroid"))
            {
                s_plugin = player_class.CallStatic<AndroidJavaObject>("instance");
            }            
        }

        return s_plugin;
    }

    public static void set_callback_handler(string target)
    {
        plugin_instance().Call("set_callback_object", target );
    }

    public static void init(string appId)
    {
        plugin_instance().Call("init_banner", appId);
    }

    public static void create_banner(int refresh_frequency, AdSystemBannerPosition position)
    {
        // The enum is cast to int because the Java side receives a plain integer.
        plugin_instance().Call("banner_enable", refresh_frequency, (int)position);
    }

    public static void show_banner()
    {
        plugin_instance().Call("banner_show");
    }

    public static void hide_banner()
    {
        plugin_instance().Call("banner_hide");
    }

    public static void refresh_banner()
    {
        plugin_instance().Call("banner_next");
    }

    public static void destroy_banner()
    {
        plugin_instance().Call("banner_disable");
    }

    public static void create_platform_banner(Dictionary<string, object> value_table)
    {
        // Serialized to a JSON string through MiniJsonExtensions before crossing the bridge.
        plugin_instance().Call("create_platform_banner", MiniJsonExtensions.to_json(value_table));
    }

    public static void use_smart_banners(bool enable)
    {
        plugin_instance().Call("use_smart_banners", enable);
    }
}
