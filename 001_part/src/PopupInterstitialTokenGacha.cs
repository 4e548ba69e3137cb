/*
 * Offers gacha tokens through one of three products (an in-app purchase, a shop item or a rewarded
 * video) and shows only the matching UI group. show takes whichever products arrive in the
 * arguments. on_show_start picks one in the order IAP, shop, video to set the token amount, the
 * bronze or silver token art and the product widget, and on_purchase_click routes the purchase in
 * that same order. A finished video finalizes the video product and grants its reward. A completed
 * shop purchase plays a resource flyoff and dismisses the popup.
 */
using System.Collections.Generic;
using UnityEngine;

public class PopupInterstitialTokenGacha : PopupBase {
    #region Private
    #endregion

    #region Adders
    #endregion

    #region Editor Friend
    #endregion

    #region Unity
    [SerializeField] UnityEngine.Transform m_flyoff_source;
    [SerializeField] UILabel m_label_tokens;
    [SerializeField] GameObject[] m_display_iap;
    [SerializeField] GameObject[] m_display_shop;
    [SerializeField] GameObject[] m_display_token_bronze;
    [SerializeField] GameObject[] m_display_token_silver;
    [SerializeField] GameObject[] m_display_video;
    #endregion

    #region Variables
    ProductIAPCurrencyPremium m_product_iap;
    ProductShop m_product_shop;
    ProductVideo m_product_video;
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
        ProductVideo product_video = GameHelperTycoon.get<ProductVideo>(args);
        // Stored products are replaced only when at least one is supplied, so a show with none
        // reopens with the previous products; when any is supplied, the missing ones are set to
        // null.
        if (product_iap != null || product_shop != null || product_video != null) {
            m_product_iap = product_iap;
            m_product_shop = product_shop;
            m_product_video = product_video;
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
    public override bool on_incent_complete(int points=0) {
        // Assumes m_product_video is set. The purchase is finalized as a video purchase before its
        // reward goes to PopupManager, and zero or negative points skip both steps.
        if (points <= 0) {
            return true;
        }
        m_product_video.finalize_purchase(ProductSource.Video);
        PopupManager.handle_reward(m_product_video.Reward, false, UIShowSource.PopupInterstitialVideoButtonWatch);
        return true;
    }

    public void on_purchase_click() {
        // If more than one product is set, the IAP wins, then the shop, then the video.
        if (m_product_iap != null) {
            m_widget_product_iap.on_purchase_click();
        } else if (m_product_shop != null) {
            m_widget_product_shop.on_purchase_click();
        } else if (m_product_video != null) {
            on_watch_video_click();
        }
    }
    #endregion

    #region Storage
    #endregion

    #region Animation
    protected override void on_show_start() {
        NGUITools.SetActive(m_display_iap, m_product_iap != null);
        NGUITools.SetActive(m_display_shop, m_product_shop != null);
        NGUITools.SetActive(m_display_video, m_product_video != null);
        bool gacha_bronze = false;
        bool gacha_silver = false;
        if (m_product_iap != null) {            
            GiftWithPurchase gift = m_product_iap.Gifts.Find(x=>x.GiftWithPurchaseType == GiftWithPurchaseType.Pack);
            List<PlayerResourceDelta> resources = gift.fetch_player_resources();
            for (int i = 0; i < resources.Count; i++) {
                PlayerResourceDelta resource = resources[i];
                switch (resource.PlayerResourceType) {
                    case PlayerResourceType.TokenGachaBronze:
                    case PlayerResourceType.TokenGachaSilver:
                        // Each token resource overwrites both flags, so if the pack holds both
                        // bronze and silver tokens, the last one listed decides the art and the
                        // label.
                        gacha_bronze = resource.PlayerResourceType == PlayerResourceType.TokenGachaBronze;
                        gacha_silver = resource.PlayerResourceType == PlayerResourceType.TokenGachaSilver;                        
                        UIHelper.set_value(m_label_tokens, string.Format("+{0}", resource.Amount));
                        break;
                }
            }
            m_widget_product_iap.populate(m_product_iap);
        } else if (m_product_shop != null) {
            gacha_bronze = m_product_shop.PlayerResourceType == PlayerResourceType.TokenGachaBronze;
            gacha_silver = m_product_shop.PlayerResourceType == PlayerResourceType.TokenGachaSilver;                        
            UIHelper.set_value(m_label_tokens, string.Format("+{0}", m_product_shop.Amount));
            m_widget_product_shop.populate(m_product_shop);
        } else if (m_product_video != null) {
            gacha_bronze = m_product_video.Reward.PlayerResourceDelta.PlayerResourceType == PlayerResourceType.TokenGachaBronze;
            gacha_silver = m_product_video.Reward.PlayerResourceDelta.PlayerResourceType == PlayerResourceType.TokenGachaSilver;
            UIHelper.set_value(m_label_tokens, string.Format("+{0}", m_product_video.Reward.PlayerResourceDelta.Amount));
        }
        // With no token resource found, or none of the three products set, both token displays
        // stay hidden.
        NGUITools.SetActive(m_display_token_bronze, gacha_bronze);
        NGUITools.SetActive(m_display_token_silver, gacha_silver);
        UIHelper.play(m_tweens);
        base.on_show_start();
    }
    #endregion

    #region Private
    /// <summary>
    /// Subscribes to the static purchase event; remove_listeners unsubscribes the same handler, so
    /// the two calls stay paired.
    /// </summary>
    protected override void add_listeners() {
        base.add_listeners();
        ProductBase.on_product_purchased_event += on_product_purchased_listener;
    }
    protected override void remove_listeners() {
        base.remove_listeners();
        ProductBase.on_product_purchased_event -= on_product_purchased_listener;
    }
    void on_product_purchased_listener(ProductBase product, ProductSource source) {
        // Only a purchase of the stored shop product, while the popup is showing, triggers the
        // flyoff and dismiss; purchases of other products, including the IAP and video ones, are
        // ignored here.
        if (!IsShowing || m_product_shop == null || m_product_shop != product) {
            return;
        }
        FlyoffManager.show_player_resource_flyoffs(this, m_product_shop.PlayerResourceType, m_product_shop.Amount, 0, m_flyoff_source);
        dismiss();
    }
    protected override void Awake() {
        base.Awake();
        m_tweens = GetComponentsInChildren<UITweener>(true);
        // Widgets are looked up once in Awake, and only the first WidgetProductIAP and
        // WidgetProductShop under the popup are used.
        m_widget_product_iap = GetComponentInChildren<WidgetProductIAP>();
        m_widget_product_shop = GetComponentInChildren<WidgetProductShop>();
    }
    #endregion

    #region Properties
    #endregion
}
