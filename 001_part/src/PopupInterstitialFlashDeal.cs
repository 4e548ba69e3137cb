/*
 * Shows a time-limited premium-currency offer whose pack gift adds soft-currency tokens and bronze
 * gacha spins. show stamps the open time, keeps the offer as Product, and forwards only the
 * ProductIAP and show source to the base. It also schedules a dismiss after AUTO_DISMISS_SECONDS.
 * fetch_seconds feeds the base countdown from the same stamp, so the visible timer and the
 * auto-dismiss run out together.
 */
using System.Collections.Generic;
using UnityEngine;

public class PopupInterstitialFlashDeal : PopupBase {
    #region Private
    const int AUTO_DISMISS_SECONDS = 60;
    #endregion

    #region Adders
    #endregion

    #region Editor Friend
    #endregion

    #region Unity
    [SerializeField] GameObject m_display_vip_disabled;
    [SerializeField] GameObject m_display_vip_enabled;
    [SerializeField] UILabel[] m_label_currency_premium;
    [SerializeField] UILabel m_label_spins;
    [SerializeField] UILabel m_label_token_currency_soft;
    #endregion

    #region Variables
    double m_show_time;
    UITweener[] m_tweens;
    WidgetProductIAP m_widget_product_iap;
    #endregion

    #region Costs and Components
    #endregion

    #region Simulation
    public ProductIAPCurrencyPremium Product {get; private set;}
    public override void show(params object[] args) {
        m_show_time = Main.CurrentTime;
        Product = GameHelperTycoon.get<ProductIAPCurrencyPremium>(args);
        base.show(GameHelperTycoon.get<ProductIAP>(args), GameHelperTycoon.get_enum<UIShowSource>(args, UIShowSource.Untracked));
        GameHelper.wait_to_call(this, dismiss, AUTO_DISMISS_SECONDS);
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
    protected override void fetch_seconds() {
        // Remaining time clamps at zero: shown at 100 with now at 130 gives 30 seconds, and now at
        // 175 gives 0.
        m_seconds = MathHelperTycoon.max((m_show_time + AUTO_DISMISS_SECONDS) - Main.CurrentTime, 0);
    }

    protected override void on_show_start() {
        m_widget_product_iap.populate(Product);
        UIHelper.set_value(m_label_currency_premium, string.Format("+{0}", Product.get_amount(PlayerResourceType.CurrencyPremium)));
        // Requires the product to carry a Pack gift, since the result is used without a null
        // check.
        GiftWithPurchase gift = Product.Gifts.Find(x=>x.GiftWithPurchaseType == GiftWithPurchaseType.Pack);
        List<PlayerResourceDelta> resources = gift.fetch_player_resources();
        for (int i = 0; i < resources.Count; i++) {
            PlayerResourceDelta resource = resources[i];
            // Only soft-currency tokens and bronze gacha tokens have labels; other resources in
            // the pack are not shown.
            switch (resource.PlayerResourceType) {
                case PlayerResourceType.TokenProductCurrencySoft:
                    UIHelper.set_value(m_label_token_currency_soft, string.Format("+{0}", resource.Amount));
                    break;
                case PlayerResourceType.TokenGachaBronze:
                    UIHelper.set_value(m_label_spins, string.Format("+{0}", resource.Amount));
                    break;
            }
        }
        // Any VIP time left switches the VIP-enabled display on and the disabled one off.
        bool vip_enabled = VIPManager.SecondsRemaining > 0;
        NGUITools.SetActive(m_display_vip_enabled, vip_enabled);
        NGUITools.SetActive(m_display_vip_disabled, !vip_enabled);
        start_timer();
        UIHelper.play(m_tweens);
        base.on_show_start();
    }
    #endregion

    #region Private
    protected override void Awake() {
        base.Awake();
        // Passing true includes inactive children, so tweens on hidden objects are cached too.
        m_tweens = GetComponentsInChildren<UITweener>(true);
        m_widget_product_iap = GetComponentInChildren<WidgetProductIAP>();
    }
    #endregion

    #region Properties
    #endregion
}
