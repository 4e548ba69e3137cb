/*
 * Bridges incentivized calls to a Java plugin object, fetched lazily through the static "instance"
 * method of its plugin class and cached in a static field. Each method calls one named instance
 * method on that object. Dictionaries are sent as JSON text, and the cache query returns the Java
 * boolean.
 */
using System.Collections.Generic;
using UnityEngine;

public class GCChartboostIncentivizedAndroid
{
    /// <summary>
    /// Created on first use and reused for the rest of the run.
    /// </summary>
    private static AndroidJavaObject s_plugin;

    static AndroidJavaObject plugin_instance()
    {
        if(s_plugin == null)
        {
            // The class handle is disposed once the instance has been fetched.
            using (var player_class = new AndroidJavaClass("com.dalratec.GCChartboostAndroid"))
            {
                s_plugin = player_class.CallStatic<AndroidJavaObject>("instance");
            }            
        }

        return s_plugin;
    }

    public static void set_callback_handler(string target)
    {
        plugin_instance().Call("set_callback_object", target);
    }

    // we want to be able to have Chartboost parameters be set by the placement
    public static void init(string appId, string appSignature)
    {
    }

    public static void request_incentivized(Dictionary<string, object> value_table, bool cache)
    {
        // The JSON table and the flag are passed in that order; true preloads.
        plugin_instance().Call("request_incentivized", MiniJsonExtensions.to_json(value_table), cache);
    }

    public static bool has_cached_incentivized(string placement_id)
    {
        // The placement ID is passed as-is and serves as the lookup key.
        return plugin_instance().Call<bool>("has_cached_incentivized", placement_id);
    }

    public static void back_button_pressed()
    {
        plugin_instance().Call("back_button_pressed");
    }

    public static void stop()
    {
        plugin_instance().Call("stop");
    }

    public static void destroy()
    {
        plugin_instance().Call("destroy");
    }

    public static void unpaused()
    {
    }

    public static void create_platform_incentivized(Dictionary<string, object> value_table)
    {
        plugin_instance().Call("create_platform_incentivized", MiniJsonExtensions.to_json(value_table));
    }

    public static void enable_sdk_logging()
    {
        plugin_instance().Call("enable_sdk_logging");
    }
}
