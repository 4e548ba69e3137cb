/*
 * Turns a button into a hold control: instead of a click it fires press events when pressed,
 * release events when let go, and drag-out events when the pointer leaves while held. A release
 * after a drag-out fires nothing. Disabling the button while it is held fires the release events,
 * so listeners still see the hold end.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIButtonHold : UIButton
{
    [SerializeField]
    List<EventDelegate> m_on_press_events   = new List<EventDelegate>();
    [SerializeField]
    List<EventDelegate> m_on_release_events = new List<EventDelegate>();
    [SerializeField]
    List<EventDelegate> m_on_drag_out_events     = new List<EventDelegate>();
    bool m_has_dragged_out;
    bool m_has_been_pressed;

    public List<EventDelegate> OnPressEvents
    {
        get { return m_on_press_events; }
    }

    public List<EventDelegate> OnReleaseEvents
    {
        get { return m_on_release_events; }
    }

    public List<EventDelegate> OnDragOutEvents
    {
        get { return m_on_drag_out_events; }
    }

    /// <summary>
    /// Empty override, so no click handling runs for this button.
    /// </summary>
    protected override void OnClick()
    {
    }

    protected override void OnPress(bool is_pressed)
    {
        base.OnPress(is_pressed);

        // execute_delegates sets UIButton.current while handlers run, so a press raised from
        // inside those handlers is ignored here.
        if (UIButton.current != null || !isEnabled)
        {
            return;
        }

        if (is_pressed)
        {
            if (IsAvailable)
            {
                m_has_been_pressed = true;
                m_has_dragged_out = false;
                execute_delegates(m_on_press_events);
            }
            else
            {
                NGUITools.play_tweens(unavailableTweens, true, true);
                execute_delegates(onUnavailableClick);
            }
        }
        else if (m_has_been_pressed && !m_has_dragged_out)
        {
            m_has_been_pressed = false;
            execute_delegates(m_on_release_events);
        }
    }

    protected override void OnDragOut()
    {
        if (m_has_been_pressed)
        {
            m_has_dragged_out = true;
            execute_delegates(m_on_drag_out_events);
        }

        base.OnDragOut();
    }

    protected override void OnDisable()
    {
        if (m_has_been_pressed && !m_has_dragged_out)
        {
            execute_delegates(m_on_release_events);
        }

        m_has_dragged_out = false;
        m_has_been_pressed = false;

        base.OnDisable();
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        m_has_dragged_out = false;
        m_has_been_pressed = false;
    }

    void execute_delegates(List<EventDelegate> events)
    {
        // Handlers can read UIButton.current to find the button that fired them; it is cleared
        // afterwards.
        UIButton.current = this;
        EventDelegate.Execute(events);
        UIButton.current = null;
    }
}
