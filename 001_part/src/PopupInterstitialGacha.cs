/*
 * Presents a premium-currency offer with a pack of gacha spins and shows each pack resource in its
 * own spin label. show keeps the offer as Product and passes only the ProductIAP and show source
 * to the base, defaulting to Untracked. on_show_start fills the product widget and labels, then
 * plays every cached tween.
 */
using System.Collections.Generic;
using UnityEngine;

public class PopupInterstitialGacha : PopupBase {
    #region Private
    #endregion

    #region Adders
    #endregion

    #region Editor Friend
    #endregion

    #region Unity
    [SerializeField] UILabel[] m_label_spins;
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
        base.show(GameHelperTycoon.get<ProductIAP>(args), GameHelperTycoon.get_enum<UIShowSource>(args, UIShowSource.Untracked));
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
        // Requires a Pack gift on the product, as the found gift is used without a null check.
        GiftWithPurchase gift = Product.Gifts.Find(x=>x.GiftWithPurchaseType == GiftWithPurchaseType.Pack);
        List<PlayerResourceDelta> resources = gift.fetch_player_resources();
        for (int i = 0; i < resources.Count; i++) {
            // Labels are matched to resources by position, so m_label_spins needs at least as many
            // entries as the pack has resources, or the indexing throws.
            UIHelper.set_value(m_label_spins[i], Localization.Format("LABEL_SPINS_00", resources[i].Amount));
        }
        UIHelper.play(m_tweens);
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
