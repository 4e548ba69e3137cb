/*
 * Shop card for a reward crate. A click buys the crate when its price is affordable, and otherwise
 * opens the not-enough-crate-key popup. purchase subscribes a one-shot handler to the static
 * product-purchased event. When the event reports this crate and this widget's source, the handler
 * unsubscribes, updates the crate price, refreshes the card, and passes a random reward from the
 * crate to the popup manager.
 */
using UnityEngine;

public class WidgetProductRewardCrate : WidgetProductBase
{
    [SerializeField] private UITweener m_tween_affordable;

    //--------------------------//
    // Properties               //
    //--------------------------//
    public override UIShowSource UIShowSource
    {
        get
        {
            switch (Product.TierType)
            {
                case TierType.Bronze:	return UIShowSource.WidgetProductRewardCrateBronze;
                case TierType.Silver:	return UIShowSource.WidgetProductRewardCrateSilver;
                case TierType.Gold:		return UIShowSource.WidgetProductRewardCrateGold;
            }

            return UIShowSource.Untracked;
        }
    }

    public ProductRewardCrate Product
    {
        get { return Data as ProductRewardCrate; }
    }

    public UITweener TweenAffordable
    {
        get { return m_tween_affordable; }
    }

    //--------------------------//
    // Public methods           //
    //--------------------------//
    public override bool is_product_valid(ProductBase product)
    {
        return (product as ProductRewardCrate) != null;
    }

    public override void on_purchase_click()
    {
        // Check if the player has enough to purchase.
        if (PlayerResourceManager.has_amount(Product.Price))
        {
            purchase();
        }
        else
        {
            PopupManager.show<PopupNotEnoughCrateKey>(UIShowSource);
        }
    }

    //--------------------------//
    // Private/Protected methods     //
    //--------------------------//
    protected override string get_probability_info(bool hide_zero_weights = true)
    {
        // Ignores hide_zero_weights and returns the crate's own probability text.
        return Product.get_probability_info();
    }

    protected override void purchase()
    {
        // Removing before adding keeps the handler subscribed at most once, even when purchase
        // runs several times before the event fires.
        ProductBase.on_product_purchased_event -= on_purchased_listener;
        ProductBase.on_product_purchased_event += on_purchased_listener;
        base.purchase();
    }

    private void on_purchased_listener(ProductBase product, ProductSource source)
    {
        // Ignore this event if the product or source is not the same.
        if (product != Product || source != m_product_source)
        {
            return;
        }

        // Unsubscribes only on a matching event, so purchases of other products leave the handler
        // waiting.
        ProductBase.on_product_purchased_event -= on_purchased_listener;

        // Force a refresh so that we can propagate the tween.
        Product.update_price();
        // The price is updated before refresh so that refresh reads the new price.
        refresh();
        PopupManager.handle_reward(Product.get_random_reward(), true, UIShowSource);
    }
}
