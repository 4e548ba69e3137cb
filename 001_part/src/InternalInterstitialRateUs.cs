using System;
using System.Diagnostics;

/// <summary>
/// Asks for a rating after a minimum session count, limited by a saved view count and an A/B
/// cooldown. This cooldown key is global, not per lineage.
/// </summary>
public class InternalInterstitialRateUs : InternalInterstitialPopupBase
{
    // Consts ___________________________________________
    #region Consts

    private const string SAVE_KEY_TIME_CAN_SHOW = "InternalInterstitialRateUs::TimeCanShow";
    /// <summary>
    /// Read and written as-is; the {0} placeholder is never formatted, so a single counter is
    /// stored under this literal key.
    /// </summary>
    private const string SAVE_KEY_VIEW_COUNT = "PopupRateUs::ViewCount{0}";

    #endregion // Consts

    // Variables________________________________________
    #region Variables

    public static string LastPlacementAlias { get; private set; }

    #endregion // Variables

    // Properties_______________________________________
    #region Properties

    public static double TimeCanShow { get { return SaveSystem.get_double(SAVE_KEY_TIME_CAN_SHOW, 0); } set { SaveSystem.set_double(SAVE_KEY_TIME_CAN_SHOW, value); } }
    /// <summary>
    /// The setter is private; only show and the rate click listener change the count.
    /// </summary>
    public static int ViewCount { get { return SaveSystem.get_int(SAVE_KEY_VIEW_COUNT, 0); } private set { SaveSystem.set_int(SAVE_KEY_VIEW_COUNT, value); } }
    /// <summary>
    /// Clamped at zero, so a past or unset time allows showing.
    /// </summary>
    public static double SecondsUntilCanShow { get { return Math.Max(0, InternalInterstitialRateUs.TimeCanShow - Main.CurrentTime); } }
    /// <summary>
    /// Identifier comes from the shared enum cache, keeping log names in one place.
    /// </summary>
    public override string Identifier { get { return EnumCache.INTERNAL_INTERSTITIAL_TYPE[InternalInterstitialType.PopupRateUs]; } }

    #endregion // Properties

    // Methods__________________________________________
    #region Methods

    [Conditional("UNITY_EDITOR"), Conditional("DEBUG")]
    public static void debug_show_early(double seconds, bool ignore_conditions = false)
    {
        // Shifts only the cooldown; the session and max view checks still apply.
        InternalInterstitialRateUs.TimeCanShow = Main.CurrentTime + seconds;
    }
    /// <summary>
    /// Runs the cooldown check before the A/B session and view checks.
    /// </summary>
    public override bool can_show()
    {
        // does our super say we cant show?
        if (!base.can_show()) { return false; }

        // if we dont have a connection who cares
        if (!NetworkStateManager.isConnected) { return false; }

        // if our save data says we cant show then dont show
        if (InternalInterstitialRateUs.SecondsUntilCanShow > 0) { return false; }

        // check the player's session
        if (Main.Session < ABVariables.RATE_US_SESSION_REQUIREMENT.Value) { return false; }

        // check the max views setting
        if (InternalInterstitialRateUs.ViewCount >= ABVariables.RATE_US_MAX_VIEWS.Value) { return false; }

        // yay
        return true;
    }
    /// <summary>
    /// Counts a view when the popup is shown, not when it is dismissed.
    /// </summary>
    public override void show(string placement_alias, string placement_id)
    {
        // register callbacks
        PopupBase.on_popup_dismiss_event += this.on_popup_dismiss_listener;
        // Decline, feedback and rate each unsubscribe only themselves, so more than one button can
        // log a click in a single showing until the popup closes.
        PopupRateUs.on_decline_click_event += this.on_rate_us_decline_click_listener;
        // Unsubscribed by its own handler or by the dismiss listener.
        PopupRateUs.on_feedback_click_event += this.on_rate_us_feedback_click_listener;
        // Unsubscribed by its own handler or by the dismiss listener.
        PopupRateUs.on_rate_click_event += this.on_rate_us_rate_click_listener;

        // show ui
        PopupManager.show<PopupRateUs>(UIShowSource.InternalInterstitial);

        // log this popup
        InternalInterstitialRateUs.ViewCount++;

        // save the placement alias
        InternalInterstitialRateUs.LastPlacementAlias = placement_alias;

        // set the time we can show
        InternalInterstitialRateUs.TimeCanShow = (Main.CurrentTime + ABVariables.RATE_US_POPUP_COOLDOWN.Value);

        // super
        base.show(placement_alias, placement_id);
    }

    // Listeners_________________________________________
    #region Listeners

    private void on_rate_us_decline_click_listener()
    {
        // deregister the callback
        PopupRateUs.on_decline_click_event -= this.on_rate_us_decline_click_listener;

        // log click
        base.on_click("DeclineButton");
    }
    /// <summary>
    /// Logs the click only; it does not touch the view count, so the popup may still show again.
    /// </summary>
    private void on_rate_us_feedback_click_listener()
    {
        // deregister the callback
        PopupRateUs.on_feedback_click_event -= this.on_rate_us_feedback_click_listener;

        // log click
        base.on_click("FeedbackButton");
    }
    /// <summary>
    /// Rating sets the view count to the A/B maximum, so can_show returns false from then on unless
    /// that maximum is raised.
    /// </summary>
    private void on_rate_us_rate_click_listener()
    {
        // make sure this dont show again after this session for this second scheduled interstitial as well as the first regular interstitial
        InternalInterstitialRateUs.ViewCount = ABVariables.RATE_US_MAX_VIEWS.Value;

        // deregister the callback
        PopupRateUs.on_rate_click_event -= this.on_rate_us_rate_click_listener;

        // log click
        base.on_click("RateButton");
    }
    /// <summary>
    /// Ends the interstitial only for PopupRateUs and removes all four handlers.
    /// </summary>
    private void on_popup_dismiss_listener(PopupBase popup)
    {
        // early out
        if (!(popup is PopupRateUs)) { return; }

        // deregister the callback
        PopupBase.on_popup_dismiss_event -= this.on_popup_dismiss_listener;
        // Removing a handler that was already removed is a no-op for C# events, so clicked buttons
        // are fine here.
        PopupRateUs.on_decline_click_event -= this.on_rate_us_decline_click_listener;
        // Same removal as above; a no-op if feedback was already clicked.
        PopupRateUs.on_feedback_click_event -= this.on_rate_us_feedback_click_listener;
        // Same removal as above; a no-op if rate was already clicked.
        PopupRateUs.on_rate_click_event -= this.on_rate_us_rate_click_listener;

        // log close
        this.dismiss();
    }

    #endregion // Listeners

    #endregion // Methods
}
