/*
 * Static facade over GCMoPubIncentivizedAndroid for incentivized ads. Unlike the other request
 * wrappers, it takes the alias and ID as separate strings rather than a table. Its request puts
 * the cache flag first while the Android layer takes it last. The debug pair sets and clears a
 * forced provider name.
 */
using UnityEngine;

public class GCMoPubIncentivized
{    
    public static void set_callback_handler(string target)
    {
        GCMoPubIncentivizedAndroid.set_callback_handler(target);
    }

    public static void init()
    {
        GCMoPubIncentivizedAndroid.init();
    }

    public static void request_incentivized(bool cache, string placement_alias, string placement_id)
    {
        // Arguments are reordered; for example, request_incentivized(true, "a", "p") becomes
        // request_incentivized("a", "p", true).
        GCMoPubIncentivizedAndroid.request_incentivized(placement_alias, placement_id, cache);
    }

    public static bool has_cached_incentivized(string placement_id)
    {
        return GCMoPubIncentivizedAndroid.has_cached_incentivized(placement_id);
    }

    public static void unpaused()
    {
        GCMoPubIncentivizedAndroid.unpaused();
    }

    public static void stop()
    {
        GCMoPubIncentivizedAndroid.stop();
    }

    public static void destroy()
    {
        GCMoPubIncentivizedAndroid.destroy();
    }


    // force a provider by name
    public static void debug_set_forced_provider_name(string provider)
    {
        GCMoPubIncentivizedAndroid.debug_set_forced_provider_name(provider);
    }

    /// <summary>
    /// Undoes debug_set_forced_provider_name.
    /// </summary>
    public static void debug_clear_forced_provider_name()
    {
        GCMoPubIncentivizedAndroid.debug_clear_forced_provider_name();
    }
}
