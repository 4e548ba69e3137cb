/*
 * Adapts AdMob banners and interstitials to the game's ad interfaces. Banner calls go straight to
 * GCAdMobBanner. Interstitial calls build a placement table and pass it to GCAdMobInterstitial.
 * initialize must run first: it records which ad kinds have an ID configured and stores the
 * default placement name. The interstitial methods join that name and a placement ID as
 * "<name>_<placement_id>" to look up a per-placement provider ID, and fall back to
 * AppIDs.AdMobInterstitialId when no such entry exists.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// AdMob banner/interstitial wrapper
/// developers.google.com/mobile-ads-sdk/docs/admob/fundamentals
/// </summary>
public sealed class AdMobAdapter : AdWrapperBase, IBanner, IInterstitial
{
    // flag to know if banners can be used
    private bool m_banners_available; 

    // flag to know if interstitials can be used -- for now, assumes existance of valid interstitials ID is enough
    private bool m_interstitials_available; 

    // default placement name when no placement ID is found
    private string m_interstitial_default_placement=string.Empty;

    // flag to determine initialization
    private bool m_initialized;
 
    /// <summary>
    /// Read only in initialize, where it is forwarded to GCAdMobBanner.use_smart_banners after the
    /// banner plugin is initialized.
    /// </summary>
    [SerializeField]
    private bool m_use_smart_banners = true;


    #region IBanner Implementation

    /// <summary>
    /// Returns false in the editor so callers see that no banner exists. On device it creates the
    /// banner with the given refresh interval and position and returns true once that call returns;
    /// params_in is not used.
    /// </summary>
    bool IBanner.enable(int refresh_frequency_in_sec, AdSystemBannerPosition position, string params_in)
    {
        if(Application.isEditor)
            return false;

        GCAdMobBanner.create_banner(refresh_frequency_in_sec, position);

        return true;
    }

    void IBanner.disable()
    {
        GCAdMobBanner.destroy_banner();
    }

    void IBanner.show()
    {
        GCAdMobBanner.show_banner();
    }

    void IBanner.hide()
    {
        GCAdMobBanner.hide_banner();
    }

    void IBanner.next()
    {
        GCAdMobBanner.refresh_banner();
    }
    #endregion

    #region IInterstitial Implementation

    void IInterstitial.show(string placement_alias, string placement_id)
    {
        // Start from the generic interstitial ID; for example, with default placement "X" and
        // placement_id "menu", a registered "X_menu" entry replaces it.
        var provider_id = AppIDs.AdMobInterstitialId;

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

        // The table is the whole request; passing false here, against true in cache, is the only
        // difference between showing and preloading.
        GCAdMobInterstitial.request_interstitial(table, false);
    }

    void IInterstitial.cache(string placement_alias, string placement_id)
    {
        var provider_id = AppIDs.AdMobInterstitialId;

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

        // Same table as show, but the true flag asks the plugin to preload rather than display.
        GCAdMobInterstitial.request_interstitial(table, true);
    }

    bool IInterstitial.has_cached(string placement_id)
    {
        var provider_id = AppIDs.AdMobInterstitialId;

        if( AppIDs.has_string_id(m_interstitial_default_placement+"_"+placement_id) )
        {
            provider_id = AppIDs.get_string_id(m_interstitial_default_placement+"_"+placement_id);
        }

        // Queries by the resolved provider ID rather than the placement ID, so the key matches the
        // GC_PROVIDER_ID sent when caching.
        return GCAdMobInterstitial.has_cached_interstitial(provider_id);
    }
    
    void IInterstitial.on_pause()
    {
    }

    void IInterstitial.on_unpause()
    {
        // Only unpause is forwarded; pause and quit need no AdMob action here.
        GCAdMobInterstitial.unpaused();
    }

    void IInterstitial.on_quit()
    {
    }
    #endregion


    #region Public API
    public override string get_identity()
    {
        return "AdMob";
    }

    public override void initialize(string callback_handler)
    {
        // Returning here leaves m_initialized false, so a later shutdown also does nothing in the
        // editor.
        if(Application.isEditor)
            return;

        // Availability depends only on whether an ID is configured, and each ad kind is set up
        // independently of the other.
        m_banners_available = AppIDs.has_string_id(ValidAppIDs.AdMobBannerID);
        m_interstitials_available = AppIDs.has_string_id(ValidAppIDs.AdMobInterstitialId);

        if(m_banners_available)
        {
            GCAdMobBanner.init(AppIDs.AdMobBannerID);
            GCAdMobBanner.set_callback_handler(callback_handler);
            GCAdMobBanner.use_smart_banners(m_use_smart_banners);
        }

        if(m_interstitials_available)
        {
            GCAdMobInterstitial.init(AppIDs.AdMobInterstitialId);
            // Until this runs the name is empty, so the per-placement lookups search for keys of
            // the form "_<placement_id>".
            m_interstitial_default_placement = AppIDs.get_app_id_name_by_enum(ValidAppIDs.AdMobInterstitialId);
            GCAdMobInterstitial.set_callback_handler(callback_handler);
        }

        // Set even when neither ad kind had an ID configured.
        m_initialized = true;
    }

    public override void shutdown()
    {
        if(!m_initialized)
            return;

        if (Application.isEditor)
            return;

        // Goes through the interface so teardown uses the same destroy call as IBanner.disable.
        if(m_banners_available)
            ((IBanner)this).disable();

        if(m_interstitials_available)
        {
            GCAdMobInterstitial.stop();
            GCAdMobInterstitial.destroy();
        }
    }

    public override void enable_test_mode()
    {
        // Only the interstitial plugin is switched to test mode; banners are not touched.
        GCAdMobInterstitial.enable_test_mode();
    }

    public override void create_platform_banner(System.Collections.Generic.Dictionary<string, object> value_table)
    {
        GCAdMobBanner.create_platform_banner(value_table);
    }

    public override void create_platform_interstitial(System.Collections.Generic.Dictionary<string, object> value_table)
    {
        // Unlike show and cache, this reads the placement from the caller's table and writes the
        // resolved provider ID back into that same dictionary. Indexing GC_PLACEMENT_ID throws
        // KeyNotFoundException if the key is absent.
        var provider_id = AppIDs.AdMobInterstitialId;

        // check for specific placement IDs
        if( AppIDs.has_string_id(m_interstitial_default_placement+"_"+value_table["GC_PLACEMENT_ID"]) )
        {
            provider_id = AppIDs.get_string_id(m_interstitial_default_placement+"_"+value_table["GC_PLACEMENT_ID"].ToString());
        }

        value_table["GC_PROVIDER_ID"] = provider_id;

        GCAdMobInterstitial.create_platform_interstitial(value_table);
        
    }
    #endregion
}
