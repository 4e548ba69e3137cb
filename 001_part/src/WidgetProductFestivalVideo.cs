/*
 * Shop widget for festival rewards gained by watching a video. A tap asks the open
 * PopupFestivalCrates to play the video, then listens for the matching purchase event and hands
 * out the product's reward. refresh chooses which of the purchase button, activated display and
 * timer button to show, and labels the amount according to the variant.
 */
using UnityEngine;

public class WidgetProductFestivalVideo : WidgetProductBase
{
    [SerializeField]
    private UIButton m_button_timer = null;

    [SerializeField]
    private GameObject m_display_activated = null;

    override
    public UIShowSource UIShowSource
    {
        get
        {
            switch (Product.ProductVariant)
            {
                case ProductFestivalVideo.Variant.Currency: return UIShowSource.WidgetProductFestivalVideoCurrency;
                case ProductFestivalVideo.Variant.Tap: return UIShowSource.WidgetProductFestivalVideoTap;

                default: return UIShowSource.Untracked;
            }
        }
    }

    public ProductFestivalVideo Product
    {
        get { return Data as ProductFestivalVideo; }
    }

    public override bool is_product_valid(ProductBase product)
    {
        return (product is ProductFestivalVideo);
    }

    override
    public void on_purchase_click()
    {
        PopupFestivalCrates popup = PopupManager.get<PopupFestivalCrates>();

        // If no festival crates popup is open, nothing happens and no listener is registered.
        if (popup == null)
        {
            return;
        }

        popup.watch_video(Product);

        // Removing and then adding keeps one subscription across repeated taps.
        ProductBase.on_product_purchased_event -= on_purchased_listener;
        ProductBase.on_product_purchased_event += on_purchased_listener;
    }

    override
    public void refresh()
    {
        base.refresh();

        NGUITools.SetActive(m_button_purchase, Product.IsAvailable);
        NGUITools.SetActive(m_display_activated, Product.SecondsRemaining > 0);
        // The timer button appears only when neither the purchase button nor the activated display
        // is active, for example when the product is unavailable and 0 seconds remain.
        NGUITools.SetActive(m_button_timer, GameHelperTycoon.is_active(m_button_purchase, false) == false && GameHelperTycoon.is_active(m_display_activated, false) == false);

        // Currency variants show the resource amount and Tap variants show the duration as a
        // timer; other variants leave the label unchanged.
        switch (Product.ProductVariant)
        {
            case ProductFestivalVideo.Variant.Currency: UIHelper.set_value(m_label_amount, StringDefinitions.double_to_string(Product.PlayerResourceDelta.Amount)); break;
            case ProductFestivalVideo.Variant.Tap: UIHelper.set_value(m_label_amount, StringDefinitions.build_timer(Product.Duration)); break;
        }
    }

    private void on_purchased_listener(ProductBase product, ProductSource source)
    {
        if (product != Product || source != m_product_source)
        {
            return;
        }

        // Unsubscribes after the first matching purchase, so the reward is handled once per watch.
        ProductBase.on_product_purchased_event -= on_purchased_listener;
        PopupManager.handle_reward(Product.Reward, false, UIShowSource);
    }
}
