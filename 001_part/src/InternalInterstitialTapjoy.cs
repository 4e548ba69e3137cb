using System;
using System.Diagnostics;

/// <summary>
/// Tapjoy offer popup, gated only by connection and a random cooldown.
/// </summary>
public class InternalInterstitialTapjoy : InternalInterstitialPopupBase
{
    // Consts ___________________________________________
    #region Consts

    private const string SAVE_KEY_TIME_CAN_SHOW = "InternalInterstitialTapjoy::TimeCanShow";

    #endregion // Consts

    // Properties_______________________________________
    #region Properties

    public static double TimeCanShow { get { return SaveSystem.get_double(SAVE_KEY_TIME_CAN_SHOW, 0); } set { SaveSystem.set_double(SAVE_KEY_TIME_CAN_SHOW, value); } }
    /// <summary>
    /// Clamped at zero.
    /// </summary>
    public static double SecondsUntilCanShow { get { return Math.Max(0, InternalInterstitialTapjoy.TimeCanShow - Main.CurrentTime); } }
    /// <summary>
    /// Identifier comes from the shared enum cache.
    /// </summary>
    public override string Identifier { get { return EnumCache.INTERNAL_INTERSTITIAL_TYPE[InternalInterstitialType.PopupTapjoy]; } }

    #endregion // Properties

    // Methods__________________________________________
    #region Methods

    [Conditional("DEBUG"), Conditional("UNITY_EDITOR")]
    public static void debug_show_early(double seconds, bool ignore_conditions = false)
    {
        // Sets the cooldown only; the connection check still applies.
        InternalInterstitialTapjoy.TimeCanShow = Main.CurrentTime + seconds;
    }
    /// <summary>
    /// Has no level gate, unlike the reward vault.
    /// </summary>
    public override bool can_show()
    {
        // does our super say we cant show?
        if (!base.can_show()) { return false; }

        // if we dont have a connection who cares
        if (!NetworkStateManager.isConnected) { return false; }

        // if our save data says we cant show then dont show
        if (InternalInterstitialTapjoy.SecondsUntilCanShow > 0) { return false; }

        // yay
        return true;
    }
    /// <summary>
    /// The cooldown is drawn at random by AdManager each time the popup is shown.
    /// </summary>
    public override void show(string placement_alias, string placement_id)
    {
        // register callbacks
        UIBase.on_tapjoy_clicked_event += this.on_tapjoy_clicked_listener;
        // The shared dismiss event is filtered by popup type in the listener.
        PopupBase.on_popup_dismiss_event += this.on_popup_dismiss_listener;

        // show ui
        PopupManager.show<PopupInterstitialTapjoy>(UIShowSource.InternalInterstitial);

        // set the time we can show
        InternalInterstitialTapjoy.TimeCanShow = (Main.CurrentTime + AdManager.get_random_interstitial_cooldown());

        // super
        base.show(placement_alias, placement_id);
    }

    // Listeners_________________________________________
    #region Listeners

    private void on_tapjoy_clicked_listener(UIBase ui_base)
    {
        // deregister the callback
        UIBase.on_tapjoy_clicked_event -= this.on_tapjoy_clicked_listener;

        // log click
        base.on_click("PurchaseButton");
    }
    /// <summary>
    /// The Tapjoy click listener does not check its sender, so any UIBase Tapjoy click while
    /// subscribed is logged here.
    /// </summary>
    private void on_popup_dismiss_listener(PopupBase popup)
    {
        // early out
        if (!(popup is PopupInterstitialTapjoy)) { return; }

        // deregister the callback
        UIBase.on_tapjoy_clicked_event -= this.on_tapjoy_clicked_listener;
        // Removed here, whether or not a click happened.
        PopupBase.on_popup_dismiss_event -= this.on_popup_dismiss_listener;

        // log close
        this.dismiss();
    }

    #endregion // Listeners

    #endregion // Methods
}
