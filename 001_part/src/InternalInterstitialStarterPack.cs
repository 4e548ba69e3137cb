using System;
using System.Diagnostics;

/// <summary>
/// Starter pack promotion, shown while StarterPack reports it is available, with a fixed 4 hour
/// cooldown.
/// </summary>
public class InternalInterstitialStarterPack : InternalInterstitialPopupBase
{
    // Consts ___________________________________________
    #region Consts

    private const string SAVE_KEY_TIME_CAN_SHOW = "InternalInterstitialStarterPack::TimeCanShow";
    /// <summary>
    /// 14400 seconds is 4 hours, counted from the moment the popup is shown.
    /// </summary>
    private const double INTERSTITIAL_COOLDOWN = 14400; // 4 Hours the delay in seconds before this interstitial becomes available after being shown once

    #endregion // Consts

    // Properties_______________________________________
    #region Properties

    public static double TimeCanShow { get { return SaveSystem.get_double(SAVE_KEY_TIME_CAN_SHOW, 0); } set { SaveSystem.set_double(SAVE_KEY_TIME_CAN_SHOW, value); } }
    /// <summary>
    /// Clamped at zero.
    /// </summary>
    public static double SecondsUntilCanShow { get { return Math.Max(0, InternalInterstitialStarterPack.TimeCanShow - Main.CurrentTime); } }
    /// <summary>
    /// Identifier comes from the shared enum cache.
    /// </summary>
    public override string Identifier { get { return EnumCache.INTERNAL_INTERSTITIAL_TYPE[InternalInterstitialType.PopupStarterPack]; } }

    #endregion // Properties

    // Methods__________________________________________
    #region Methods

    [Conditional("UNITY_EDITOR"), Conditional("DEBUG")]
    public static void debug_show_early(double seconds, bool ignore_conditions = false)
    {
        // Sets the cooldown only; the availability and level checks still apply.
        InternalInterstitialStarterPack.TimeCanShow = Main.CurrentTime + seconds;
    }
    /// <summary>
    /// The availability check means the popup stops once StarterPack.IsAvailable turns false.
    /// </summary>
    public override bool can_show()
    {
        // does our super say we cant show?
        if (!base.can_show()) { return false; }

        // if we dont have a connection who cares
        if (!NetworkStateManager.isConnected) { return false; }

        // if starter pack is not available then dont show
        if (!StarterPack.IsAvailable) { return false; }

        // if our level is too low
        if (PlayerManager.Level < ABVariables.STARTER_PACK_REQUIRED_LEVEL.Value) { return false; }

        // if our save data says we cant show then dont show
        if (InternalInterstitialStarterPack.SecondsUntilCanShow > 0) { return false; }

        // yay
        return true;
    }
    /// <summary>
    /// The product comes from StarterPack, not from a field of this class.
    /// </summary>
    public override void show(string placement_alias, string placement_id)
    {
        // register callbacks
        WidgetProductIAP.on_purchase_click_event += this.on_purchase_click_listener;
        // The shared dismiss event is filtered by popup type in the listener.
        PopupBase.on_popup_dismiss_event += this.on_popup_dismiss_listener;

        // show ui
        PopupManager.show<PopupStarterPack>(StarterPack.Product, UIShowSource.InternalInterstitial);

        // set the time we can show
        InternalInterstitialStarterPack.TimeCanShow = (Main.CurrentTime + INTERSTITIAL_COOLDOWN);

        // super
        base.show(placement_alias, placement_id);
    }

    // Listeners_________________________________________
    #region Listeners

    private void on_purchase_click_listener(WidgetProductIAP widget)
    {
        // deregister the callback
        WidgetProductIAP.on_purchase_click_event -= this.on_purchase_click_listener;

        // log click
        base.on_click("PurchaseButton");
    }
    /// <summary>
    /// Only PopupStarterPack ends this interstitial.
    /// </summary>
    private void on_popup_dismiss_listener(PopupBase popup)
    {
        // early out
        if (!(popup is PopupStarterPack)) { return; }

        // deregister the callback
        WidgetProductIAP.on_purchase_click_event -= this.on_purchase_click_listener;
        // Removed here, whether or not a purchase click happened.
        PopupBase.on_popup_dismiss_event -= this.on_popup_dismiss_listener;

        // log close
        this.dismiss();
    }

    #endregion // Listeners

    #endregion // Methods
}
