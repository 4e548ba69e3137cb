/*
 * Offers gold gacha spins through either an in-app purchase or a shop product and shows only the
 * UI group for the one supplied. show takes whichever products arrive in the arguments.
 * on_show_start fills the spin count, percent off and matching product widget, and
 * on_purchase_click forwards the click to that widget, preferring the IAP when both are set. A
 * completed purchase of the shown shop product plays a resource flyoff from m_flyoff_source and
 * dismisses the popup.
 */
using System.Collections.Generic;
using UnityEngine;

public class PopupInterstitialTokenGachaGold : PopupBase {
    #region Private
    #endregion

    #region Adders
    #endregion

    #region Editor Friend
    #endregion

    #region Unity
    [SerializeField] UnityEngine.Transform m_flyoff_source;
    [SerializeField] UILabel m_label_percent_off;
    [SerializeField] UILabel m_label_spins;
    [SerializeField] GameObject[] m_display_iap;
    [SerializeField] GameObject[] m_display_shop;
    #endregion

    #region Variables
    ProductIAPCurrencyPremium m_product_iap;
    ProductShop m_product_shop;
    UITweener[] m_tweens;
    WidgetProductIAP m_widget_product_iap;
    WidgetProductShop m_widget_product_shop;
    #endregion

    #region Costs and Components
    #endregion

    #region Simulation
    public override void show(params object[] args) {
        ProductIAPCurrencyPremium product_iap = GameHelperTycoon.get<ProductIAPCurrencyPremium>(args);
        ProductShop product_shop = GameHelperTycoon.get<ProductShop>(args);
        // Products are replaced only when at least one is supplied; a show with neither keeps the
        // previous pair, and supplying one sets the other to null.
        if (product_iap != null || product_shop != null) {
            m_product_iap = product_iap;
            m_product_shop = product_shop;
        }
        base.show(args);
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
    public void on_purchase_click() {
        if (m_product_iap != null) {
            m_widget_product_iap.on_purchase_click();
        } else if (m_product_shop != null) {
            m_widget_product_shop.on_purchase_click();
        }
    }
    #endregion

    #region Storage
    #endregion

    #region Animation
    protected override void on_show_start() {
        NGUITools.SetActive(m_display_iap, m_product_iap != null);
        NGUITools.SetActive(m_display_shop, m_product_shop != null);
        if (m_product_iap != null) {            
            // Requires a Pack gift on the IAP product, as the found gift is used without a null
            // check.
            GiftWithPurchase gift = m_product_iap.Gifts.Find(x=>x.GiftWithPurchaseType == GiftWithPurchaseType.Pack);
            List<PlayerResourceDelta> resources = gift.fetch_player_resources();
            for (int i = 0; i < resources.Count; i++) {
                PlayerResourceDelta resource = resources[i];
                // Only TokenGachaGold entries set the spin label. If the pack has several, the
                // last one wins, and with none the label keeps its old text.
                switch (resource.PlayerResourceType) {
                    case PlayerResourceType.TokenGachaGold:
                        UIHelper.set_value(m_label_spins, string.Format("+{0}", resource.Amount));
                        break;
                }
            }
            UIHelper.set_value(m_label_percent_off, m_product_iap.PercentOff);
            m_widget_product_iap.populate(m_product_iap);
        } else if (m_product_shop != null) {
            // For a shop product the label shows its own Amount, so an Amount of 5 reads +5,
            // alongside its PercentOff.
            UIHelper.set_value(m_label_spins, string.Format("+{0}", m_product_shop.Amount));
            UIHelper.set_value(m_label_percent_off, m_product_shop.PercentOff);
            m_widget_product_shop.populate(m_product_shop);
        }
        UIHelper.play(m_tweens);
        base.on_show_start();
    }
    #endregion

    #region Private
    protected override void add_listeners() {
        base.add_listeners();
        ProductBase.on_product_purchased_event += on_product_purchased_listener;
    }
    protected override void remove_listeners() {
        base.remove_listeners();
        ProductBase.on_product_purchased_event -= on_product_purchased_listener;
    }
    void on_product_purchased_listener(ProductBase product, ProductSource source) {
        // The flyoff and dismiss happen only while showing and only for the stored shop product;
        // IAP purchases are ignored by this check.
        if (!IsShowing || m_product_shop == null || m_product_shop != product) {
            return;
        }
        FlyoffManager.show_player_resource_flyoffs(this, m_product_shop.PlayerResourceType, m_product_shop.Amount, 0, m_flyoff_source);
        dismiss();
    }
    protected override void Awake() {
        base.Awake();
        m_tweens = GetComponentsInChildren<UITweener>(true);
        m_widget_product_iap = GetComponentInChildren<WidgetProductIAP>();
        m_widget_product_shop = GetComponentInChildren<WidgetProductShop>();
    }
    #endregion

    #region Properties
    #endregion
}
