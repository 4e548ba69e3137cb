/*
 * Decides when to offer the premium-currency pack tied to the player's highest-earning kingdom as
 * an internal interstitial, and shows it. can_show runs the shared popup checks from the base
 * class, then the network check and this type's saved cooldown, and only then calls
 * assign_product. assign_product lazily builds the kingdom-to-product table and stores the product
 * for the active lineage's top-income kingdom in the static s_product. show passes that same
 * s_product to the popup, so it relies on a preceding can_show or debug_show_early having set it.
 * While the popup is open the instance listens to static purchase and dismiss events, and it
 * removes its handlers when the popup closes.
 */
using System;
using System.Collections.Generic;



public class InternalInterstitialAdvisorProductKingdom : InternalInterstitialPopupBase
{
    /// <summary>
    /// Save-system key under which the next allowed show time persists, so the cooldown survives
    /// restarts.
    /// </summary>
    private const string SAVE_KEY_TIME_CAN_SHOW = "InternalInterstitialAdvisorProductKingdom::TimeCanShow";

    /// <summary>
    /// Maps each kingdom to a product key string; a kingdom absent from this table gets no product,
    /// which makes can_show return false.
    /// </summary>
    private static readonly Dictionary<KingdomType, string> PRODUCT_KEYS = new Dictionary<KingdomType, string>()
    {
        { KingdomType.DustValley,       "CurrencyPremiumPackTierZeroPriceZeroB" },
        { KingdomType.MotoCity,         "CurrencyPremiumPackTierZeroPriceOneB"  },
        { KingdomType.CapitalistHill,   "CurrencyPremiumPackTierZeroPriceTwoB"  },
        { KingdomType.MoneyWood,        "CurrencyPremiumPackTierZeroPriceThreeB" },
        { KingdomType.Tapan,            "CurrencyPremiumPackTierZeroPriceFourB" },
        { KingdomType.TycoonIsland,     "CurrencyPremiumPackTierZeroPriceFiveB" },
        { KingdomType.SkyForceOne,      "CurrencyPremiumPackTierZeroPriceThreeF" },
        { KingdomType.Moonwaukee,       "CurrencyPremiumPackTierZeroPriceFourF" },
        { KingdomType.Marstropolis,     "CurrencyPremiumPackTierZeroPriceFiveF" },
    };

    /// <summary>
    /// Built once per process by build_products and reused by every later assign_product call; it
    /// stays null until the first call.
    /// </summary>
    private static Dictionary<KingdomType, ProductIAPCurrencyPremium> s_products;
    /// <summary>
    /// Product chosen by the last assign_product call; it is null when the top-income kingdom has
    /// no entry.
    /// </summary>
    private static  ProductIAPCurrencyPremium    s_product;

    /// @override
    public override string Identifier
    {
        get { return EnumCache.INTERNAL_INTERSTITIAL_TYPE[InternalInterstitialType.PopupAdvisorProductKingdom]; }
    }

    /// <summary>
    /// Getter/Setter the time kingdom product can show
    /// </summary>
    public static double TimeCanShow
    {
        get { 
            // With nothing saved this yields 0, so the cooldown counts as already over.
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
            // Clamped at zero so an expired cooldown reads 0 rather than a negative number: with
            // TimeCanShow 1000 it returns 0 at current time 1200 and 100 at current time 900.
            return Math.Max(0, TimeCanShow - Main.CurrentTime);
        }
    }

    #region Debug Methods
    //-------------------------------------------------
    // Adds seconds to the current time can show time
    // This allow to skip the cooldown
    //-------------------------------------------------
    [System.Diagnostics.Conditional("UNITY_EDITOR"), System.Diagnostics.Conditional("DEBUG")]
    public static void debug_show_early(double seconds, bool ignore_conditions=false)
    {
        // Calls to this method are compiled out unless DEBUG or UNITY_EDITOR is defined; it also
        // refreshes s_product so a forced show right afterwards has a product to hand the popup.
        TimeCanShow = Main.CurrentTime + seconds;
        assign_product();
    }
    #endregion

    private static void assign_product()
    {
        if (s_products == null)
        {
            build_products();
        }

        s_product = null;

        // The lookup key is the kingdom of the active lineage with the highest income per second,
        // so the offered pack follows the player's progress.
        KingdomType max_income_kingdom_type = Statistics.get_max_income_per_second_kingdom_type(KingdomManager.ActiveLineage);
        // TryGetValue leaves s_product null when the kingdom is missing from the table.
        s_products.TryGetValue(max_income_kingdom_type, out s_product);
    }

    private static void build_products()
    {
        s_products = new Dictionary<KingdomType, ProductIAPCurrencyPremium>(PRODUCT_KEYS.Count);

        foreach (KeyValuePair<KingdomType, string> product_key in PRODUCT_KEYS)
        {
            s_products[product_key.Key] = ProductManager.get_product(ProductIAPCurrencyPremium.get_product_vairant(product_key.Value));
        }
    }

    /// @override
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

        // Checked before assign_product so the income lookup only runs once the cooldown has
        // expired.
        if (SecondsUntilCanShow > 0)
            return false;

        assign_product();

        // A null product means the top kingdom has no mapped pack, so nothing is offered.
        if (s_product == null)
        {
            return false;
        }

        return true;
    }

    /// @override
    public override void show(string placement_alias, string placement_id)
    {
        // Handlers are attached before the popup opens so a click or dismiss coming from it
        // reaches this instance.
        WidgetProductIAP.on_purchase_click_event += on_purchase_click_listener;
        PopupBase.on_popup_dismiss_event += on_popup_dismiss_listener;
        PopupManager.show<PopupAdvisorProductKingdom>(s_product, UIShowSource.InternalInterstitial);

        // Starts this type's own cooldown from the ABVariables value; for example, current time
        // 5000 with a cooldown of 3600 gives TimeCanShow 8600.
        TimeCanShow = Main.CurrentTime + ABVariables.ADVISOR_PRODUCT_KINGDOM_INTERSTITIAL_COOLDOWN.Value;

        // The base show records the shared last-shown time that gates every popup interstitial.
        base.show(placement_alias, placement_id);
    }

    /// <summary>
    /// Handles purchase click of the widget
    /// </summary>
    /// <param name="widget">Widget.</param>
    private void on_purchase_click_listener(WidgetProductIAP widget)
    {
        // Unsubscribes itself so only the first purchase click is reported per showing.
        WidgetProductIAP.on_purchase_click_event -= on_purchase_click_listener;
        on_click("PurchaseButton");
    }

    /// <summary>
    /// Handles popup dismiss
    /// </summary>
    private void on_popup_dismiss_listener(PopupBase popup)
    {
        // The dismiss event is static and fires for any popup, so dismissals of other popups are
        // ignored.
        if(!(popup is PopupAdvisorProductKingdom))
        {
            return;
        }

        // Removing the purchase handler again is harmless if it already unsubscribed itself after
        // a click.
        WidgetProductIAP.on_purchase_click_event -= on_purchase_click_listener;
        PopupBase.on_popup_dismiss_event -= on_popup_dismiss_listener;
        dismiss();
    }
}
