/*
 * Shows an advisor gacha spin for sale. refresh resets the normal, maxed-out, sale and timer
 * displays, picks the currency icon and whether the button is available, and then calls
 * set_price_text. set_price_text sets the price label and may override those choices for
 * maxed-out, token, time-based or discounted spins. A purchase tap goes either to the
 * insufficient-currency popup or to confirm_purchase, and both paths end in the inherited
 * purchase.
 */
using UnityEngine;

public class WidgetProductAdvisorGachaSpin : WidgetProductBase
{
    [SerializeField]
    private WidgetPlayerResource m_widget_player_resource = null;

    [SerializeField]
    private GameObject[] m_icons_price_soft = null;

    [SerializeField]
    private GameObject m_icon_price_premium = null;

    [SerializeField]
    private GameObject m_display_normal = null;

    [SerializeField]
    private GameObject m_display_maxed_out = null;

    [SerializeField]
    private GameObject m_display_timer = null;

    [SerializeField]
    private UILabel m_label_percent_off = null;

    /// <summary>
    /// Maps the product's tier to the tracking source that is passed to popups. Any tier other than
    /// the three listed reports Untracked.
    /// </summary>
    override
    public UIShowSource UIShowSource
    {
        get
        {
            switch(Product.TierType)
            {
                case TierType.Bronze: return UIShowSource.WidgetProductAdvisorGachaSpinBronze;
                case TierType.Silver: return UIShowSource.WidgetProductAdvisorGachaSpinSilver;
                case TierType.Gold: return UIShowSource.WidgetProductAdvisorGachaSpinGold;

                default: return UIShowSource.Untracked;
            }
        }
    }

    /// <summary>
    /// This is null when the populated data is not a ProductAdvisorGachaSpin, because the cast uses
    /// as.
    /// </summary>
    public ProductAdvisorGachaSpin Product
    {
        get { return Data as ProductAdvisorGachaSpin; }
    }

    override
    public bool is_product_valid(ProductBase product)
    {
        return (product is ProductAdvisorGachaSpin);
    }

    override
    public void refresh()
    {
        // base.refresh already runs the set_price_text override once, before the displays below
        // are reset. The call at the end of this method applies the price text again against the
        // state set here.
        base.refresh();

        if (Product == null)
        {
            NGUITools.SetActive(gameObject, false);
            return;
        }

        NGUITools.SetActive(m_display_maxed_out, false);
        NGUITools.SetActive(m_display_normal, true);
        NGUITools.SetActive(m_display_sale, false);
        NGUITools.SetActive(m_display_timer, false);
        NGUITools.SetActive(m_button_purchase, true);

        // The price is recomputed before anything reads Product.Price, so the icons, the
        // availability and the label below all use the current amount.
        Product.update_price();
        m_widget_player_resource.change_player_resource_type(Product.Price.PlayerResourceType);

        // Index i is cast to LineageType, so the serialized icon array must follow that enum's
        // order. An icon is active only when the price currency is that lineage's soft currency,
        // and null slots are skipped.
        for (int i = 0; i < m_icons_price_soft.Length; ++i)
        {
            if(m_icons_price_soft[i] != null)
            {
                m_icons_price_soft[i].SetActive(Product.Price.PlayerResourceType == KingdomManager.CURRENCY_SOFT[(LineageType)i]);
            }
        }

        if (m_icon_price_premium != null)
        {
            m_icon_price_premium.SetActive(Product.Price.PlayerResourceType == PlayerResourceType.CurrencyPremium);
        }

        // A premium-priced spin keeps the button available even without funds, so a tap still
        // reaches on_purchase_click and its insufficient-currency popup. Other currencies require
        // the player to hold the amount.
        m_button_purchase.IsAvailable = true;

        if (Product.Price.PlayerResourceType != PlayerResourceType.CurrencyPremium)
        {
            m_button_purchase.IsAvailable = PlayerResourceManager.has_amount(Product.Price);
            NGUITools.SetActive(m_display_maxed_out, Product.Price.Amount >= 1e308);
        }

        // If every advisor of this tier is maxed, the maxed-out display is forced on whatever the
        // currency, and set_price_text then disables the button and blanks the price.
        if(AdvisorManager.is_every_advisor_maxed(Product.TierType) == true)
        {
            NGUITools.SetActive(m_display_maxed_out, true);
        }

        set_price_text();
    }

