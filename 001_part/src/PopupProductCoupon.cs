/*
 * Announces a coupon the player received, showing its product and either purchase or shop buttons
 * depending on the COUPON_LAYOUT_BUY test value. show_if_pending opens it at most once for each
 * time IsPending is set, and drops the flag when no coupon is available. The get-currency button
 * closes the popup and opens ScreenShop.
 */
using UnityEngine;

public class PopupProductCoupon : PopupBase
{
    /* DATA
     *
     *
     *
     *
     * Static
     * Static
     * Static
     */
    public static event System.Action on_get_currency_click_event;
    /* DATA
     *
     *
     *
     *
     * Private
     */
    [SerializeField] private WidgetProductIAP m_widget_product;
    [SerializeField] private UILabel m_label_description;
    [SerializeField] private UIButton[] m_button_purchase;
    [SerializeField] private UIButton[] m_button_shop;

    /* PUBLIC
     *
     *
     *
     *
     * Static Properties
     * Static Properties
     * Static Properties
     */
    public static ProductIAPCurrencyPremium.Variant ProductVariant { get; private set; }
    /// <summary>
    /// The setter is public, so other code marks a coupon as pending for show_if_pending.
    /// </summary>
    public static bool IsPending { get; set; }

    /* PUBLIC
     *
     *
     *
     *
     * Static
     * Static
     * Static
     */
    public static bool show_if_pending(UIShowSource source)
    {
        // An unavailable coupon cancels a pending show, so a stale flag never opens the popup.
        if (!ProductCoupon.IsAvailable)
        {
            IsPending = false;
        }

        if (!IsPending)
        {
            return false;
        }

        PopupManager.show<PopupProductCoupon>(source);
        // The flag is cleared after the show, so another call returns false until the flag is set
        // again.
        IsPending = false;
        return true;
    }

    /* PUBLIC
     *
     *
     *
     *
     * UI Event
     * UI Event
     * UI Event
     */
    public void on_get_currency_click()
    {
        dismiss();
        ScreenManager.show<ScreenShop>(ProductIAPCurrencyPremium.Variant.One, UIShowSource.PopupProductCouponButton);

        if (on_get_currency_click_event != null)
        {
            on_get_currency_click_event();
        }
    }

    /* PROTECTED
     *
     *
     *
     *
     * PopupBase
     * PopupBase
     * PopupBase
     */
    protected override void on_show_start()
    {
        base.on_show_start();

        // The Debug source reuses the advisor text, and a source not listed here leaves the
        // description label unchanged.
        switch (ProductCoupon.CouponSource)
        {
            case CouponSource.Advisor: UIHelper.set_loc(m_label_description, "DESCRIPTION_COUPON_ACQUIRED_ADVISOR"); break;
            case CouponSource.Debug: UIHelper.set_loc(m_label_description, "DESCRIPTION_COUPON_ACQUIRED_ADVISOR"); break;
            case CouponSource.IAP: UIHelper.set_loc(m_label_description, "DESCRIPTION_COUPON_ACQUIRED_IAP"); break;
            case CouponSource.RewardCrate: UIHelper.set_loc(m_label_description, "DESCRIPTION_COUPON_ACQUIRED_REWARD_CRATE"); break;
        }

        // The variant is reset first, so a missing product leaves it Invalid while the popup
        // dismisses itself.
        ProductVariant = ProductIAPCurrencyPremium.Variant.Invalid;
        // Discount coupons use their own DiscountProduct, and every other coupon type looks up the
        // product by Target.
        var product = ProductCoupon.CouponType == CouponType.Discount ? ProductCoupon.DiscountProduct : ProductManager.get_product(ProductCoupon.Target);

        if (product == null)
        {
            dismiss();
            return;
        }

        ProductVariant = product.ProductVariant;
        m_widget_product.populate(product);

        NGUITools.SetActive(m_button_purchase, ABVariables.COUPON_LAYOUT_BUY.Value);
        NGUITools.SetActive(m_button_shop, !ABVariables.COUPON_LAYOUT_BUY.Value);
    }
}
