using System;
using System.Collections.Generic;
using System.Diagnostics;

/// <summary>
/// Offers a purchasable pack near the end of a profit boost, with the same per-lineage 30 minute
/// trigger and 4 hour cooldown as the plain profit boost popup.
/// </summary>
public class InternalInterstitialProfitBoostProduct : InternalInterstitialPopupBase
{
    // Consts ___________________________________________
    #region Consts

    private const double INTERSTITIAL_COOLDOWN = 14400; // 4 Hours the delay in seconds before this interstitial becomes available after being shown once
    /// <summary>
    /// A boost with 1800 or fewer seconds remaining qualifies. Seconds remaining are read for the
    /// active lineage only.
    /// </summary>
    private const double INTERSTITIAL_TRIGGER = 1800; // 30 minutes before the profit boost ends we trigger the interstitial
    /// <summary>
    /// Keys differ from InternalInterstitialProfitBoost, so the two popups keep separate cooldowns
    /// for the same lineage.
    /// </summary>
    private static readonly Dictionary<LineageType, string> SAVE_KEY_TIME_CAN_SHOW = new Dictionary<LineageType, string>
    {
        { LineageType.Invalid, string.Empty },
        { LineageType.Earth, "InternalInterstitialProfitBoostProduct::TimeCanShowEarth" },
        { LineageType.Space, "InternalInterstitialProfitBoostProduct::TimeCanShowSpace" },
        { LineageType.Jungle, "InternalInterstitialProfitBoostProduct::TimeCanShowJungle" },
    };

    #endregion // Consts

    /// <summary>
    /// Built once from the A/B string of the lineage that was active the first time, then reused
    /// even after the lineage changes.
    /// </summary>
    private static List<ProductIAPCurrencyPremium> s_products = null;
    /// <summary>
    /// Chosen again on every assign_product call, so the current price tier is used even though the
    /// list is cached.
    /// </summary>
    private static ProductIAPCurrencyPremium s_product = null;

    // Properties_______________________________________
    #region Properties

    public static double TimeCanShow { get { return SaveSystem.get_double(SAVE_KEY_TIME_CAN_SHOW[KingdomManager.ActiveLineage], 0); } set { SaveSystem.set_double(SAVE_KEY_TIME_CAN_SHOW[KingdomManager.ActiveLineage], value); } }
    public static double SecondsUntilCanShow { get { return Math.Max(0, InternalInterstitialProfitBoostProduct.TimeCanShow - Main.CurrentTime); } }
    public override string Identifier { get { return EnumCache.INTERNAL_INTERSTITIAL_TYPE[InternalInterstitialType.PopupProfitBoostProduct]; } }

    #endregion // Properties

    // Methods__________________________________________
    #region Methods

    [Conditional("DEBUG"), Conditional("UNITY_EDITOR")]
    public static void debug_show_early(double seconds, bool ignore_conditions = false)
    {
        // Sets the cooldown for the active lineage only.
        InternalInterstitialProfitBoostProduct.TimeCanShow = Main.CurrentTime + seconds;
        // Fills s_product so show has something to pass to the popup without going through
        // can_show first.
        InternalInterstitialProfitBoostProduct.assign_product();
    }
    /// <summary>
    /// Fills s_products on first use, then picks the item matching the ProductTier.Zero price tier.
    /// s_product is left null when nothing matches.
    /// </summary>
    private static void assign_product()
    {
        // Cache check; the A/B list is parsed only the first time.
        if (InternalInterstitialProfitBoostProduct.s_products == null)
        {
            // get all the products
            ABVariableString ab_variable = GameHelperTycoon.get_abv_string(ABVariables.PROFIT_BOOST_INTERSTITIAL_PRODUCT_PACKS, KingdomManager.ActiveLineage);
            // Parsed from the A/B value, which can differ per lineage.
            InternalInterstitialProfitBoostProduct.s_products = ProductManager.build_list_product_iap_currency_premium(ab_variable.Value);
        }

        // assign single product
        PriceTier price_tier = ProductManager.get_price_tier(ProductTier.Zero);
        // May be null when no product fits the tier; can_show tests for that.
        InternalInterstitialProfitBoostProduct.s_product = ProductIAPCurrencyPremium.get_product(InternalInterstitialProfitBoostProduct.s_products, price_tier);
    }
    /// <summary>
    /// The checks run cheapest first; the product lookup comes last so the list is built only when
    /// every other condition passes.
    /// </summary>
    public override bool can_show()
    {
        // does our super say we cant show?
        if (!base.can_show()) { return false; }

        // if we dont have a connection who cares
        if (!NetworkStateManager.isConnected) { return false; }

        // are we not within 30 minutes?
        if (ProfitBoostManager.get_seconds_remaining(KingdomManager.ActiveLineage) > INTERSTITIAL_TRIGGER) { return false; }

        // if our save data says we cant show then dont show
        if (InternalInterstitialProfitBoostProduct.SecondsUntilCanShow > 0) { return false; }

        // is our product missing?
        InternalInterstitialProfitBoostProduct.assign_product();
        // Blocks the popup when no product fits, since show hands s_product straight to the popup.
        if (InternalInterstitialProfitBoostProduct.s_product == null) { return false; }

        // yay
        return true;
    }
    /// <summary>
    /// Expects can_show to have returned true just before, because s_product is only set there or
    /// in the debug hook.
    /// </summary>
    public override void show(string placement_alias, string placement_id)
    {
        // register callbacks
        WidgetProductIAP.on_purchase_click_event += this.on_purchase_click_listener;
        // The shared dismiss event fires for all popups; the listener filters it.
        PopupBase.on_popup_dismiss_event += this.on_popup_dismiss_listener;

        // show ui
        PopupManager.show<PopupProfitBoostProduct>(InternalInterstitialProfitBoostProduct.s_product, UIShowSource.InternalInterstitial);

        // set the time we can show
        InternalInterstitialProfitBoostProduct.TimeCanShow = (Main.CurrentTime + INTERSTITIAL_COOLDOWN);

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
    /// Purchase clicks are not filtered by popup type, so any WidgetProductIAP click while
    /// subscribed counts as a click here.
    /// </summary>
    private void on_popup_dismiss_listener(PopupBase popup)
    {
        // early out
        if (!(popup is PopupProfitBoostProduct)) { return; }

        // deregister the callback
        WidgetProductIAP.on_purchase_click_event -= this.on_purchase_click_listener;
        PopupBase.on_popup_dismiss_event -= this.on_popup_dismiss_listener;

        // log close
        this.dismiss();
    }

    #endregion // Listeners

    #endregion // Methods
}
