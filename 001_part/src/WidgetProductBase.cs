/*
 * Shared base for shop product widgets. populate casts the data to ProductBase, sets the badge
 * displays and the parent UI, then calls refresh, which redraws the title, bonus, price and
 * lineage. Subclasses override refresh, set_price_text, confirm_purchase and purchase. The
 * purchase flows in the subclasses of this document end in purchase, which locks the button for
 * five seconds and finalizes the sale with m_product_source.
 */
using UnityEngine;

public abstract class WidgetProductBase : WidgetScrollable
{
    [SerializeField]
    protected Transform m_widget_attach = null;

    [SerializeField]
    protected GameObject m_display_advisor_perk = null;

    [SerializeField]
    protected GameObject m_display_best_deal = null;

    [SerializeField]
    protected GameObject m_display_most_popular = null;

    [SerializeField]
    protected GameObject m_display_sale = null;

    [SerializeField]
    protected UILabel m_label_amount = null;

    [SerializeField]
    protected UILabel m_label_bonus = null;

    [SerializeField]
    protected UILabel m_label_price = null;

    [SerializeField]
    protected UILabel m_label_price_default = null;

    [SerializeField]
    protected UILabel m_label_price_sale = null;

    [SerializeField]
    protected UILabel m_label_title = null;

    [SerializeField]
    protected UIButton m_button_purchase = null;

    [SerializeField]
    protected WidgetLineageDisplay m_widget_lineage_display = null;

    [SerializeField]
    protected WidgetFeatureInfo m_widget_probability = null;

    /// <summary>
    /// Passed to finalize_purchase; subclasses compare it with the source reported by purchase
    /// events.
    /// </summary>
    [SerializeField]
    protected ProductSource m_product_source = ProductSource.Invalid;

    /// <summary>
    /// Set in populate to the nearest UIBase among this widget's parents.
    /// </summary>
    protected UIBase m_parent_ui = null;
    private ProductBase m_data = null;

    /// <summary>
    /// Tracking source passed to popups; subclasses override it per tier or variant.
    /// </summary>
    virtual public UIShowSource UIShowSource
    {
        get { return UIShowSource.Untracked; }
    }

    override
    public ISortable Data
    {
        get { return m_data; }
    }

    public UnityEngine.Transform TransformPurchase
    {
        get { return m_button_purchase.transform; }
    }

    public UnityEngine.Transform TransformWidgetAttach
    {
        get { return m_widget_attach; }
    }
    
    public void on_probability_click()
    {
        m_widget_probability.set_info(get_probability_info());
    }

    override
    public void populate(object data)
    {
        m_data = data as ProductBase;

        // Non-product data hides the whole widget and leaves m_data null, so refresh then returns
        // early and draws nothing.
        if (m_data == null)
        {
            NGUITools.SetActive(gameObject, false);
            return;
        }
        
        NGUITools.SetActive(gameObject, true);
        NGUITools.SetActive(m_display_best_deal, m_data.IsBestDeal);
        NGUITools.SetActive(m_display_most_popular, m_data.IsPopular);
        NGUITools.SetActive(m_widget_probability, ABVariables.FEATURE_INFO_PROBABILITY.Value);
        UIHelper.attach_widget(m_data.WidgetID, m_widget_attach);

        m_parent_ui = NGUITools.FindInParents<UIBase>(gameObject);

        refresh();
    }

    override
    public void refresh()
    {
        // Coroutines on this component are stopped on every refresh, even when there is no data.
        StopAllCoroutines();

        if (m_data == null)
        {
            return;
        }

        // The product refreshes its own state first, so the name, bonus and price read current
        // values.
        m_data.refresh();

        if (m_button_purchase != null)
        {
            // The button starts out available; set_price_text and subclass refresh code may turn
            // it off afterwards.
            m_button_purchase.IsAvailable = true;
        }

        UIHelper.set_value(m_label_title, m_data.DisplayName);
        UIHelper.set_value(m_label_bonus, m_data.DisplayBonus);
        
        set_price_text();

        if (m_widget_lineage_display == null)
        {
            return;
        }

        if (m_data.LineageType == LineageType.Invalid)
        {
            m_widget_lineage_display.hide();
        }
        else
        {
            m_widget_lineage_display.show(m_data.LineageType);
        }
    }

    virtual protected void confirm_purchase(PlayerResourceDelta price)
    {
        // Default confirmation: it names the product and its price, and purchase runs only if the
        // popup's OnConfirm fires.
        string description = Localization.Format("DESCRIPTION_CONFIRM_PURCHASE", m_data.DisplayName, StringDefinitions.build_string(price));

        PopupManager.show<PopupConfirmationPremium>(Localization.Get("TITLE_PURCHASE"), description, UIShowSource);
        PopupConfirmationPremium.OnConfirm = purchase;
    }

    virtual protected string get_probability_info(bool hide_zero_weights = true)
    {
        return string.Empty;
    }

    /// <summary>
    /// Disables the purchase button for 5 seconds, then re-enables it and sets WasAvailable. The
    /// purchase itself is finalized immediately with this widget's product source.
    /// </summary>
    virtual protected void purchase()
    {
        if(m_button_purchase != null)
        {
            m_button_purchase.IsAvailable = false;

            GameHelper.wait_to_call(this, () =>
            {
                m_button_purchase.IsAvailable = true;
                m_button_purchase.WasAvailable = true;
            },
            5.0f);
        }

        m_data.finalize_purchase(m_product_source);
    }

    virtual protected void set_price_text()
    {
        // Only ProductStandard data gets a price here; other products leave the label to subclass
        // overrides.
        ProductStandard product_standard = m_data as ProductStandard;

        if (product_standard == null)
        {
            return;
        }

        // N0 rounds to a whole number with the current culture's group separators, so 1234.6 shows
        // as 1,235 under en-US.
        UIHelper.set_value(m_label_price, product_standard.Price.Amount.ToString("N0"));
        NGUITools.SetActive(m_display_advisor_perk, product_standard.IsAffectedByAdvisorPerk);
    }

    virtual protected void Awake()
    {
        if (m_widget_lineage_display == null)
        {
            // When none is assigned, falls back to the first WidgetLineageDisplay among the
            // children, inactive ones included.
            m_widget_lineage_display = GetComponentInChildren<WidgetLineageDisplay>(true);
        }
    }
    
    /// <summary>
    /// Subclasses report whether they can display the given product.
    /// </summary>
    abstract public bool is_product_valid(ProductBase product);
    abstract public void on_purchase_click();
}
