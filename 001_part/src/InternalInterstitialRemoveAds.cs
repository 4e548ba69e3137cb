using System;
using System.Diagnostics;
using UnityEngine;

/// <summary>
/// Sells ad removal. Shown only to players who have bought no IAP, who have interstitials enabled,
/// and who pass both level gates.
/// </summary>
public class InternalInterstitialRemoveAds : InternalInterstitialPopupBase
{
    // Consts ___________________________________________
    #region Consts

    private const string SAVE_KEY_TIME_CAN_SHOW = "InternalInterstitialRemoveAds::TimeCanShow";

    #endregion // Consts

    // Variables________________________________________
    #region Variables

    private static ProductIAPCurrencyPremium s_product = null;

    #endregion // Variables

    // Properties_______________________________________
    #region Properties

    public static double TimeCanShow { get { return SaveSystem.get_double(SAVE_KEY_TIME_CAN_SHOW, 0); } set { SaveSystem.set_double(SAVE_KEY_TIME_CAN_SHOW, value); } }
    /// <summary>
    /// Clamped at zero, so an unset saved time allows showing.
    /// </summary>
    public static double SecondsUntilCanShow { get { return Math.Max(0, InternalInterstitialRemoveAds.TimeCanShow - Main.CurrentTime); } }
    /// <summary>
    /// Identifier comes from the shared enum cache.
    /// </summary>
    public override string Identifier { get { return EnumCache.INTERNAL_INTERSTITIAL_TYPE[InternalInterstitialType.PopupRemoveAds]; } }

    #endregion // Properties

    // Methods__________________________________________
    #region Methods

    [Conditional("DEBUG"), Conditional("UNITY_EDITOR")]
    public static void debug_show_early(double seconds, bool ignore_conditions = false)
    {
        // Sets the cooldown only; the purchase, A/B and level checks still apply.
        InternalInterstitialRemoveAds.TimeCanShow = Main.CurrentTime + seconds;
        // Fills s_product so show can be reached straight from debug.
        InternalInterstitialRemoveAds.assign_product();
    }
    /// <summary>
    /// Resolves the product once from the active lineage's A/B variant. A non-null result is never
    /// refreshed, even if the lineage changes.
    /// </summary>
    private static void assign_product()
    {
        // A null lookup is retried on the next call.
        if (InternalInterstitialRemoveAds.s_product == null)
        {
            // get current variant
            string variant_str = GameHelperTycoon.get_string(ABVariables.REMOVE_ADS_PACK, KingdomManager.ActiveLineage);

            // get product
            InternalInterstitialRemoveAds.s_product = ProductManager.get_product(ProductIAPCurrencyPremium.get_product_vairant(variant_str));
        }
    }
    /// <summary>
    /// Both level gates must pass; the higher of the two A/B levels is the real minimum.
    /// </summary>
    public override bool can_show()
    {
        // does our super say we cant show?
        if (!base.can_show()) { return false; }

        // if we dont have a connection who cares
        if (!NetworkStateManager.isConnected) { return false; }

        // if user own remove ads, dont show
        if (ProductManager.HasPurchasedProductIAP) { return false; }

        // is the feature enabled?
        if (!ABVariables.INTERSTITIALS_ENABLED.Value) { return false; }

        // is our level too low
        if (PlayerManager.Level < ABVariables.REMOVE_ADS_REQUIRED_LEVEL.Value) { return false; }

        // is our level too low for external interstitials?
        if (PlayerManager.Level < ABVariables.INTERSTITIALS_REQUIRED_LEVEL_EXTERNAL.Value) { return false; }

        // if our save data says we cant show then dont show
        if (InternalInterstitialRemoveAds.SecondsUntilCanShow > 0) { return false; }

        // is our product missing?
        InternalInterstitialRemoveAds.assign_product();
        // Blocks the popup when no product resolved, since show passes s_product directly.
        if (InternalInterstitialRemoveAds.s_product == null) { return false; }

        // yay
        return true;
    }
    /// <summary>
    /// Relies on can_show or the debug hook having filled s_product.
    /// </summary>
    public override void show(string placement_alias, string placement_id)
    {
        // register callbacks
        WidgetProductIAP.on_purchase_click_event += this.on_purchase_click_listener;
        // The shared dismiss event is filtered by popup type in the listener.
        PopupBase.on_popup_dismiss_event += this.on_popup_dismiss_listener;

        // show ui
        PopupManager.show<PopupRemoveAds>(InternalInterstitialRemoveAds.s_product, UIShowSource.InternalInterstitial);

        // set the time we can show
        InternalInterstitialRemoveAds.TimeCanShow = (Main.CurrentTime + ABVariables.REMOVE_ADS_INTERSTITIAL_COOLDOWN.Value);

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
    /// Only PopupRemoveAds ends this interstitial.
    /// </summary>
    private void on_popup_dismiss_listener(PopupBase popup)
    {
        // early out
        if (!(popup is PopupRemoveAds)) { return; }

        // deregister the callback
        WidgetProductIAP.on_purchase_click_event -= this.on_purchase_click_listener;
        // Removed here because the purchase click may never have happened.
        PopupBase.on_popup_dismiss_event -= this.on_popup_dismiss_listener;

        // log close
        this.dismiss();
    }

    #endregion // Listeners

    #endregion // Methods
}
