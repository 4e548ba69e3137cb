/*
 * Routes Facebook Audience Network interstitials through GCFacebookANInterstitial. initialize
 * stores the name under which the interstitial ID is registered. Each request then looks up
 * "<name>_<placement_id>" and falls back to the ID stored under the name itself. Show and cache do
 * nothing until initialize has run. initialize sets that flag even when no interstitial ID is
 * configured, leaving the name empty. has_cached and create_platform_interstitial are not gated.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Facebook audience network ad wrapper
/// developers.facebook.com/docs/audience-network/unity
/// </summary>
public sealed class FacebookANAdapter: AdWrapperBase, IInterstitial
{
    // flag to determine initialization
    private bool m_initialized;

    // default placement name when no placement ID is found
    private string m_interstitial_default_placement=string.Empty;

    #region IInterstitial Implementation

    void IInterstitial.show(string placement_alias, string placement_id)
    {
        if(!m_initialized)
            return;

        // Unlike AdMobAdapter, the fallback ID is looked up by name on every call rather than read
        // from a fixed property.
        var provider_id = AppIDs.get_string_id(m_interstitial_default_placement);

        // For example, with name "X" and placement "menu", a registered "X_menu" wins; otherwise
        // the ID under "X" is used.
        if( AppIDs.has_string_id(m_interstitial_default_placement+"_"+placement_id) )
        {
            provider_id = AppIDs.get_string_id(m_interstitial_default_placement+"_"+placement_id);
        }

        var table = new Dictionary<string, object>();

        table["GC_PLACEMENT_ALIAS"] = placement_alias;
        table["GC_PLACEMENT_ID"] = placement_id;
        table["GC_PROVIDER_NAME"] = get_identity();
        table["GC_PROVIDER_ID"] = provider_id;

        GCFacebookANInterstitial.request_interstitial(table, false);
    }

    void IInterstitial.cache(string placement_alias, string placement_id)
    {
        if(!m_initialized)
            return;

        var provider_id = AppIDs.get_string_id(m_interstitial_default_placement);

        // check for specific placement IDs
        if( AppIDs.has_string_id(m_interstitial_default_placement+"_"+placement_id) )
        {
            provider_id = AppIDs.get_string_id(m_interstitial_default_placement+"_"+placement_id);
        }

        var table = new Dictionary<string, object>();

        table["GC_PLACEMENT_ALIAS"] = placement_alias;
        table["GC_PLACEMENT_ID"] = placement_id;
        table["GC_PROVIDER_NAME"] = get_identity();
        table["GC_PROVIDER_ID"] = provider_id;

        GCFacebookANInterstitial.request_interstitial(table, true);
    }

    bool IInterstitial.has_cached(string placement_id)
    {
        var provider_id = AppIDs.get_string_id(m_interstitial_default_placement);

        if( AppIDs.has_string_id(m_interstitial_default_placement+"_"+placement_id) )
        {
            provider_id = AppIDs.get_string_id(m_interstitial_default_placement+"_"+placement_id);
        }

        // Queries by provider ID, not placement ID, to match what cache sent.
        return GCFacebookANInterstitial.has_cached_interstitial(provider_id);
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
        return "FacebookAN";
    }

    public override void initialize(string callback_handler)
    {
        // The handler and default name are set only when the ID is configured; no SDK init call is
        // made here.
        if(AppIDs.has_string_id(ValidAppIDs.FacebookAudienceNetworkInterstitialID))
        {
            GCFacebookANInterstitial.set_callback_handler(callback_handler);
            m_interstitial_default_placement = AppIDs.get_app_id_name_by_enum(ValidAppIDs.FacebookAudienceNetworkInterstitialID);
        }

        // Set unconditionally, so show and cache proceed even when no interstitial ID exists.
        m_initialized = true;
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

    public override void create_platform_incentivized(System.Collections.Generic.Dictionary<string, object> value_table)
    {
    }

    public override void create_platform_interstitial(System.Collections.Generic.Dictionary<string, object> value_table)
    {
        // Same lookup as show, but the result is written into the caller's table. A missing
        // GC_PLACEMENT_ID key throws.
        var provider_id = string.Empty;

        // check for specific placement IDs
        if( AppIDs.has_string_id(m_interstitial_default_placement+"_"+value_table["GC_PLACEMENT_ID"]) )
        {
            provider_id = AppIDs.get_string_id(m_interstitial_default_placement+"_"+value_table["GC_PLACEMENT_ID"].ToString());
        }
        else
        {
            provider_id = AppIDs.get_string_id(m_interstitial_default_placement);
        }

        value_table["GC_PROVIDER_ID"] = provider_id;

        GCFacebookANInterstitial.create_platform_interstitial(value_table);
        
    }
    #endregion
}
