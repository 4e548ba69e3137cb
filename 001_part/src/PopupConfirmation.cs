/*
 * Generic yes/no popup built on PopupGenericMessage. Callers set the static OnConfirm and
 * OnDecline before showing. A click records DescisionState and runs the matching callback once,
 * then both callbacks are cleared. With m_dismiss_on_confirm set, confirm only dismisses without
 * invoking the confirm callback, and dismissal then leaves the callbacks in place.
 */
using System;
using UnityEngine;

public class PopupConfirmation : PopupGenericMessage
{
  public enum State
  {
    Invalid   = -1,
    Confirmed = 0,
    Declined  = 1,
  }

  #region Members

  [SerializeField]
  private bool m_dismiss_on_confirm;

  [SerializeField]
  private UIButton m_button_confirm;

  #endregion

  #region Properties

  /// <summary>
  /// Static, so every confirmation instance shares one pair; setting them for a new popup replaces
  /// the previous pair.
  /// </summary>
  public static Action OnConfirm
  {
    get;
    set;
  }

  public static Action OnDecline
  {
    get;
    set;
  }

  public State DescisionState
  {
    get;
    private set;
  }

  public Transform ButtonConfirmTransform
  {
    get { return m_button_confirm != null ? m_button_confirm.transform : null; }
  }

  public bool DismissOnConfirm
  {
    get { return m_dismiss_on_confirm; }
  }

  #endregion

  #region Public Functions

  public override void show(params object[] args)
  {
    base.show(args);
    // Reset after the base show, so each showing starts undecided.
    DescisionState = State.Invalid;
  }

  public virtual void on_confirm_click()
  {
    DescisionState = State.Confirmed;

    if (m_dismiss_on_confirm)
    {
      dismiss();
    }
    else
    {
      invoke_confirm_callback();
    }

    // Editor hooks fire only in the editor or under gameplay automation, passing the title and the
    // first message label's text, or an empty string when there is none.
    if (editor_on_popup_confirmation_confirm_event != null)
    {
      if (Application.isEditor || GameplayAutomation.IsActive)
        editor_on_popup_confirmation_confirm_event(m_label_title.text, m_label_message_00.Length > 0 ? m_label_message_00[0].text : string.Empty);
    }
  }

  public virtual void on_decline_click()
  {
    DescisionState = State.Declined;
    invoke_decline_callback();
    dismiss();

    if (editor_on_popup_confirmation_decline_event != null)
    {
      if (Application.isEditor || GameplayAutomation.IsActive)
        editor_on_popup_confirmation_decline_event(m_label_title.text, m_label_message_00.Length > 0 ? m_label_message_00[0].text : string.Empty);
    }
  }

  /// <summary>
  /// Back navigation counts as declining.
  /// </summary>
  public override bool navigate_backwards()
  {
    if (!base.navigate_backwards())
      return false;

    on_decline_click();
    return true;
  }

  public virtual void invoke_confirm_callback()
  {
    // The callback runs only when the state matches, so calling this before a confirm click just
    // clears both callbacks.
    if (DescisionState == State.Confirmed && OnConfirm != null)
      OnConfirm();

    clear_callbacks();
  }

  public virtual void invoke_decline_callback()
  {
    if (DescisionState == State.Declined && OnDecline != null)
      OnDecline();

    clear_callbacks();
  }

  #endregion

  #region Protected Functions

  protected override void on_dismiss_start()
  {
    base.on_dismiss_start();

    // With dismiss-on-confirm the callbacks survive dismissal; otherwise dismissal drops them.
    if (!m_dismiss_on_confirm)
      clear_callbacks();
  }

  protected virtual void clear_callbacks()
  {
    OnConfirm = OnDecline = null;
  }

  #endregion

  #region Statics

  public static event Action<string, string> editor_on_popup_confirmation_confirm_event;

  public static event Action<string, string> editor_on_popup_confirmation_decline_event;

  #endregion
}
