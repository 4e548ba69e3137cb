/*
 * Decides when to offer a premium-currency pack as an internal interstitial after the player has
 * collected lucky events, and shows it. can_show chains the base popup checks, the network check,
 * this type's saved cooldown and a count of collected lucky events. Only after those pass does
 * assign_product pick the product into the static s_product. show then passes s_product to the
 * popup, so it relies on a prior can_show or debug_show_early. The purchase and dismiss handlers
 * stay attached only while the popup is open.
 */
using System;
using System.Collections.Generic;



public class InternalInterstitialAdvisorProductLuckyEvent : InternalInterstitialPopupBase
{
    /// <summary>
    /// Persisted key for the next allowed show time.
    /// </summary>
    private const string SAVE_KEY_TIME_CAN_SHOW = "InternalInterstitialAdvisorProductLuckyEvent::TimeCanShow";

    /// <summary>
    /// Built on first use from the pack list in ABVariables and then kept for the process, so later
    /// changes to that variable are not picked up.
    /// </summary>
    private static List<ProductIAPCurrencyPremium>   s_products = null;
    private static ProductIAPCurrencyPremium         s_product;

    public override string Identifier
    {
        get { return EnumCache.INTERNAL_INTERSTITIAL_TYPE[InternalInterstitialType.PopupAdvisorProductLuckyEvent]; }
    }

    /// <summary>
    /// Getter/Setter the time kingdom product can show
    /// </summary>
    public static double TimeCanShow
    {
        get { 
            return SaveSystem.get_double(SAVE_KEY_TIME_CAN_SHOW, 0);
        }
        set { 
            SaveSystem.set_double(SAVE_KEY_TIME_CAN_SHOW, value);
        }
    }

    /// <summary>
    /// Time until the kingdom product can show
    /// </summary>
    /// <value>The seconds until can show.</value>
    public static double SecondsUntilCanShow
    {
        get
        {
            return Math.Max(0, TimeCanShow - Main.CurrentTime);
        }
    }

    #region Debug Methods
    //-------------------------------------------------
    // Adds seconds to the current time can show time
    // This allow to skip the cooldown
    //-------------------------------------------------
    [System.Diagnostics.Conditional("DEBUG"), System.Diagnostics.Conditional("UNITY_EDITOR")]
    public static void debug_show_early(double seconds, bool ignore_conditions=false)
    {
        TimeCanShow = Main.CurrentTime + seconds;
        // Conditional attributes drop calls to this method unless DEBUG or UNITY_EDITOR is
        // defined; the product is reassigned so a forced show has one.
        assign_product();
    }
    #endregion

    private static void assign_product()
    {
        if (s_products == null)
        {
          s_products = ProductManager.build_list_product_iap_currency_premium(ABVariables.ADVISOR_PRODUCT_LUCKY_EVENT_PACKS.Value);
        }

        // The tier is looked up fresh on each call, while the candidate list stays cached.
        var price_tier = ProductManager.get_price_tier(ProductTier.Zero);
        // Selects from the cached list the product matching the tier-zero price tier; the result
        // is null when none matches.
        s_product = ProductIAPCurrencyPremium.get_product(s_products, price_tier);
    }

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

        if (SecondsUntilCanShow > 0)
            return false;

        // Requires at least one lucky event collected in the active lineage before the pack is
        // offered.
        if (Statistics.get_num_lucky_events_collected(KingdomManager.ActiveLineage) == 0)
            return false;

        assign_product();

        // A null product means no pack in the list matched the price tier, so nothing is offered.
        if (s_product == null)
        {
          return false;
        }

        return true;
    }

    public override void show(string placement_alias, string placement_id)
    {
        WidgetProductIAP.on_purchase_click_event += on_purchase_click_listener;
        PopupBase.on_popup_dismiss_event += on_popup_dismiss_listener;
        // Shows the product chosen by the preceding can_show.
        PopupManager.show<PopupAdvisorProductLuckyEvent>(s_product, UIShowSource.InternalInterstitial);

        // For example, current time 5000 with a cooldown value of 1800 sets TimeCanShow to 6800.
        TimeCanShow = Main.CurrentTime + ABVariables.ADVISOR_PRODUCT_LUCKY_EVENT_INTERSTITIAL_COOLDOWN.Value;

        base.show(placement_alias, placement_id);
    }

    /// <summary>
    /// Handles purchase click of the widget
    /// </summary>
    /// <param name="widget">Widget.</param>
    private void on_purchase_click_listener(WidgetProductIAP widget)
    {
        WidgetProductIAP.on_purchase_click_event -= on_purchase_click_listener;
        on_click("PurchaseButton");
    }

    /// <summary>
    /// Handles popup dismiss
    /// </summary>
    private void on_popup_dismiss_listener(PopupBase popup)
    {
        // The static dismiss event fires for every popup, so only this popup type ends the
        // interstitial.
        if(!(popup is PopupAdvisorProductLuckyEvent))
        {
            return;
        }

        WidgetProductIAP.on_purchase_click_event -= on_purchase_click_listener;
        PopupBase.on_popup_dismiss_event -= on_popup_dismiss_listener;
        dismiss();
    }
}
