using System;
using System.Diagnostics;

/// <summary>
/// Offer wall popup; the cooldown is a fixed 86400 seconds (24 hours), not an A/B value.
/// </summary>
public class InternalInterstitialRewardVault : InternalInterstitialPopupBase
{
    // Consts ___________________________________________
    #region Consts

    private const string SAVE_KEY_TIME_CAN_SHOW = "InternalInterstitialRewardVault::TimeCanShow";

    #endregion // Consts

    // Properties_______________________________________
    #region Properties

    public static double TimeCanShow { get { return SaveSystem.get_double(SAVE_KEY_TIME_CAN_SHOW, 0); } set { SaveSystem.set_double(SAVE_KEY_TIME_CAN_SHOW, value); } }
    /// <summary>
    /// Clamped at zero, so an unset saved time allows showing.
    /// </summary>
    public static double SecondsUntilCanShow { get { return Math.Max(0, InternalInterstitialRewardVault.TimeCanShow - Main.CurrentTime); } }
    /// <summary>
    /// Identifier comes from the shared enum cache.
    /// </summary>
    public override string Identifier { get { return EnumCache.INTERNAL_INTERSTITIAL_TYPE[InternalInterstitialType.PopupRewardVault]; } }

    #endregion // Properties

    // Methods__________________________________________
    #region Methods

    [Conditional("DEBUG"), Conditional("UNITY_EDITOR")]
    public static void debug_show_early(double seconds, bool ignore_conditions = false)
    {
        // Sets the cooldown only; the level and connection checks still apply.
        InternalInterstitialRewardVault.TimeCanShow = Main.CurrentTime + seconds;
    }
    /// <summary>
    /// Gated by the level read from the TAPJOY_INTTERSTITIAL_REQUIRED_LEVEL A/B value.
    /// </summary>
    public override bool can_show()
    {
        // does our super say we cant show?
        if (!base.can_show()) { return false; }

        // if we dont have a connection who cares
        if (!NetworkStateManager.isConnected) { return false; }

        // if our level is too low
        if (PlayerManager.Level < ABVariables.OFFER_WALL_INTTERSTITIAL_REQUIRED_LEVEL.Value) { return false; }

        // if our save data says we cant show then dont show
        if (InternalInterstitialRewardVault.SecondsUntilCanShow > 0) { return false; }

        // yay
        return true;
    }
    /// <summary>
    /// Three click sources each log "OfferWallButton", and each unsubscribes only itself, so one
    /// showing can log up to three clicks.
    /// </summary>
    public override void show(string placement_alias, string placement_id)
    {
        // register callbacks
        PopupBase.on_popup_dismiss_event += this.on_popup_dismiss_listener;
        // These UIBase events are shared, so each click listener checks that the sender is a
        // PopupRewardVault.
        UIBase.on_iron_source_clicked_event += this.on_iron_source_clicked_listener;
        // Same shared-event filtering as the line above.
        UIBase.on_tapjoy_clicked_event += this.on_tapjoy_clicked_listener;
        // Same shared-event filtering as the line above.
        UIBase.on_watch_video_clicked_event += this.on_watch_video_clicked_listener;

        // show ui
        PopupManager.show<PopupRewardVault>(UIShowSource.InternalInterstitial);

        // set the time we can show
        InternalInterstitialRewardVault.TimeCanShow = (Main.CurrentTime + 86400);

        // super
        base.show(placement_alias, placement_id);
    }

    // Listeners_________________________________________
    #region Listeners

    private void on_iron_source_clicked_listener(UIBase ui)
    {
        // early out
        if (!(ui is PopupRewardVault)) { return; }

        // deregister the callback
        UIBase.on_iron_source_clicked_event -= this.on_iron_source_clicked_listener;
        
        // log click
        base.on_click("OfferWallButton");
    }
    /// <summary>
    /// Removes all four handlers. Removing one that was already removed is a no-op.
    /// </summary>
    private void on_popup_dismiss_listener(PopupBase popup)
    {
        // early out
        if (!(popup is PopupRewardVault)) { return; }

        // deregister the callback
        PopupBase.on_popup_dismiss_event -= this.on_popup_dismiss_listener;
        // Also clears click handlers that were never triggered.
        UIBase.on_iron_source_clicked_event -= this.on_iron_source_clicked_listener;
        // Clears this handler if it was never triggered.
        UIBase.on_tapjoy_clicked_event -= this.on_tapjoy_clicked_listener;
        // Clears this handler if it was never triggered.
        UIBase.on_watch_video_clicked_event -= this.on_watch_video_clicked_listener;

        // log close
        this.dismiss();
    }
    /// <summary>
    /// Logs under the same name as the other offer wall clicks.
    /// </summary>
    private void on_tapjoy_clicked_listener(UIBase ui)
    {
        // early out
        if (!(ui is PopupRewardVault)) { return; }

        // deregister the callback
        UIBase.on_tapjoy_clicked_event -= this.on_tapjoy_clicked_listener;

        // log click
        base.on_click("OfferWallButton");
    }
    /// <summary>
    /// Logs under the same name as the other offer wall clicks.
    /// </summary>
    private void on_watch_video_clicked_listener(UIBase ui)
    {
        // early out
        if (!(ui is PopupRewardVault)) { return; }

        // deregister the callback
        UIBase.on_watch_video_clicked_event -= this.on_watch_video_clicked_listener;

        // log click
        base.on_click("OfferWallButton");
    }

    #endregion // Listeners

    #endregion // Methods
}
