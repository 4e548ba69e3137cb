/*
 * Grants a pending premium-currency refund. show_if_pending passes Pending as the amount and
 * zeroes it. show reads that int into a PlayerResourceDelta, and the label shows the amount.
 * Claiming plays flyoffs, adds the currency at once, dismisses once the flyoffs finish and reports
 * the amount through on_claim_click_event.
 */
using UnityEngine;
using System;

public class PopupCurrencyPremiumRefund : PopupBase
{
  #region Members

  [SerializeField]
  private Transform m_flyoff_origin;

  [SerializeField]
  private UILabel m_label_refund;

  private PlayerResourceDelta m_refund;

  #endregion

  #region Properties

  public static int Pending
  {
    get;
    set;
  }

  #endregion

  #region Static Functions

  public static bool show_if_pending(UIShowSource source)
  {
    // Zero or negative amounts never show the popup.
    if (Pending <= 0) return false;

    PopupManager.show<PopupCurrencyPremiumRefund>(Pending, source);
    Pending = 0;
    return true;
  }

  #endregion

  #region Public Functions

  public override void show(params object[] args)
  {
    if (args.Length > 0) invoke_show(GameHelperTycoon.get_int(args, 0), args);
    else Debug.LogError("Invalid number of args");
  }

  public void on_claim_click()
  {
    // Flyoff
    disable_input(this);

    // The returned flyoff duration is used below to delay the dismissal.
    float wait = FlyoffManager.show_player_resource_flyoffs(this, m_refund, 0.0f, m_flyoff_origin);

    // Grant
    PlayerResourceManager.add_amount(m_refund, PlayerResourceSource.PushNotificationRefund);

    GameHelper.wait_to_call(this, dismiss, wait);

    if (on_claim_click_event != null)
    {
      on_claim_click_event(m_refund.Amount);
    }
  }

  #endregion

  #region Protected Functions

  protected override void on_show_start()
  {
    base.on_show_start();

    UIHelper.set_value(m_label_refund, m_refund.Amount);
  }

  #endregion

  #region Private Functions

  private void invoke_show(int amount, params object[] args)
  {
    // For example, Pending = 50 yields a CurrencyPremium delta of 50.
    m_refund = new PlayerResourceDelta(PlayerResourceType.CurrencyPremium, amount);
    base.show(args);
  }

  #endregion

  #region Statics

  public static event Action<double> on_claim_click_event;

  #endregion
}
