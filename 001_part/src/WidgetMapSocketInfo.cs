/*
 * Base class for info widgets tied to a WidgetMapSocket: it stores the socket, hides itself when
 * there is none, falls back to the socket's transform as anchor, and forwards clicks to the
 * socket.
 */
using UnityEngine;

public abstract class WidgetMapSocketInfo : WidgetMapInfo
{
    protected WidgetMapSocket m_socket = null;

    public void on_click()
    {
        m_socket.on_click();
    }

    public virtual void populate(WidgetMapSocket socket, Transform anchor)
    {
        m_socket = socket;
        if(m_socket == null)
        {
            NGUITools.SetActive(this, false);
            return;
        }

        if(anchor == null)
        {
            anchor = m_socket.transform;
        }
        base.populate(anchor);
    }
}
