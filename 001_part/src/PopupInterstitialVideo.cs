/*
 * Offers premium currency for watching a rewarded video and grants it when the video completes.
 * show keeps the ProductVideo from the arguments as Product, and on_show_start shows its reward
 * amount and plays the cached tweens.
 */
using UnityEngine;

public class PopupInterstitialVideo : PopupBase {
    #region Private
    #endregion

    #region Adders
    #endregion

    #region Editor Friend
    #endregion

    #region Unity
    [SerializeField] UILabel m_label_currency_premium;
    #endregion

    #region Variables
    UITweener[] m_tweens;
    #endregion

    #region Costs and Components
    #endregion

    #region Simulation
    public ProductVideo Product {get; private set;}
    public override void show(params object[] args) {
        Product = GameHelperTycoon.get<ProductVideo>(args);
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
    #endregion

    #region Storage
    #endregion

    #region Animation
    protected override void on_show_start() {
        // Needs Product to be set by show first; a reward of 50 makes the label read +50.
        UIHelper.set_value(m_label_currency_premium, string.Format("+{0}", Product.Reward.PlayerResourceDelta.Amount));
        UIHelper.play(m_tweens);
        base.on_show_start();
    }
    #endregion

    #region Private
    protected override void Awake() {
        base.Awake();
        m_tweens = GetComponentsInChildren<UITweener>(true);
    }
    #endregion

    #region Properties
    #endregion

    /// <summary>
    /// Zero or negative points grant nothing. Otherwise the purchase is finalized as a video
    /// purchase before its reward is handed to PopupManager. Both paths return true.
    /// </summary>
    public override bool on_incent_complete(int points = 0) {
        if (points <= 0) {
            return true;
        }
        Product.finalize_purchase(ProductSource.Video);
        PopupManager.handle_reward(Product.Reward, false, UIShowSource.PopupInterstitialVideoButtonWatch);
        return true;
    }
}
