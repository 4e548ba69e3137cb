/*
 * Crate-key offer with a cooldown saved as an absolute time under SAVE_KEY_TIME_COOLDOWN;
 * IsOnCooldown compares the current time to it. Declining sets a 604800 cooldown and opening
 * reward crates sets 86400, both in Main.CurrentTime units. On show the screen stack returns to
 * the map, and an A/B flag picks the default or offer-wall display.
 */
using UnityEngine;

public class PopupCrateKey : PopupBase
{
  #region Constants

  /// <summary>
  /// 604800 = 7 × 86400, seven times the reward-crates cooldown below.
  /// </summary>
  private const double POPUP_COOLDOWN = 604800d;

  private const string SAVE_KEY_TIME_COOLDOWN = "PopupCrateKey::TimeCooldown";

  #endregion

  #region Members

  [SerializeField]
  private GameObject m_display_default;

  [SerializeField]
  private GameObject m_display_iron_source;

  #endregion

  #region Properties

  public static bool IsOnCooldown
  {
    get { return Main.CurrentTime  < TimeCooldown; }
  }

  private static double TimeCooldown
  {
    get { return SaveSystem.get_double(SAVE_KEY_TIME_COOLDOWN); }
    set { SaveSystem.set_double(SAVE_KEY_TIME_COOLDOWN, value); }
  }

  #endregion

  #region Public Functions

  public void on_decline_click()
  {
    dismiss();
    TimeCooldown = Main.CurrentTime + POPUP_COOLDOWN;
  }

  /// <summary>
  /// Does not dismiss; it sets the shorter cooldown and then opens the reward crates screen.
  /// </summary>
  public void on_reward_crates_click()
  {
    const double CRATE_KEY_COOLDOWN_REVERT = 86400d;
    TimeCooldown = Main.CurrentTime + CRATE_KEY_COOLDOWN_REVERT;

    ScreenManager.show<ScreenRewardCrates>(UIShowSource.PopupCrateKeysButtonRewardCrates);
  }

  /// <summary>
  /// With IronSource points available the reward vault opens; otherwise the base handler runs.
  /// </summary>
  public override void on_iron_source_click()
  {
    dismiss();

    if (IncentivizeManager.has_points(IncentType.IronSource)) { PopupManager.show<PopupRewardVault>(IncentType.IronSource, UIShowSource.PopupCrateKeysButtonIronSource); }
    else { base.on_iron_source_click(); }
  }

  #endregion

  #region Protected Functions

  protected override void on_show_start()
  {
    base.on_show_start();
    ScreenManager.go_back_to<ScreenMap>();

    // Exactly one of the two displays is active, chosen by the offer-wall A/B flag.
    NGUITools.SetActive(m_display_default, !ABVariables.IRON_SOURCE_OFFER_WALL_ENABLED.Value);
    NGUITools.SetActive(m_display_iron_source, ABVariables.IRON_SOURCE_OFFER_WALL_ENABLED.Value);
  }

  #endregion
}
