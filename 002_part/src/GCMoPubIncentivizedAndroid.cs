/*
 * Bridges incentivized calls to a Java plugin object, obtained lazily from its class's static
 * "instance" method and cached statically. Strings and the cache flag pass straight to Java with
 * no JSON step. Several Java names differ from the C# ones: init calls init_incentivized, unpaused
 * calls unpaused_incentivized, and both debug methods add the same suffix.
 */
using UnityEngine;

public class GCMoPubIncentivizedAndroid
{
    /// <summary>
    /// Created on first use and reused for the rest of the run.
    /// </summary>
    private static AndroidJavaObject s_plugin;

    static AndroidJavaObject plugin_instance()
    {
        if(s_plugin == null)
        {
            // The class handle is disposed right after the instance is fetched.
            using (var player_class = new AndroidJavaClass("com.dalratec.GCMoPubAndroid"))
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

    public static void init()
    {
        plugin_instance().Call("init_incentivized");
    }

    public static void request_incentivized(string placement_alias, string placement_id, bool cache)
    {
        // Alias, ID and flag are passed in this order as plain values.
        plugin_instance().Call("request_incentivized", placement_alias, placement_id, cache);
    }

    public static bool has_cached_incentivized(string placement_id)
    {
        // Keyed by the placement ID string as given.
        return plugin_instance().Call<bool>("has_cached_incentivized", placement_id);
    }

    public static void unpaused()
    {
        plugin_instance().Call("unpaused_incentivized");
    }

    public static void stop()
    {
        plugin_instance().Call("stop");
    }

    public static void destroy()
    {
        plugin_instance().Call("destroy");
    }
    

    
    // force a provider by name
    public static void debug_set_forced_provider_name(string provider)
    {
        // The provider name is passed unchanged; debug_clear_forced_provider_name undoes it.
        plugin_instance().Call("debug_set_forced_provider_name_incentivized", provider);
    }

    public static void debug_clear_forced_provider_name()
    {
        plugin_instance().Call("debug_clear_forced_provider_name_incentivized");
    }
}
