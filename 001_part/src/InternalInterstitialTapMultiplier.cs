using System;
using System.Diagnostics;

/// <summary>
/// Tap multiplier offer. Needs the A/B feature flag, at least level 5, and a Midas tier below the
/// maximum.
/// </summary>
public class InternalInterstitialTapMultiplier : InternalInterstitialPopupBase
{
    // Consts ___________________________________________
    #region Consts

    private const string SAVE_KEY_TIME_CAN_SHOW = "InternalInterstitialTapMultiplier::TimeCanShow";

    #endregion // Consts

    // Properties_______________________________________
    #region Properties

    public static double TimeCanShow { get { return SaveSystem.get_double(SAVE_KEY_TIME_CAN_SHOW, 0); } set { SaveSystem.set_double(SAVE_KEY_TIME_CAN_SHOW, value); } }
    /// <summary>
    /// Clamped at zero.
    /// </summary>
    public static double SecondsUntilCanShow { get { return Math.Max(0, InternalInterstitialTapMultiplier.TimeCanShow - Main.CurrentTime); } }
    /// <summary>
    /// Identifier comes from the shared enum cache.
    /// </summary>
    public override string Identifier { get { return EnumCache.INTERNAL_INTERSTITIAL_TYPE[InternalInterstitialType.PopupTapMultiplier]; } }

    #endregion // Properties

    // Methods__________________________________________
    #region Methods

    [Conditional("DEBUG"), Conditional("UNITY_EDITOR")]
    public static void debug_show_early(double seconds, bool ignore_conditions = false)
    {
        // Sets the cooldown only; the feature, level and tier checks still apply.
        InternalInterstitialTapMultiplier.TimeCanShow = Main.CurrentTime + seconds;
    }
    /// <summary>
    /// The level floor of 5 is fixed in code here, unlike the other popups, which read theirs from
    /// A/B values.
    /// </summary>
    public override bool can_show()
    {
        // does our super say we cant show?
        if (!base.can_show()) { return false; }

        // is the tap multiplier feature enabled?
        if (!ABVariables.SHOP_TEMPORARY_MULTIPLIERS_ENABLED.Value) { return false; }

        // is our level low?
        if (PlayerManager.Level < 5) { return false; }

        // if we already got our max tap multiplier then get out if here now
        if (TapManager.MidasTierCurrent >= TapManager.MidasTierMax) { return false; }

        // if our save data says we cant show then dont show
        if (InternalInterstitialTapMultiplier.SecondsUntilCanShow > 0) { return false; }

        // yay
        return true;
    }
    /// <summary>
    /// The cooldown is read from an A/B int and counted in seconds.
    /// </summary>
    public override void show(string placement_alias, string placement_id)
    {
        // register callbacks
        PopupTapMultiplier.on_purchase_click_event += this.on_purchase_click_listener;
        // The shared dismiss event is filtered by popup type in the listener.
        PopupBase.on_popup_dismiss_event += this.on_popup_dismiss_listener;

        // show ui
        PopupManager.show<PopupTapMultiplier>(UIShowSource.InternalInterstitial);

        // set the time we can show
        InternalInterstitialTapMultiplier.TimeCanShow = (Main.CurrentTime + ABVariables.MIDAS_TAP_POPUP_COOLDOWN.Value);

        // super
        base.show(placement_alias, placement_id);
    }

    // Listeners_________________________________________
    #region Listeners

    private void on_purchase_click_listener()
    {
        // deregister the callback
        PopupTapMultiplier.on_purchase_click_event -= this.on_purchase_click_listener;

        // log click
        base.on_click("PurchaseButton");
    }
    /// <summary>
    /// Only PopupTapMultiplier ends this interstitial.
    /// </summary>
    private void on_popup_dismiss_listener(PopupBase popup)
    {
        // early out
        if (!(popup is PopupTapMultiplier)) { return; }

        // deregister the callback
        PopupTapMultiplier.on_purchase_click_event -= this.on_purchase_click_listener;
        // Removed here, whether or not a purchase click happened.
        PopupBase.on_popup_dismiss_event -= this.on_popup_dismiss_listener;

        // log close
        this.dismiss();
    }

    #endregion // Listeners

    #endregion // Methods
}
