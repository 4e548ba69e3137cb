/*
 * Reminds the player of an active product coupon and opens the shop on tap. show picks the BOGO or
 * discount display and sets the timer, which on_wait keeps updating. When 60 seconds or fewer
 * remain, the toast skips its cooldown and stays up for exactly the remaining time. Otherwise the
 * on-time and cooldown come from ABVariables, and a coupon-start listener pushes TimeDismissed
 * into the future.
 */
using System.Collections;
using UnityEngine;

public class ToastProductCoupon : ToastBase {
    private const string SAVE_KEY_TIME_DISMISSED = "ToastProductCoupon::TimeDismissed";

    [SerializeField] private GameObject m_display_coupon_bogo;
    [SerializeField] private GameObject m_display_coupon_discount;
    [SerializeField] private UILabel m_label_timer;

    private double TimeDismissed {
        get { return SaveSystem.get_double(SAVE_KEY_TIME_DISMISSED, 0.0); }
        set { SaveSystem.set_double(SAVE_KEY_TIME_DISMISSED, value); }
    }

    public override void on_click() {
        base.on_click();

        TimeDismissed = Main.CurrentTime;

        ScreenManager.show<ScreenShop>(ProductIAPCurrencyPremium.Variant.One, UIShowSource.ToastProductCoupon);
    }

    public override bool is_relevant() {
        if (!base.is_relevant()) {
            return false;
        }

        if (!ProductCoupon.IsAvailable) {
            return false;
        }

        // Last-minute coupons show regardless of the on-time or the cooldown.
        if (ProductCoupon.SecondsRemaining <= 60.0) {
            return true;
        }

        if (m_remaining_wait > 0f) {
            return true;
        }

        return Main.CurrentTime - TimeDismissed >= ABVariables.COUPON_TOAST_TIME_OFF.Value;
    }

    public override void add_listeners() {
        base.add_listeners();

        ProductCoupon.on_product_coupon_start_event += on_product_coupon_start_listener;
    }

    public override void show() {
        base.show();

        NGUITools.SetActive(m_display_coupon_bogo, ProductCoupon.CouponType == CouponType.BOGO);
        NGUITools.SetActive(m_display_coupon_discount, ProductCoupon.CouponType == CouponType.Discount);
        UIHelper.set_timer(m_label_timer, ProductCoupon.SecondsRemaining);
    }

    protected override int fetch_priority() {
        return ABVariables.TOAST_PRIORITY_PRODUCT_COUPON.Value;
    }

    protected override void on_show_tweens_finished() {
        base.on_show_tweens_finished();

        // Example: 45 seconds left gives an on-time of 45, ending with the coupon; with 300
        // seconds left, COUPON_TOAST_TIME_ON is used.
        m_remaining_wait = ProductCoupon.SecondsRemaining <= 60.0 ? (float)ProductCoupon.SecondsRemaining : ABVariables.COUPON_TOAST_TIME_ON.Value;
        StartCoroutine(waiting_coroutine());
    }

    protected override IEnumerator on_wait() {
        UIHelper.set_timer(m_label_timer, ProductCoupon.SecondsRemaining);

        if (m_remaining_wait <= 0f) {
            TimeDismissed = Main.CurrentTime;
        }

        yield break;
    }

    private void on_product_coupon_start_listener() {
        // Stamping one time-off ahead delays the first toast by two time-off periods unless the
        // last minute arrives first. Example: with a time-off of 600 and a start at 1000,
        // TimeDismissed becomes 1600 and the toast qualifies from 2200.
        TimeDismissed = Main.CurrentTime + ABVariables.COUPON_TOAST_TIME_OFF.Value;
    }
}
