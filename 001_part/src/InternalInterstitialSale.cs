using System;
using System.Diagnostics;

/// <summary>
/// Sale popup. The product is set from outside through Product, and the cooldown is drawn at random
/// by AdManager.
/// </summary>
public class InternalInterstitialSale : InternalInterstitialPopupBase
{
    // Consts ___________________________________________
    #region Consts

    private const string SAVE_KEY_TIME_CAN_SHOW = "InternalInterstitialSale::TimeCanShow";

    #endregion // Consts

    // Properties_______________________________________
    #region Properties

    public static ProductIAPCurrencyPremium Product { get; set; }
    /// <summary>
    /// Stored as an absolute time; the key is global, not per lineage.
    /// </summary>
    public static double TimeCanShow { get { return SaveSystem.get_double(SAVE_KEY_TIME_CAN_SHOW, 0); } set { SaveSystem.set_double(SAVE_KEY_TIME_CAN_SHOW, value); } }
    /// <summary>
    /// Clamped at zero.
    /// </summary>
    public static double SecondsUntilCanShow { get { return Math.Max(0, InternalInterstitialSale.TimeCanShow - Main.CurrentTime); } }
    /// <summary>
    /// Identifier comes from the shared enum cache.
    /// </summary>
    public override string Identifier { get { return EnumCache.INTERNAL_INTERSTITIAL_TYPE[InternalInterstitialType.PopupSale]; } }

    #endregion // Properties

    // Methods__________________________________________
    #region Methods

    [Conditional("DEBUG"), Conditional("UNITY_EDITOR")]
    public static void debug_show_early(ProductIAPCurrencyPremium.Variant variant, double seconds, bool ignore_conditions = false)
    {
        // The debug hook sets both the time and the product, because can_show never checks
        // Product.
        InternalInterstitialSale.TimeCanShow = Main.CurrentTime + seconds;
        // Overwrites any product set elsewhere.
        InternalInterstitialSale.Product = ProductManager.get_product(variant);
    }
    /// <summary>
    /// Requires at least one unlocked advisor. Product is not checked here.
    /// </summary>
    public override bool can_show()
    {
        // does our super say we cant show?
        if (!base.can_show()) { return false; }

        // if we dont have a connection who cares
        if (!NetworkStateManager.isConnected) { return false; }

        // if we dont have any advisors then dont show
        if (AdvisorManager.NumAdvisorsUnlocked == 0) { return false; }

        // if our save data says we cant show then dont show
        if (InternalInterstitialSale.SecondsUntilCanShow > 0) { return false; }

        // yay
        return true;
    }
    /// <summary>
    /// Passes whatever Product holds, which can be null if it was never set.
    /// </summary>
    public override void show(string placement_alias, string placement_id)
    {
        // register callbacks
        WidgetProductIAP.on_purchase_click_event += this.on_purchase_click_listener;
        // The shared dismiss event is filtered by popup type in the listener.
        PopupBase.on_popup_dismiss_event += this.on_popup_dismiss_listener;

        // show ui
        PopupManager.show<PopupInterstitialSale>(InternalInterstitialSale.Product, UIShowSource.InternalInterstitial);

        // set the time we can show
        InternalInterstitialSale.TimeCanShow = (Main.CurrentTime + AdManager.get_random_interstitial_cooldown());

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
    /// Only PopupInterstitialSale ends this interstitial.
    /// </summary>
    private void on_popup_dismiss_listener(PopupBase popup)
    {
        // early out
        if (!(popup is PopupInterstitialSale)) { return; }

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
