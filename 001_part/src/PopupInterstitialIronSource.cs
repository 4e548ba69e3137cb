/*
 * Plays its tweens on show and turns a finished incentivized offer into a crate-key reward.
 */
using UnityEngine;

public class PopupInterstitialIronSource : PopupBase {
    #region Private
    #endregion

    #region Adders
    #endregion

    #region Editor Friend
    #endregion

    #region Unity
    #endregion

    #region Variables
    UITweener[] m_tweens;
    #endregion

    #region Costs and Components
    #endregion

    #region Simulation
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
        UIHelper.play(m_tweens);
        base.on_show_start();
    }

    /// <summary>
    /// Zero or negative points grant nothing. Positive points become a bronze-tier CrateKey reward
    /// of that count, so 3 points gives 3 keys. Both paths return true.
    /// </summary>
    public override bool on_incent_complete(int points=0) {
        if (points <= 0) {
            return true;
        }
        PopupManager.handle_reward(new RewardPlayerResource(PlayerResourceType.CrateKey, points, RewardSource.IronSource, TierType.Bronze), false, UIShowSource.PopupInterstitialIronSourceButton);
        return true;
    }
    #endregion

    #region Private
    protected override void Awake() {
        base.Awake();
        // Tweens are cached once in Awake, including those on inactive children.
        m_tweens = GetComponentsInChildren<UITweener>(true);
    }
    #endregion

    #region Properties
    #endregion
}