    override
    public void on_purchase_click()
    {
        if(PlayerResourceManager.has_amount(Product.Price))
        {
            confirm_purchase(Product.Price);
        }
        else
        {
            PopupManager.show<PopupNotEnoughCurrencyPremium>(Product.Price, UIShowSource);
            // The static callback is set right after show, so it points at this widget's purchase
            // when the popup later invokes it.
            PopupNotEnoughCurrencyPremium.Callback = purchase;
        }
    }

    override
    protected void confirm_purchase(PlayerResourceDelta price)
    {
        // Non-premium prices skip the confirmation and purchase at once.
        if (price.PlayerResourceType != PlayerResourceType.CurrencyPremium)
        {
            purchase();
            return;
        }

        // Gold spins are described as three spins and other tiers as one. For example, a Gold
        // price formats DESCRIPTION_CONFIRM_ADVISOR_SPIN with 3 and the price string.
        int spin_amount = (Product.TierType == TierType.Gold) ? 3 : 1;
        string description = Localization.Format("DESCRIPTION_CONFIRM_ADVISOR_SPIN", spin_amount, StringDefinitions.build_string(price));

        PopupManager.show<PopupConfirmationPremium>(Localization.Get("TITLE_CONFIRM_ADVISOR_SPIN"), description, UIShowSource);
        PopupConfirmationPremium.OnConfirm = purchase;
    }

    override
    protected void set_price_text()
    {
        base.set_price_text();

        // States are checked in priority order: maxed-out, then token currency, then time-based,
        // then sale. Each earlier branch returns, so a later state never overrides it.
        if (Product == null || m_display_maxed_out.activeSelf == true)
        {
            m_button_purchase.IsAvailable = false;
            UIHelper.set_value(m_label_price, string.Empty);
            return;
        }

        UIHelper.set_value(m_label_price, Product.Price.Amount);

        if(m_widget_player_resource == null)
        {
            return;
        }

        // The resource widget is shown only for token gacha currency. In that case the spin is
        // labelled free and the button is made available.
        bool is_token_gacha = PlayerResourceManager.is_token_gacha(Product.Price.PlayerResourceType);
        NGUITools.SetActive(m_widget_player_resource, is_token_gacha);

        if (is_token_gacha == true)
        {
            m_button_purchase.IsAvailable = true;
            UIHelper.set_loc(m_label_price, "LABEL_FREE");
            return;
        }

        if (Product.IsTimeBased == true)
        {
            // While the timer is running, the timer display replaces the normal one and the button
            // is unavailable. At 0 seconds the normal display returns and the button is available;
            // both states are labelled free.
            NGUITools.SetActive(m_display_timer, Product.SecondsRemaining > 0);
            NGUITools.SetActive(m_display_normal, m_display_timer.activeSelf == false);
            m_button_purchase.IsAvailable = (m_display_normal.activeSelf == true);
            UIHelper.set_loc(m_label_price, "LABEL_FREE");
            return;
        }
        
        if(m_display_sale == null)
        {
            return;
        }

        // A discount of zero or less leaves the normal price shown.
        double sale = AdvisorGachaSale.get_percent_off(Product.TierType);

        if (sale <= 0)
        {
            return;
        }

        // A sale replaces the purchase button with the sale display, which shows the default
        // price, the sale price and a rounded-up percentage. For example, a sale of 0.255 gives
        // Ceiling(25.5) = 26.
        NGUITools.SetActive(m_display_sale, true);
        NGUITools.SetActive(m_button_purchase, false);

        UIHelper.set_value(m_label_price_default, AdvisorGachaSale.get_default_price(Product.TierType));
        UIHelper.set_value(m_label_price_sale, Product.Price.Amount);
        UIHelper.set_loc(m_label_percent_off, "LABEL_PERCENT_OFF", (System.Math.Ceiling(sale * 100)).ToString("N0"));
    }
}
