/*
 * Shows a discounted premium-currency sale with its appraisal value, price, percent off and pack
 * contents. show keeps the offer as Product, passes all arguments to the base and then plays the
 * tweens. on_show_start fills the product widget and labels from Product and switches the VIP
 * displays.
 */
using System.Collections.Generic;
using UnityEngine;

public class PopupInterstitialSale : PopupBase {
    #region Private
    #endregion

    #region Adders
    #endregion

    #region Editor Friend
    #endregion

    #region Unity
    [SerializeField] GameObject m_display_vip_disabled;
    [SerializeField] GameObject m_display_vip_enabled;
    [SerializeField] UILabel m_label_appraisal;
    [SerializeField] UILabel m_label_percent_off;
    [SerializeField] UILabel[] m_label_currency_premium;
    [SerializeField] UILabel[] m_label_price;
    [SerializeField] UILabel[] m_label_spins;
    [SerializeField] UILabel[] m_label_token_currency_soft;
    #endregion

    #region Variables
    UITweener[] m_tweens;
    WidgetProductIAP m_widget_product_iap;
    #endregion

    #region Costs and Components
    #endregion

    #region Simulation
    public ProductIAPCurrencyPremium Product {get; private set;}
    public override void show(params object[] args) {
        Product = GameHelperTycoon.get<ProductIAPCurrencyPremium>(args);
        base.show(args);
        // Tweens start right after base.show here, not inside on_show_start as in the other
        // interstitials.
        UIHelper.play(m_tweens);
    }
    #endregion

    #region Network
    #endregion

    #region Generation
    #endregion

    #region Talent
    #endregion

    #region Quest
    #endregion

    #region GUI
    #endregion

    #region Storage
    #endregion

    #region Animation
    protected override void on_show_start() {
        m_widget_product_iap.populate(Product);
        UIHelper.set_value(m_label_currency_premium, string.Format("+{0}", Product.get_amount(PlayerResourceType.CurrencyPremium)));
        UIHelper.set_value(m_label_appraisal, Localization.Format("LABEL_APPRAISAL_VALUE_00", Product.Appraisal));
        UIHelper.set_value(m_label_price, Product.DisplayPrice);
        UIHelper.set_value(m_label_percent_off, Product.PercentOff);
        // Requires the product to carry a Pack gift, since the found gift is used directly.
        GiftWithPurchase gift = Product.Gifts.Find(x=>x.GiftWithPurchaseType == GiftWithPurchaseType.Pack);
        List<PlayerResourceDelta> resources = gift.fetch_player_resources();
        for (int i = 0; i < resources.Count; i++) {
            PlayerResourceDelta resource = resources[i];
            // Only soft-currency tokens and silver gacha tokens reach a label, each through its
            // own localized format; other resource types are skipped. If the pack holds two
            // entries of one type, the later one wins.
            switch (resource.PlayerResourceType) {
                case PlayerResourceType.TokenProductCurrencySoft:
                    UIHelper.set_value(m_label_token_currency_soft, Localization.Format("DESCRIPTION_TOKEN_PRODUCT_CURRENCY_SOFT_00", resource.Amount));
                    break;
                case PlayerResourceType.TokenGachaSilver:
                    UIHelper.set_value(m_label_spins, Localization.Format("DESCRIPTION_TOKEN_GACHA_SILVER_00", resource.Amount));
                    break;
            }
        }
        // Any VIP time left shows the enabled display and hides the disabled one.
        bool vip_enabled = VIPManager.SecondsRemaining > 0;
        NGUITools.SetActive(m_display_vip_enabled, vip_enabled);
        NGUITools.SetActive(m_display_vip_disabled, !vip_enabled);
        base.on_show_start();
    }
    #endregion

    #region Private
    protected override void Awake() {
        base.Awake();
        m_tweens = GetComponentsInChildren<UITweener>(true);
        m_widget_product_iap = GetComponentInChildren<WidgetProductIAP>();
    }
    #endregion

    #region Properties
    #endregion
}
