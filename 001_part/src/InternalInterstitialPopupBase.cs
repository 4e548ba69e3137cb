using System;



/// <summary>
/// Rules shared by every popup interstitial: one global cooldown across all of them, plus screen,
/// tutorial, popup and level checks.
/// </summary>
public abstract class InternalInterstitialPopupBase : InternalInterstitial
{
    /// <summary>
    /// A single saved key for all subclasses, so showing any popup interstitial delays all the
    /// others.
    /// </summary>
    private const string SAVE_KEY_TIME_LAST_SHOWN = "InternalInterstitialPopupBase::TimeLastShown";

    /// <summary>
    /// Getter/Setter the time last interstitial shown
    /// </summary>
    public static double TimeLastShown
    {
        get { 
            return SaveSystem.get_double(SAVE_KEY_TIME_LAST_SHOWN, 0);
        }
        private set { 
            SaveSystem.set_double(SAVE_KEY_TIME_LAST_SHOWN, value);
        }
    }

    /// <summary>
    /// Getter the seconds since last interstitial shown
    /// </summary>
    public static double SecondsSinceLastShown
    {
        get
        {
            return Math.Max(0, Main.CurrentTime - TimeLastShown);
        }
    }

    #region Debug Methods
    //------------------------------------------------------------------------------
    // Skip popup interstitial cooldown
    //------------------------------------------------------------------------------
    [System.Diagnostics.Conditional("UNITY_EDITOR"), System.Diagnostics.Conditional("DEBUG")]
    public static void debug_skip_popup_interstitial_cooldown()
    {
        // Moves the last show back by exactly one cooldown, so the shared check passes at once.
        TimeLastShown = Main.CurrentTime - ABVariables.INTERSTITIALS_COOLDOWN_POPUP.Value;
    }

    //-------------------------------------------------
    [System.Diagnostics.Conditional("DEBUG"), System.Diagnostics.Conditional("UNITY_EDITOR")]
    protected static void debug_try_show<T>(bool ignore_conditions) where T : InternalInterstitialPopupBase, new() 
    {
        T interstitial = new T();
        // With ignore_conditions set, the popup is shown even when can_show returns false.
        if (!interstitial.can_show() && !ignore_conditions)
        {
            return;
        }
        interstitial.show(string.Empty, string.Empty);
    }
    #endregion

    /// @override
    public override bool can_show()
    {
        if (Main.IsPaused)
        {
            return false;
        }

        if (ScreenManager.IsInstantiating)
        {
            return false;
        }

        //To make sure we don't show any interstitial popup when there's another popup on the screen
        if(PopupManager.is_any_active(false))
        {
            return false;
        }

        //To make sure we don't show any interstitial popup when there's a tutorial popup
        if (TutorialManager.is_any_active())
        {
            return false;
        }

        if (!ScreenManager.is_active<ScreenMap>())
        {
            return false;
        }

        if(UIManager.IsWebRedirectActive)
        {
            return false;
        }

        // The base class checks its conditions in order and returns false at the first one that
        // fails.
        if (PlayerManager.Level < ABVariables.INTERSTITIALS_REQUIRED_LEVEL_INTERNAL.Value)
            return false;

        // sanity check for last show time.
        if (TimeLastShown > Main.CurrentTime)
            TimeLastShown = Main.CurrentTime;

        // seconds from last popup interstitial show
        if (SecondsSinceLastShown < ABVariables.INTERSTITIALS_COOLDOWN_POPUP.Value)
            return false;

        return true;
    }

    /// @override
    public override void show(string placement_alias, string placement_id)
    {
        base.show(placement_alias, placement_id);
        // Recorded after the base show, and it starts the shared cooldown for every popup
        // interstitial.
        TimeLastShown = Main.CurrentTime;
    }
}
