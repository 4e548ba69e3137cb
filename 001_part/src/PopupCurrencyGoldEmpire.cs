/*
 * Gold empire promotion with a cooldown saved as an absolute time. Every dismissal sets the
 * cooldown to now plus the inspector value m_cooldown. The gold empire button sets a one-day
 * (86400) cooldown and opens the gold empire screen without dismissing, so a later dismissal
 * overwrites that with m_cooldown.
 */
using UnityEngine;

public class PopupCurrencyGoldEmpire : PopupBase
{
  #region Constants

  private const string SAVE_KEY_TIME_COOLDOWN = "PopupCurrencyGoldEmpire::TimeCooldown";

  #endregion

  #region Members

  [SerializeField]
  private float m_cooldown;

  #endregion

  #region Properties

  /// <summary>
  /// True while the current time is before the saved cooldown end.
  /// </summary>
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

  public void on_gold_empire_click()
  {
    const double COOLDOWN = 86400d;
    TimeCooldown = Main.CurrentTime + COOLDOWN;

    ScreenManager.show<ScreenGoldEmpire>(UIShowSource.PopupCurrencyGoldEmpireButtonGoldEmpire);
  }

  #endregion

  #region Protected Functions

  protected override void on_show_start()
  {
    base.on_show_start();
    ScreenManager.go_back_to<ScreenMap>();
  }

  protected override void on_dismiss_start()
  {
    base.on_dismiss_start();

    TimeCooldown = Main.CurrentTime + m_cooldown;
  }

  #endregion
}
