/*
 * Routes Chartboost interstitial and incentivized ads through GCChartboostInterstitial and
 * GCChartboostIncentivized. Every request table reuses the placement ID as the provider ID, so no
 * ID lookup is done. initialize needs both a Chartboost ID and a signature configured. It sets the
 * callback handler on both wrappers, runs the SDK init through the interstitial wrapper only, and
 * records the instance in a static field that shutdown clears. Show and cache are not gated on
 * initialization.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Chartboost ad wrapper
/// chartboost.com/sdk/integration-for-privategame-developers/#integration-test
/// </summary>
public sealed class ChartboostAdapter : AdWrapperBase, IIncentivized, IInterstitial
{
    /// <summary>
    /// Set by initialize once both IDs are found, and cleared by shutdown.
    /// </summary>
    private static ChartboostAdapter s_instance = null;

    /// <summary>
    /// True only after the SDK init call; shutdown returns early without it.
    /// </summary>
    private bool m_initialized;

    #region IIncentivized Implementation
    void IIncentivized.show(string placement_alias, string placement_id)
    {
        var table = new Dictionary<string, object>();

        table["GC_PLACEMENT_ALIAS"] = placement_alias;
        table["GC_PLACEMENT_ID"] = placement_id;
        table["GC_PROVIDER_NAME"] = get_identity();
        // The placement ID doubles as the provider ID here and in every other request.
        table["GC_PROVIDER_ID"] = placement_id;

        GCChartboostIncentivized.request_incentivized(table, false);
    }

    void IIncentivized.cache(string placement_alias, string placement_id)
    {
        var table = new Dictionary<string, object>();

        table["GC_PLACEMENT_ALIAS"] = placement_alias;
        table["GC_PLACEMENT_ID"] = placement_id;
        table["GC_PROVIDER_NAME"] = get_identity();
        table["GC_PROVIDER_ID"] = placement_id;

        GCChartboostIncentivized.request_incentivized(table, true);
    }

    bool IIncentivized.has_cached(string placement_id)
    {
        // Keyed by placement ID, matching the GC_PROVIDER_ID that cache sent.
        return GCChartboostIncentivized.has_cached_incentivized(placement_id);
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
        var table = new Dictionary<string, object>();

        table["GC_PLACEMENT_ALIAS"] = placement_alias;
        table["GC_PLACEMENT_ID"] = placement_id;
        table["GC_PROVIDER_NAME"] = get_identity();
        table["GC_PROVIDER_ID"] = placement_id;

        GCChartboostInterstitial.request_interstitial(table, false);
        
    }

    void IInterstitial.cache(string placement_alias, string placement_id)
    {
        var table = new Dictionary<string, object>();

        table["GC_PLACEMENT_ALIAS"] = placement_alias;
        table["GC_PLACEMENT_ID"] = placement_id;
        table["GC_PROVIDER_NAME"] = get_identity();
        table["GC_PROVIDER_ID"] = placement_id;

        GCChartboostInterstitial.request_interstitial(table, true);
    }

    bool IInterstitial.has_cached(string placement_id)
    {
        return GCChartboostInterstitial.has_cached_interstitial(placement_id);
    }
    
    void IInterstitial.on_pause()
    {
    }

    void IInterstitial.on_unpause()
    {
        // Only the interstitial wrapper hears about unpause; the incentivized on_unpause is empty.
        GCChartboostInterstitial.unpaused();
    }

    void IInterstitial.on_quit()
    {
    }
    #endregion

    #region Public API
    public override string get_identity()
    {
        return "Chartboost";
    }

    public override void initialize(string callback_handler)
    {
        if(Application.isEditor)
            return;

        // If either value is missing, the adapter stays uninitialized and no handler is set.
        if(!AppIDs.has_string_id(ValidAppIDs.ChartboostID) ||
           !AppIDs.has_string_id(ValidAppIDs.ChartboostSignature))
           return;

        s_instance = this;

        GCChartboostInterstitial.set_callback_handler(callback_handler);
        GCChartboostIncentivized.set_callback_handler(callback_handler);

        // SDK logging is turned on automatically only in development builds.
        if(Debug.isDebugBuild)
            GCChartboostInterstitial.enable_sdk_logging();

        // Only the interstitial wrapper's init is called; GCChartboostIncentivized.init is not
        // called here.
        GCChartboostInterstitial.init(AppIDs.ChartboostID, AppIDs.ChartboostSignature);    
        m_initialized = true;
    }

    public override void shutdown()
    {
        if(!m_initialized)
            return;

        if (Application.isEditor)
            return;

        // Stop and destroy go through the interstitial wrapper only.
        GCChartboostInterstitial.stop();
        GCChartboostInterstitial.destroy();

        // Clearing the field means the static no longer refers to this adapter after shutdown.
        s_instance = null;
    }

    public override void enable_test_mode()
    {
        // Test mode here only turns on SDK logging, in any build type.
        GCChartboostInterstitial.enable_sdk_logging();
    }



    public override void create_platform_banner(System.Collections.Generic.Dictionary<string, object> value_table)
    {
    }

    public override void create_platform_interstitial(System.Collections.Generic.Dictionary<string, object> value_table)
    {
        // The as cast yields null if the value is not a string. A missing key throws. The result
        // is written back into the caller's dictionary.
        var provider_id = value_table["GC_PLACEMENT_ID"] as string;

        value_table["GC_PROVIDER_ID"] = provider_id;

        GCChartboostInterstitial.create_platform_interstitial(value_table);
    }

    public override void create_platform_incentivized(System.Collections.Generic.Dictionary<string, object> value_table)
    {
        // Same provider-ID copy as the interstitial case, again modifying the caller's table.
        var provider_id = value_table["GC_PLACEMENT_ID"] as string;

        value_table["GC_PROVIDER_ID"] = provider_id;

        GCChartboostIncentivized.create_platform_incentivized(value_table);
    }
    #endregion
}
