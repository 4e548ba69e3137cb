/*
 * Base for popups whose content is a scrollable list. Awake finds the UIScrollableBase on the same
 * object, and refresh_scrollable_base either refreshes its widgets or rebuilds them from
 * fetch_data.
 */
using UnityEngine;

public abstract class PopupScrollable : PopupBase
{
    protected UIScrollableBase m_scrollable_base;

    protected abstract ISortable[] fetch_data();



    public WidgetScrollable get_widget_scrollable(ISortable data) { return m_scrollable_base != null ? m_scrollable_base.get_widget(data) : null; }



    protected override void toggle_additional_input(bool available) { m_scrollable_base.toggle_additional_input(available); }

    protected void refresh_scrollable_base(bool is_data_dirty = false)
    {
        // Null or empty data always forces a rebuild.
        if (m_scrollable_base.Data == null || m_scrollable_base.Data.Length == 0)
        {
            is_data_dirty = true;
        }

        if (!is_data_dirty)
        {
            m_scrollable_base.refresh();
            return;
        }

        // The scroll index is read before the rebuild and restored after it, so the position
        // survives new data.
        int scroll_index = m_scrollable_base.ScrollIndex;

        m_scrollable_base.rebuild(fetch_data());
        m_scrollable_base.snap_to_index(scroll_index);
    }

    protected override void Awake()
    {
        base.Awake();

        m_scrollable_base = gameObject.GetComponent<UIScrollableBase>();

        if (m_scrollable_base != null)
        {
            m_scrollable_base.setup(this, null);
        }
    }
}
