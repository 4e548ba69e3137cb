/*
 * Routes AppLovin interstitial and incentivized ads through GCAppLovin. Show and cache build a
 * table holding the alias, the placement ID and the provider name, with no provider ID. They pass
 * false to show or true to preload. A static flag set by initialize gates these four requests and
 * is shared by all instances, so nothing is sent before some instance has initialized. Lifecycle
 * hooks, shutdown, test mode and banner creation do nothing.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// AppLovin ad wrapper.
/// </summary>
public sealed class AppLovinAdapter : AdWrapperBase, IIncentivized, IInterstitial
{
    /// <summary>
    /// Static, so one initialize serves every instance; nothing shown resets it, and shutdown
    /// leaves it set.
    /// </summary>
    private static bool s_initialized = false;

    #region IIncentivized Implementation
    void IIncentivized.show(string placement_alias, string placement_id)
    {
        if(!s_initialized)
            return;

        var table = new Dictionary<string, object>();

        table["GC_PLACEMENT_ALIAS"] = placement_alias;
        table["GC_PLACEMENT_ID"] = placement_id;
        table["GC_PROVIDER_NAME"] = get_identity();


        // False means show now; cache sends the same table with true.
        GCAppLovin.request_incentivized(table, false);        
    }

    void IIncentivized.cache(string placement_alias, string placement_id)
    {
        if(!s_initialized)
            return;

        var table = new Dictionary<string, object>();

        table["GC_PLACEMENT_ALIAS"] = placement_alias;
        table["GC_PLACEMENT_ID"] = placement_id;
        table["GC_PROVIDER_NAME"] = get_identity();

        GCAppLovin.request_incentivized(table, true);
    }

    bool IIncentivized.has_cached(string placement_id)
    {
        // placement_id is not passed on, so the plugin answers for incentivized ads as a whole;
        // this query is not gated on s_initialized.
        return GCAppLovin.has_cached_incentivized();
    }
    
    void IIncentivized.on_pause()
    {
    }

    void IIncentivized.on_unpause()
    {
    }

    void IIncentivized.on_quit()
    {
    }
    #endregion

    #region IInterstitial Implementation
    void IInterstitial.show(string placement_alias, string placement_id)
    {
        if(!s_initialized)
            return;

        var table = new Dictionary<string, object>();

        table["GC_PLACEMENT_ALIAS"] = placement_alias;
        table["GC_PLACEMENT_ID"] = placement_id;
        table["GC_PROVIDER_NAME"] = get_identity();

        GCAppLovin.request_interstitial(table, false);
        
    }

    void IInterstitial.cache(string placement_alias, string placement_id)
    {
        if(!s_initialized)
            return;

        var table = new Dictionary<string, object>();

        table["GC_PLACEMENT_ALIAS"] = placement_alias;
        table["GC_PLACEMENT_ID"] = placement_id;
        table["GC_PROVIDER_NAME"] = get_identity();

        GCAppLovin.request_interstitial(table, true);
    }

    bool IInterstitial.has_cached(string placement_id)
    {
        // Like the incentivized query, this ignores placement_id and runs even before initialize.
        return GCAppLovin.has_cached_interstitial();
    }
    
    void IInterstitial.on_pause()
    {
    }

    void IInterstitial.on_unpause()
    {
    }

    void IInterstitial.on_quit()
    {
    }
    #endregion

    #region Public API
    public override string get_identity()
    {
        return "AppLovin";
    }

    public override void initialize(string callback_handler)
    {
        // The handler is set before init. GCAppLovin.init reaches the plugin only once, so a
        // repeat call just sets the handler again.
        GCAppLovin.set_callback_handler(callback_handler);

        GCAppLovin.init();
        s_initialized = true;
    }

    public override void shutdown()
    {        
    }

    public override void enable_test_mode()
    {
    }



    public override void create_platform_banner(System.Collections.Generic.Dictionary<string, object> value_table)
    {
    }

    public override void create_platform_interstitial(System.Collections.Generic.Dictionary<string, object> value_table)
    {
        GCAppLovin.create_platform_interstitial(value_table);
    }

    public override void create_platform_incentivized(System.Collections.Generic.Dictionary<string, object> value_table)
    {
        // The table is forwarded unchanged, with no provider ID added, unlike ChartboostAdapter.
        GCAppLovin.create_platform_incentivized(value_table);
    }
    #endregion
}
