/*
 * Premium variant of the confirmation popup. It hides the base static callbacks with its own pair,
 * so premium callbacks never mix with PopupConfirmation's. The invoke and clear overrides work on
 * this pair. Each click also raises a premium-specific static event after the base handling.
 */
using System;
using UnityEngine;

public class PopupConfirmationPremium : PopupConfirmation
{
  #region Properties

  /// <summary>
  /// Because of "new", code assigning PopupConfirmation.OnConfirm does not reach this property;
  /// callers must set PopupConfirmationPremium.OnConfirm.
  /// </summary>
  public static new Action OnConfirm
  {
    get;
    set;
  }

  public static new Action OnDecline
  {
    get;
    set;
  }

  #endregion

  #region Public Functions

  public override void on_confirm_click()
  {
    base.on_confirm_click();

    // Raised after the base click, which may already have dismissed the popup.
    if (on_popup_confirmation_premium_confirm_event != null) on_popup_confirmation_premium_confirm_event();
  }

  public override void on_decline_click()
  {
    base.on_decline_click();

    if (on_popup_confirmation_premium_decline_event != null) on_popup_confirmation_premium_decline_event();
  }

  public override void invoke_confirm_callback()
  {
    if (DescisionState == State.Confirmed && OnConfirm != null)
      OnConfirm();

    clear_callbacks();
  }

  public override void invoke_decline_callback()
  {
    if (DescisionState == State.Declined && OnDecline != null)
      OnDecline();

    clear_callbacks();
  }

  #endregion

  #region Protected Functions

  /// <summary>
  /// Clears only the premium pair; the base static callbacks are untouched.
  /// </summary>
  protected override void clear_callbacks()
  {
    OnConfirm = OnDecline = null;
  }

  #endregion

  #region Statics

  public static event Action on_popup_confirmation_premium_confirm_event;

  public static event Action on_popup_confirmation_premium_decline_event;

  #endregion
}
