/*
 * Shop widget for a festival crate sold in tiers. A purchase passes the funds and confirmation
 * checks, then subscribes to the global purchase event before finalizing. The listener shows a
 * random crate reward once a purchase of this product from this source is reported. While the
 * crate is on sale, the sale display replaces the purchase button.
 */
using UnityEngine;

public class WidgetProductFestivalCrate : WidgetProductBase
{
    override
    public UIShowSource UIShowSource
    {
        get
        {
            switch (Product.TierType)
            {
                case TierType.Bronze: return UIShowSource.WidgetProductFestivalCrateBronze;
                case TierType.Silver: return UIShowSource.WidgetProductFestivalCrateSilver;
                case TierType.Gold: return UIShowSource.WidgetProductFestivalCrateGold;

                default: return UIShowSource.Untracked;
            }
        }
    }

    public ProductFestivalCrate Product
    {
        get { return Data as ProductFestivalCrate; }
    }
    
    override
    public bool is_product_valid(ProductBase product)
    {
        return (product is ProductFestivalCrate);
    }

    override
    public void on_purchase_click()
    {
        if (PlayerResourceManager.has_amount(Product.Price) == false)
        {
            PopupManager.show<PopupNotEnoughCurrencyPremium>(Product.Price, UIShowSource);
            // The popup's callback runs purchase directly, without the premium confirmation below.
            PopupNotEnoughCurrencyPremium.Callback = purchase;

            return;
        }

        //If 30 or more premium currency, show another confirmation.
        if (Product.Price.PlayerResourceType == PlayerResourceType.CurrencyPremium && Product.Price.Amount >= 30.0d)
        {
            confirm_purchase(Product.Price);

            return;
        }

        // Non-premium prices, and premium prices under 30, buy without confirmation; a price of 29
        // premium, for example, comes straight here.
        purchase();
    }

    override
    protected string get_probability_info(bool hide_zero_weights = true)
    {
        return Product.get_probability_info();
    }

    override
    protected void purchase()
    {
        // Removing the handler before adding it keeps a single subscription however often purchase
        // runs, since removing an absent handler does nothing.
        ProductBase.on_product_purchased_event -= on_purchased_listener;
        ProductBase.on_product_purchased_event += on_purchased_listener;

        base.purchase();
    }

    override
    protected void set_price_text()
    {
        base.set_price_text();

        if (Product == null || m_display_sale == null)
        {
            return;
        }

        // The purchase button is hidden while the sale display is active and shown otherwise.
        NGUITools.SetActive(m_display_sale, Product.IsOnSale);
        NGUITools.SetActive(m_button_purchase, m_display_sale.activeSelf == false);

        UIHelper.set_loc(m_label_price_default, "LABEL_AMOUNT_SALE", Product.PriceDefault.Amount);
        UIHelper.set_value(m_label_price_sale, Product.PriceSale);
    }

    private void on_purchased_listener(ProductBase product, ProductSource source)
    {
        // Purchases of other products or from other sources are ignored, and the subscription is
        // dropped only when a matching purchase arrives.
        if (product != Product || source != m_product_source)
        {
            return;
        }

        ProductBase.on_product_purchased_event -= on_purchased_listener;
        PopupManager.handle_reward(Product.get_random_reward(), true, UIShowSource);
    }
}
