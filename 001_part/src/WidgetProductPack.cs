/*
 * Builds a pack product card from the product's gift whose type is Pack. It hides itself when
 * there is no product or no such gift. Otherwise it picks the starter-pack or default look, fills
 * advisor and shop sub-widgets from the gift's products, and fills resource-delta widgets from the
 * gift resources that no shop widget already covers. It then sets the placeholder, plus signs and
 * grid layout from the total gift count. refresh caches those leftover resources in
 * m_gift_player_resources, which show_gift_flyoffs later reads, so refresh must run first for any
 * flyoffs to play.
 */
using System.Collections.Generic;
using UnityEngine;

public class WidgetProductPack : WidgetProductIAP
{
    [SerializeField] private UILabel m_label_amount_raw;
    [SerializeField] private UILabel m_label_price_bubble;
    [SerializeField] private UILabel m_label_timer;

    [SerializeField] private GameObject m_display_default;
    [SerializeField] private GameObject m_display_placeholder;
    [SerializeField] private GameObject m_display_starter_pack;
    [SerializeField] private GameObject m_speech_bubble;

    [SerializeField] private UIGrid m_grid;
    [SerializeField] private GameObject[] m_display_plus_signs;

    [SerializeField] private WidgetProductInfo m_widget_product_info;
    /// <summary>
    /// Filled in order from m_gift_player_resources; resources beyond the length of this array are
    /// never shown.
    /// </summary>
    [SerializeField] private WidgetPlayerResourceDelta[] m_widget_player_resource_delta;
    /// <summary>
    /// Indexed by a running counter in refresh, so this array needs at least as many entries as the
    /// gift has non-advisor products, or the indexing throws.
    /// </summary>
    [SerializeField] private WidgetProductShop[] m_widget_product_shop;
    /// <summary>
    /// Also indexed by a running counter, so it needs one entry per advisor product in the gift.
    /// </summary>
    [SerializeField] private WidgetProductShopAdvisor[] m_widget_product_advisor;

    // Misc.
    private List<PlayerResourceDelta> m_gift_player_resources;

    //--------------------------//
    // Properties               //
    //--------------------------//
    public UILabel LabelTimer
    {
        get { return m_label_timer; }
    }


