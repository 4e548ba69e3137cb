/*
 * Base for screens built around a UIScrollableBase on the same GameObject: Awake finds it and sets
 * it up, and subclasses supply rows through fetch_data. refresh_scrollable_base chooses between a
 * light refresh and a full rebuild that keeps the scroll position.
 */
using System;
using UnityEngine;

public abstract class ScreenScrollable : ScreenBase
{
    protected UIScrollableBase m_scrollable_base = null;

    protected bool m_is_data_dirty = false;
    public bool IsScrollableDirty { get { return m_scrollable_base.DirtyCounter > 0; } }

    public override void refresh()
    {
        m_scrollable_base.refresh();
    }

    protected override void toggle_additional_input(bool available)
    {
        m_scrollable_base.toggle_additional_input(available);
    }

    protected void refresh_scrollable_base(bool is_data_dirty = false, System.Action delay_callback = null)
    {
        // A null or empty list always forces a rebuild, and only then is the delayed callback
        // kept, so a populated list rebuilds at once.
        if (m_scrollable_base.Data.is_null_empty())
        {
            is_data_dirty = true;
        }
        else
        {
            delay_callback = null;
        }

        if (!is_data_dirty)
        {
            m_scrollable_base.refresh();
            return;
        }

        int scroll_index = m_scrollable_base.ScrollIndex; // We need to retrieve this prior to rebuilding, otherwise the we will lose it.

        if (delay_callback == null)
        {
            m_scrollable_base.rebuild(fetch_data());
            m_scrollable_base.snap_to_index(scroll_index);
        }
        else
        {
            // A rebuild from an empty list waits 0.1 seconds, then restores the saved index and
            // runs the callback.
            this.wait_to_call(
                () =>
                {
                    m_scrollable_base.rebuild(fetch_data());
                    m_scrollable_base.snap_to_index(scroll_index);

                    if (delay_callback != null)
                    {
                        delay_callback();
                    }
                },
                0.1f);
        }
    }
    
    protected abstract ISortable[] fetch_data();

    protected override void Awake()
    {
        base.Awake();

        m_scrollable_base = gameObject.GetComponent<UIScrollableBase>();
        m_scrollable_base.setup(this, null);
    }
}
