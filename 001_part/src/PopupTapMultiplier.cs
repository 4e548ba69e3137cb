/*
 * Sells a timed tap multiplier for premium currency, showing its price, multiplier, duration and a
 * countdown for the running effect. on_show_start picks the offered product, falling back to
 * ProductVariantShop.TimedTapMultiplierFive. A purchase goes straight through or via a
 * confirmation popup, depending on price. Afterwards the popup refreshes, restarts its timer,
 * raises a static event and plays multiplier flyoffs.
 */
using System;
using UnityEngine;

public class PopupTapMultiplier : PopupBase
{
    [SerializeField] private UIButton m_button_purchase;

    [SerializeField] private UILabel m_label_multiplier;
    [SerializeField] private UILabel m_label_duration;
    [SerializeField] private UILabel m_label_price;
    [SerializeField] private UILabel m_label_timed_multiplier;

    protected ProductShopTimedTapMultiplier m_product;
    protected bool m_was_purchased;

    public static event System.Action on_purchase_click_event;



    public void on_purchase_click()
    {
        // Without enough premium currency, the not-enough-currency popup opens and this one
        // closes.
        if (!PlayerResourceManager.has_amount(m_product.Price))
        {
            PopupManager.show<PopupNotEnoughCurrencyPremium>(new object[] { m_product.Price, UIShowSource.PopupTapMultiplierButtonBuy });
            dismiss();
            return;
        }

        // Prices of 30 or more need confirmation. purchase is handed to the confirmation popup,
        // and the flag it sets lets on_show_tweens_complete play the flyoffs when this popup's
        // show tweens next finish.
        if (m_product.Price.Amount >= 30.0d)
        {
            PopupManager.show<PopupConfirmationPremium>(new object[] { m_product.ConfirmTitle, m_product.ConfirmDescription00, m_product.ConfirmDescription01, UIShowSource.PopupTapMultiplierButtonBuy });
            PopupConfirmationPremium.OnConfirm = purchase;
            return;
        }

        purchase();
        // purchase() set the flag, but the flyoffs play right here, so it is cleared to keep
        // on_show_tweens_complete from playing them again.
        m_was_purchased = false;

        FlyoffManager.show_midas_tap_flyoffs(this, m_product.LineageType, m_product.Amount, 1.0f, m_button_purchase.transform, m_label_timed_multiplier.transform);
    }



    protected override void on_show_start()
    {
        base.on_show_start();

        m_product = ProductManager.ProductTimedTapMultiplierOffer;

        if (m_product == null)
        {
            m_product = ProductManager.get_product(ProductShop.ProductVariantShop.TimedTapMultiplierFive) as ProductShopTimedTapMultiplier;
        }

        refresh();
        start_timer();
    }

    protected override void on_show_tweens_complete()
    {
        base.on_show_tweens_complete();

        if (!m_was_purchased)
        {
            return;
        }

        m_was_purchased = false;
        FlyoffManager.show_midas_tap_flyoffs(this, m_product.LineageType, m_product.Amount, 1.0f, m_button_purchase.transform, m_label_timed_multiplier.transform);
    }

    protected override void fetch_seconds()
    {
        TimedEffect effect = TapManager.get_next_timed_tap_effect(m_product.LineageType, Main.CurrentTime);

        // With no upcoming timed tap effect, m_seconds keeps its previous value.
        if (effect == null)
        {
            return;
        }

        m_seconds = effect.SecondsRemaining;
    }

    protected override void purchase()
    {
        m_product.finalize_purchase(ProductSource.Interstitial, false, false);
        m_was_purchased = true;

        refresh();
        start_timer();

        if (on_purchase_click_event != null)
        {
            on_purchase_click_event();
        }
    }



    private void refresh()
    {
        // Partially-created state requires guard.
        if (!gameObject.activeSelf)
        {
            return;
        }

        UIHelper.set_value(m_label_price, StringDefinitions.build_string(m_product.Price));

        // The active multiplier gets an x suffix; for example, 2 reads 2x.
        double tm = TapManager.get_tap_multiplier(KingdomManager.ActiveLineage);
        UIHelper.set_value(m_label_timed_multiplier, string.Format("{0}x", tm));

        UIHelper.set_loc(m_label_multiplier, "LABEL_TIMED_TAP_MULTIPLIER", new object[] { StringDefinitions.double_to_string(m_product.Amount), StringDefinitions.build_timer(m_product.Duration) });

        UIHelper.set_value(m_label_duration, StringDefinitions.build_timer(m_product.Duration));
    }
}
