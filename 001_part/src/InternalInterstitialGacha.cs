/*
 * Shows a gacha popup tied to a premium-currency product as an internal interstitial. It is gated
 * on the base popup checks, the network check, at least one unlocked advisor and this type's
 * persisted cooldown. The product comes from the static Product property, which other code or
 * debug_show_early sets, and show hands it to the popup unchanged. While the popup is displayed
 * the instance listens for a purchase click and for the popup's dismissal. Each show restarts the
 * cooldown with a random length before the base stores the shared last-shown time.
 */
using System;



public class InternalInterstitialGacha : InternalInterstitialPopupBase
{
    #region Constants
    /// <summary>
    /// Key under which the next allowed show time is saved.
    /// </summary>
    private const string SAVE_KEY_TIME_CAN_SHOW = "InternalInterstitialGacha::TimeCanShow";
    #endregion // Constants

    #region Properties
    /// <summary>
    /// Shared static product passed to the popup; can_show does not check it.
    /// </summary>
    public static ProductIAPCurrencyPremium Product { get; set; }
    #endregion // Properties

    #region Identity
    public override string Identifier
    {
        get { return EnumCache.INTERNAL_INTERSTITIAL_TYPE[InternalInterstitialType.PopupGacha]; }
    }
    #endregion // Identity

    #region Properties
    //-------------------------------------------------
    public static double TimeCanShow
    {
        get 
        { 
            return SaveSystem.get_double(SAVE_KEY_TIME_CAN_SHOW, 0); 
        }
        set 
        { 
            SaveSystem.set_double(SAVE_KEY_TIME_CAN_SHOW, value); 
        }
    }

    //-------------------------------------------------
    public static double SecondsUntilCanShow
    {
        // Never negative: TimeCanShow 1000 at time 1400 returns 0.
        get { return Math.Max(0, TimeCanShow - Main.CurrentTime); }
    }
    #endregion // Properties

    #region Debug
    //------------------------------------------------------------------------------
    // Adds seconds to the current time can show time
    // This allow to skip the cooldown
    //------------------------------------------------------------------------------
    [System.Diagnostics.Conditional("UNITY_EDITOR"), System.Diagnostics.Conditional("DEBUG")]
    public static void debug_show_early(ProductIAPCurrencyPremium.Variant variant, double seconds, bool ignore_conditions=false)
    {
        // Calls are compiled in only with DEBUG or UNITY_EDITOR; this also swaps in the product
        // for the requested variant.
        TimeCanShow = Main.CurrentTime + seconds;
        Product = ProductManager.get_product(variant);
    }
    #endregion // Debug

    #region Methods
    //-------------------------------------------------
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

        // Requires an unlocked advisor before the gacha offer appears.
        if (AdvisorManager.NumAdvisorsUnlocked == 0)
        {
            return false;
        }

        if (SecondsUntilCanShow > 0)
            return false;

        return true;
    }

    //-------------------------------------------------
    public override void show(string placement_alias, string placement_id)
    {
        WidgetProductIAP.on_purchase_click_event += on_purchase_click_listener;
        PopupBase.on_popup_dismiss_event += on_popup_dismiss_listener;
        PopupManager.show<PopupInterstitialGacha>(Product, UIShowSource.InternalInterstitial);

        // Each show draws a new random cooldown from AdManager and adds it to the current time.
        TimeCanShow = Main.CurrentTime + AdManager.get_random_interstitial_cooldown();

        base.show(placement_alias, placement_id);
    }

    /// <summary>
    /// Handles purchase click of the widget
    /// </summary>
    /// <param name="widget">Widget.</param>
    private void on_purchase_click_listener(WidgetProductIAP widget)
    {
        // Removes itself so repeated clicks report PurchaseButton once.
        WidgetProductIAP.on_purchase_click_event -= on_purchase_click_listener;
        on_click("PurchaseButton");
    }

    //-------------------------------------------------
    private void on_popup_dismiss_listener(PopupBase popup)
    {
        if(!(popup is PopupInterstitialGacha))
        {
            return;
        }

        // Unsubscribing a handler that already removed itself is a no-op in C#.
        WidgetProductIAP.on_purchase_click_event -= on_purchase_click_listener;
        PopupBase.on_popup_dismiss_event -= on_popup_dismiss_listener;
        dismiss();
    }
    #endregion // Methods
}
