/*
 * Routes the ad system's banner calls to GCMoPubBanner, while its interstitial members do nothing
 * and report no cached ad. Outside the editor, initialize stores this instance in a static field,
 * records whether a banner id is configured and initializes the banner only in that case. The
 * static set_mopub_banner_override reaches the adapter through that field to switch the banner on
 * with another id, so it depends on initialize having run on a device.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public sealed class MoPubAdapter : AdWrapperBase, IBanner, IInterstitial
{
    #region IInterstitial
    void IInterstitial.show(string placement_alias, string placement_id)
    {}

    void IInterstitial.cache(string placement_alias, string placement_id)
    {}

    bool IInterstitial.has_cached(string placement_id)
    {
        return false;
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

    #region IBanner
    /// <summary>
    /// Returns false without creating anything in the editor or when NetworkStateManager reports no
    /// connection. params_in is not used.
    /// </summary>
    bool IBanner.enable(int refresh_frequency_in_sec, AdSystemBannerPosition position, string params_in)
    {
        if (Application.isEditor)
        {
            return false;
        }

        if (NetworkStateManager.isConnected == false)
        {
            return false;
        }

        GCMoPubBanner.create_banner(refresh_frequency_in_sec, position);

        return true;
    }

    void IBanner.disable()
    {
        GCMoPubBanner.destroy_banner();
    }

    void IBanner.show()
    {
        GCMoPubBanner.show_banner();
    }

    void IBanner.hide()
    {
        GCMoPubBanner.hide_banner();
    }

    void IBanner.next()
    {
        GCMoPubBanner.refresh_banner();
    }
    #endregion

    public override string get_identity()
    {
        return "MoPub";
    }

    public override void initialize(string callback_handler)
    {
        

        if (Application.isEditor)
        {
            return;
        }

        // Stays null in the editor, where set_mopub_banner_override would then throw a
        // NullReferenceException.
        s_instance = this;

        m_banner_available             = AppIDs.has_string_id(ValidAppIDs.MoPubBannerID);

        GCMoPubBanner.set_callback_handler(callback_handler);

        if (m_banner_available)
        {
            GCMoPubBanner.init(AppIDs.MoPubBannerID);
        }
        else
        {}
    }

    public override void shutdown()
    {
        // Disables the banner only when a banner id was found at initialize or an override was
        // set.
        if (m_banner_available)
        {
            (this as IBanner).disable();
        }       
    }

    public override void enable_test_mode()
    {
    }

    public override void create_platform_banner(Dictionary<string, object> value_table)
    { }
    public override void create_platform_interstitial(Dictionary<string, object> value_table)
    { }

	#region API FUNCTIONS
	public static void set_mopub_interstitial_override(string interstitial_id)
	{

	}

	public static void set_mopub_banner_override(string banner_id)
	{
        // Availability is set first so that a later shutdown also calls disable for the banner set
        // up from this override id.
        s_instance.m_banner_available = true;
		GCMoPubBanner.init(banner_id);
	}
	#endregion

	#region Fields
	public MoPubAdapter(){}
	static MoPubAdapter s_instance = null;

	bool m_banner_available = false;
    #endregion
}
