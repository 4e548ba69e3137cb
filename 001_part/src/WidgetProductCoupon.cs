/*
 * Shows a coupon badge on a premium-currency product widget when the current ProductCoupon applies
 * to that product, and hides the badge otherwise. populate picks BOGO or Discount mode and toggles
 * the matching display. It then fills the price and description labels from the coupon's target
 * product and starts timer_coroutine to count down ProductCoupon.SecondsRemaining. CouponType
 * records the mode chosen by the last populate call, and is Invalid whenever the widget ends up
 * hidden.
 */
using UnityEngine;
using System.Collections;

/// <summary> Coupon for products in the Tycoon game. </summary> 
public class WidgetProductCoupon : MonoBehaviour
{
    [SerializeField] private UILabel                                 m_label_timer          = null; //!< Displays the time before the sale ends. 
    [SerializeField] private UILabel                                 m_label_price_discount = null; //!< Coupon price label.
    [SerializeField] private UILabel[]                               m_label_price_default  = null; //!< Product default price label.
    [SerializeField] private UILabel[]                               m_label_description    = null; //!< Product description label.

    [SerializeField] private GameObject                              m_display_coupon_bogo     = null; //!< Toggles on the BOGO coupon display.
    [SerializeField] private GameObject                              m_display_coupon_discount = null; //!< Toggles on the discount coupon display.

    public CouponType CouponType { get; private set; }

    public void populate(ProductIAPCurrencyPremium product_premium)
    {
        // Stops any countdown left from an earlier populate, so only one timer writes
        // m_label_timer.
        StopAllCoroutines();

        // Reset first so that every early return below leaves CouponType as Invalid.
        CouponType = CouponType.Invalid;

        if(product_premium == null || !ProductCoupon.IsAvailable)
        {
            NGUITools.SetActive(gameObject, false);
            return;
        }

        // BOGO matches the product by variant against the coupon target, while the Discount branch
        // below matches by reference against the coupon's own discount product.
        if(ProductCoupon.CouponType == CouponType.BOGO && product_premium.ProductVariant == ProductCoupon.Target)
        {
            CouponType = CouponType.BOGO;

            NGUITools.SetActive(gameObject, true);
            NGUITools.SetActive(m_display_coupon_discount, false);
            NGUITools.SetActive(m_display_coupon_bogo, true);
        }
        
        else if(ProductCoupon.CouponType == CouponType.Discount && product_premium == ProductCoupon.DiscountProduct)
        {
            CouponType = CouponType.Discount;

            NGUITools.SetActive(gameObject, true);
            NGUITools.SetActive(m_display_coupon_bogo, false);
            NGUITools.SetActive(m_display_coupon_discount, true);
        }

        else
        {
            NGUITools.SetActive(gameObject, false);
            return;
        }

        // product_default is the coupon's target product, and its price is shown as the
        // undiscounted price in both modes.
        ProductIAPCurrencyPremium product_default = ProductManager.get_product(ProductCoupon.Target);

        if (ProductCoupon.CouponType == CouponType.Discount)
        {
            UIHelper.set_value(m_label_price_discount, ProductCoupon.DiscountProduct.DisplayPrice);
            UIHelper.set_loc(m_label_price_default, "LABEL_AMOUNT_SALE", product_default.DisplayPrice);

            UIHelper.set_value(m_label_description, string.Format("{0}\n{1}",
                StringDefinitions.build_string(PlayerResourceType.CurrencyPremium, ProductCoupon.DiscountProduct.get_amount(PlayerResourceType.CurrencyPremium, true), 0, 2, true),
                Localization.Format("LABEL_PERCENT_OFF", 50)));
        }
            
        else
        {
            UIHelper.set_value(m_label_price_default, product_default.DisplayPrice);

            UIHelper.set_value(m_label_description, string.Format("{0}\n{1}",
                StringDefinitions.build_string(PlayerResourceType.CurrencyPremium, product_default.get_amount(PlayerResourceType.CurrencyPremium, true), 0, 2, true),
                Localization.Get("LABEL_COUPON_BOGO")));
        }

        // Unity cannot start a coroutine on an inactive object, so the countdown only runs when
        // the widget is active in the hierarchy.
        if (gameObject.activeInHierarchy)
            StartCoroutine(timer_coroutine());        
    }

    /// <summary> Updates the timer listing how much time is left before the coupon expires. </summary> 
    IEnumerator timer_coroutine()
    {
        // The remaining time is read once, and after that the count is purely local, dropping 0.5
        // for each wait on UIManager.WAIT_FOR_TIMER. For example, 3 seconds writes 2.5, 2, 1.5, 1,
        // 0.5 and 0 to the label, and then the loop ends.
        double seconds = ProductCoupon.SecondsRemaining;

        while (seconds > 0)
        {
            seconds -= 0.5;
            UIHelper.set_timer(m_label_timer, seconds);

            yield return UIManager.WAIT_FOR_TIMER;
        }
    }
}