    //--------------------------//
    // Public methods           //
    //--------------------------//
    public override void refresh()
    {
        base.refresh();

        // Reset first so that show_gift_flyoffs returns 0 after any refresh that hides the card.
        m_gift_player_resources = null;

        // Do nothing if there isn't a product.
        if (Product == null)
        {
            NGUITools.SetActive(gameObject, false);
            return;
        }

        // Try to fetch the other GiftWithPurchase.
        GiftWithPurchase gift = Product.Gifts.Find(x => x.GiftWithPurchaseType == GiftWithPurchaseType.Pack);

        // Do nothing if a "GiftWithPurchase" with a GiftWithPurchaseType of "Pack" couldn't be fetched.
        if (gift == null)
        {
            NGUITools.SetActive(gameObject, false);
            return;
        }

        // Determine whether or not the product is the starter pack.
        ProductIAPCurrencyPremium product_premium = Product as ProductIAPCurrencyPremium;
        // Only premium-currency products can be starter packs; any other product type gives false.
        bool is_starter_pack = product_premium != null && product_premium.IsStarterPack;
        NGUITools.SetActive(m_display_starter_pack, is_starter_pack);
        // The default display is the fallback when the starter display is absent or was just
        // hidden, so the two are not shown together.
        NGUITools.SetActive(m_display_default, m_display_starter_pack == null || !m_display_starter_pack.activeSelf);

        // Hide every sub-widget up front so that slots unused by this gift do not keep showing
        // content from an earlier refresh.
        NGUITools.SetActive(m_widget_player_resource_delta, false);
        NGUITools.SetActive(m_widget_product_shop, false);
        NGUITools.SetActive(m_widget_product_advisor, false);

        NGUITools.SetActive(gameObject, true);

        // Update timer.
        UIHelper.set_timer(m_label_timer, is_starter_pack ? StarterPack.SecondsRemaining : ProductManager.SecondsRemainingPacks);

        UIHelper.set_value(m_label_amount_raw, Product.get_amount(PlayerResourceType.CurrencyPremium, true, true));

        int advisor_count = 0;
        // Separate write cursors into the advisor array and the shop widget array.
        int shop_count = 0;

        // Cache a list of the player resources.
        m_gift_player_resources = gift.fetch_player_resources();

        // Advisor products go to advisor widgets. Every other product goes to a shop widget, and
        // its resource type is dropped from the cached list so it is not shown twice. Example: a
        // gift holding one shop product of type A, with resources of types A and B, ends with only
        // B left for the delta widgets.
        for (int i = 0; i < gift.Products.Count; i++)
        {
            ProductShop product_shop = gift.Products[i];

            // Advisor
            if (product_shop is ProductShopAdvisor)
            {
                m_widget_product_advisor[advisor_count++].populate(product_shop as ProductShopAdvisor);
            }
            // WidgetProductShop
            else
            {
                m_widget_product_shop[shop_count++].populate(product_shop);

                // Since the player resource was found as a product shop, there is no need to populate
                // one for its correspondant widget player resource delta, so remove it.
                m_gift_player_resources.RemoveAll(x => x.PlayerResourceType == product_shop.PlayerResourceType);
            }
        }

        // Populate widget player resources with the gift.
        for (int i = 0; i < m_gift_player_resources.Count && i < m_widget_player_resource_delta.Length; i++)
        {
            m_widget_player_resource_delta[i].populate(m_gift_player_resources[i]);
        }

        if (m_widget_product_info != null)
        {
            m_widget_product_info.hide();
            m_widget_product_info.populate(Product);
        }

        // Calculate the total number of gifts, show the placeholder for a single gift and hide the plus signs for one or three.
        bool display_placeholder = (gift.Products.Count + m_gift_player_resources.Count) == 1;
        bool display_three = (gift.Products.Count + m_gift_player_resources.Count) == 3;
        // The total counts advisors, shop products and leftover resources. Example: 1 product and
        // 0 resources gives 1, so the placeholder shows and the plus signs hide. 2 products and 1
        // resource gives 3, which hides the plus signs, the attach widget, and the amount, sale
        // and VIP displays. A total of 2 shows the plus signs.
        NGUITools.SetActive(m_display_placeholder, display_placeholder);
        NGUITools.SetActive(m_display_plus_signs, !display_placeholder && !display_three);

        NGUITools.SetActive(m_widget_attach, !display_three);

        if (display_three)
        {
            NGUITools.SetActive(m_label_amount, false);
            NGUITools.SetActive(m_display_sale, false);
            NGUITools.SetActive(m_display_vip, false);
        }

        if (m_grid != null)
        {
            // Repositioned last so that the layout reflects every activation change made above.
            m_grid.Reposition();
        }
    }

    /// <summary>
    /// Starts each resource widget's flyoffs with a delay that grows by delay_step after each
    /// widget that returns a positive value. It returns the largest value any widget returned, not
    /// their sum. Example: if the widgets return 1.0 and then 0.8 with the default step, the second
    /// is called with delay 0.25 and the method returns 1.0.
    /// </summary>
    public float show_gift_flyoffs(float delay = 0.0f, float delay_step = 0.25f)
    {
        // A null list means refresh hid the card or has not yet run.
        if (Product == null || m_gift_player_resources == null)
        {
            return 0.0f;
        }

        float delay_total = 0.0f;

        for (int i = 0; i < m_gift_player_resources.Count && i < m_widget_player_resource_delta.Length; i++)
        {
            float delay_temp = m_widget_player_resource_delta[i].show_flyoffs(delay);
            // Only widgets returning a positive value push back the start of the widgets after
            // them.
            if (delay_temp > 0.0f)
            {
                delay += delay_step;
            }

            delay_total = Mathf.Max(delay_temp, delay_total);
        }

        return delay_total;
    }

    //--------------------------//
    // Private/Protected methods     //
    //--------------------------//
    protected override void set_price_text()
    {
        base.set_price_text();
        // Mirrors the price text set by the base class into the bubble label, or empty when there
        // is no price label.
        UIHelper.set_value(m_label_price_bubble, m_label_price != null ? m_label_price.text : string.Empty);

        // The bubble shows only while the appraisal label holds text.
        NGUITools.SetActive(m_speech_bubble, m_label_appraisal != null && !string.IsNullOrEmpty(m_label_appraisal.text));
    }
}
