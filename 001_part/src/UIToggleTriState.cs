/*
 * A toggle with three states: true, false and null. Null hides both sprites and plays the tween in
 * reverse. A click sets true unless the state is currently true. OnChangeEvents fire only from
 * clicks, never from set, and Current exposes the clicked toggle while they run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class UIToggleTriState
    : UIWidgetContainer
{
    #region Properties
    public static UIToggleTriState Current { get; private set; }
    #endregion

    #region Properties
    public List<EventDelegate> OnChangeEvents
    {
        get { return m_on_change_events; }
    }
    public bool? State
    {
        get { return (m_is_active); }
        set { this.set(value); }
    }

    /// <summary>
    /// Checks a 3D collider first. Only when none exists does it fall back to an enabled
    /// Collider2D.
    /// </summary>
    public bool IsColliderEnabled
    {
        get
        {
            var collider = this.GetComponent<Collider>();
            if (collider != null)
            {
                return (collider.enabled);
            }
            var collider2d = this.GetComponent<Collider2D>();
            return (collider2d != null && collider2d.enabled);
        }
    }
    #endregion

    #region Callback Methods
    private void OnClick()
    {
        if (enabled == false ||
            IsColliderEnabled == false ||
            UICamera.currentTouchID == (-2))
        {
            return;
        }
        // true becomes false. Both false and null become true.
        this.State = !(m_is_active.GetValueOrDefault() && m_is_active.HasValue);
        // The guard keeps a toggle changed inside the event handlers from firing its own events.
        if (Current == null)
        {
            Current = this;
            if (EventDelegate.IsValid(m_on_change_events))
            {
                EventDelegate.Execute(m_on_change_events);
            }
            Current = null;
        }
    }
    #endregion

    #region Methods
    public void set(bool? state)
    {
        // Setting the same non-null value does nothing. Setting null while already null still
        // re-hides the sprites and reverses the tween.
        if (m_is_active.HasValue && m_is_active.Value.Equals(state))
        {
            return;
        }
        var was_active = m_is_active;
        m_is_active = state;
        if (state.HasValue)
        {
            // The tween plays forward only when leaving the null state.
            if (was_active.HasValue == false)
            {
                UIHelper.play(m_tween, true);
            }
            NGUITools.SetActive(m_sprite_active, m_is_active.Value);
            NGUITools.SetActive(m_sprite_inactive, !m_is_active.Value);
        }
        else
        {
            NGUITools.SetActive(m_sprite_active, false);
            NGUITools.SetActive(m_sprite_inactive, false);
            UIHelper.play(m_tween, false);
        }
    }
    #endregion

    #region Fields (serialized)
    [SerializeField]
    private UIWidget m_sprite_active;
    [SerializeField]
    private UIWidget m_sprite_inactive;
    [SerializeField]
    private UITweener m_tween;

    [SerializeField]
    private List<EventDelegate> m_on_change_events = new List<EventDelegate>();
    #endregion

    #region Fields
    private bool? m_is_active;
    #endregion
}
