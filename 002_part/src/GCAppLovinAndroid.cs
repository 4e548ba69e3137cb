/*
 * Bridges AppLovin calls to a Java plugin object, obtained lazily from the plugin class's static
 * "instance" method and kept in a static field. Callback setup, init and logging use CallStatic,
 * which runs static methods of the object's Java class. Requests, cache queries and platform
 * creation call instance methods. Dictionaries travel as JSON text, and cache queries return the
 * Java boolean directly.
 */
using UnityEngine;
using System.Collections.Generic;

public class GCAppLovinAndroid
{
    /// <summary>
    /// Holds the Java object returned by instance(), reused by every later call.
    /// </summary>
    private static AndroidJavaObject s_plugin_class;

    static AndroidJavaObject plugin_instance()
    {
        if(s_plugin_class == null)
        {
            // The class handle is disposed after the fetch; only the instance is kept.
            using (var player_class = new AndroidJavaClass("com.dalratec.GCAppLovinAndroid"))
            {
                s_plugin_class = player_class.CallStatic<AndroidJavaObject>("instance");
            }           
        }

        return s_plugin_class;
    }

    public static void set_callback_handler(string target)
    {
        // CallStatic on an object handle invokes a static method of that object's Java class, not
        // an instance method.
        plugin_instance().CallStatic("set_callback_object", target);
    }

    public static void init()
    {
        plugin_instance().CallStatic("init_applovin");
    }

    public static void enable_logging()
    {
        plugin_instance().CallStatic("enable_sdk_logging");
    }

    public static void request_interstitial( Dictionary<string, object> value_table, bool cache)
    {
        // Sent as a JSON string plus the cache flag, where true preloads and false shows.
        plugin_instance().Call("request_interstitial", MiniJsonExtensions.to_json(value_table), cache);
    }

    public static bool has_cached_interstitial()
    {
        return plugin_instance().Call<bool>("has_cached_interstitial");
    }

    public static void request_incentivized( Dictionary<string, object> value_table, bool cache)
    {
        plugin_instance().Call("request_incentivized", MiniJsonExtensions.to_json(value_table), cache);
    }

    public static bool has_cached_incentivized()
    {
        // One boolean for all incentivized ads; no placement is passed.
        return plugin_instance().Call<bool>("has_cached_incentivized");
    }

    public static void create_platform_interstitial(Dictionary<string, object> value_table)
    {
        plugin_instance().Call("create_platform_interstitial", MiniJsonExtensions.to_json(value_table));
    }

    public static void create_platform_incentivized(Dictionary<string, object> value_table)
    {
        plugin_instance().Call("create_platform_incentivized", MiniJsonExtensions.to_json(value_table));
    }
}
