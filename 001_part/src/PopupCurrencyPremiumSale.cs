/*
 * Announces a premium-currency sale with a countdown read from
 * CurrencyPremiumSale.SecondsRemaining and closes itself when the timer ends. The description
 * comes from an A/B variable. The button dismisses, opens the shop with "CurrencyPremiumVariant"
 * and raises a static event.
 */
using UnityEngine;
using System;

public class PopupCurrencyPremiumSale : PopupBase
{
  #region Members

  [SerializeField]
  private UILabel m_label_description;

  #endregion

  #region Properties

  public static bool IsPending
  {
    get;
    set;
  }

  #endregion

  #region Static Functions

  public static bool show_if_pending(UIShowSource source)
  {
    // No other condition is checked; IsPending is cleared right after showing.
    if (!IsPending) return false;

    PopupManager.show<PopupCurrencyPremiumSale>(source);
    IsPending = false;
    return true;
  }

  #endregion

  #region Public Functions

  public void on_get_currency_click()
  {
    dismiss();
    ScreenManager.show<ScreenShop>("CurrencyPremiumVariant", UIShowSource.PopupCurrencyPremiumSaleButton);

    if (on_get_currency_click_event != null) on_get_currency_click_event();
  }

  #endregion

  #region Protected Functions

  protected override void on_show_start()
  {
    base.on_show_start();

    UIHelper.set_value(m_label_description, ABVariables.CURRENCY_PREMIUM_SALE_CTA.Value);
    start_timer();
  }

  /// <summary>
  /// The base timer pulls its remaining seconds from here when start_timer runs.
  /// </summary>
  protected override void fetch_seconds()
  {
    m_seconds = CurrencyPremiumSale.SecondsRemaining;
  }

  protected override void on_timer_complete()
  {
    base.on_timer_complete();
    dismiss();
  }

  #endregion

  #region Statics

  public static event Action on_get_currency_click_event;

  #endregion
}
