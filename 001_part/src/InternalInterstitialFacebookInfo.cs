using System;



/// <summary>
/// Invites players who are not logged in to Facebook to log in, at most every four hours.
/// </summary>
public class InternalInterstitialFacebookInfo : InternalInterstitialPopupBase
{
    private const string SAVE_KEY_TIME_CAN_SHOW = "InternalInterstitialFacebookInfo::TimeCanShow";
    /// <summary>
    /// 14400 seconds = 4 hours; fixed here rather than taken from an A/B variable like most other
    /// offers.
    /// </summary>
    private const double INTERSTITIAL_COOLDOWN = 14400;

    /// @override
    public override string Identifier
    {
        get { return EnumCache.INTERNAL_INTERSTITIAL_TYPE[InternalInterstitialType.PopupFacebookInfo]; }
    }

    /// <summary>
    /// Getter/Setter the time "linking" interstitial can show
    /// </summary>
    public static double TimeCanShow
    {
        get { 
            return SaveSystem.get_double(SAVE_KEY_TIME_CAN_SHOW, 0);
        }
        set { 
            SaveSystem.set_double(SAVE_KEY_TIME_CAN_SHOW, value);
        }
    }

    /// <summary>
    /// Time until the "linking" interstitual can show
    /// </summary>
    /// <value>The time until can show.</value>
    public static double SecondsUntilCanShow
    {
        get
        {
            return Math.Max(0, TimeCanShow - Main.CurrentTime);
        }
    }

    #region Debug Methods
    //-------------------------------------------------
    // Adds seconds to the current time can show time
    // This allow to skip the cooldown
    //-------------------------------------------------
    [System.Diagnostics.Conditional("DEBUG"), System.Diagnostics.Conditional("UNITY_EDITOR")]
    public static void debug_show_early(double seconds, bool ignore_conditions=false)
    {
        TimeCanShow = Main.CurrentTime + seconds;
    }
    #endregion

    /// <summary>
    /// Determines if this popup can show
    /// </summary>
    /// <returns><c>true</c> if can show; otherwise, <c>false</c>.</returns>
    public override bool can_show()
    {
        if (!base.can_show())
        {
            return false;
        }

        if (!NetworkStateManager.isConnected)
        {
            return false;
        }

        // Already logged-in players never get the invitation.
        if (GCFacebookManager.Instance.IsLoggedIn)
        {
            return false;   // user is logged in to facebook
        }

        if (SecondsUntilCanShow > 0)
            return false;

        return true;
    }

    /// <summary>
    /// Shows this popup
    /// </summary>
    public override void show(string placement_alias, string placement_id)
    {
        // A login attempt counts as the click, whether or not login succeeds.
        GCFacebookManager.on_login_attempt_event += on_login_attempt_listener;
        PopupBase.on_popup_dismiss_event += on_popup_dismiss_listener;
        PopupManager.show<PopupFacebookInfo>(UIShowSource.InternalInterstitial);

        // With the fixed cooldown, a show at time 1000 blocks this popup until time 15400.
        TimeCanShow = Main.CurrentTime + INTERSTITIAL_COOLDOWN;

        base.show(placement_alias, placement_id);
    }

    /// <summary>
    /// Handles login attempt
    /// </summary>
    private void on_login_attempt_listener()
    {
        GCFacebookManager.on_login_attempt_event -= on_login_attempt_listener;
        on_click("LoginButton");
    }

    /// <summary>
    /// Handles popup closed
    /// </summary>
    /// <param name="popup">Popup.</param>
    private void on_popup_dismiss_listener(PopupBase popup)
    {
        // Dismissals of other popups are ignored.
        if(!(popup is PopupFacebookInfo))
        {
            return;
        }

        GCFacebookManager.on_login_attempt_event -= on_login_attempt_listener;
        PopupBase.on_popup_dismiss_event -= on_popup_dismiss_listener;
        dismiss();
    }
}
