/*
 * Base for pooled map overlay widgets pinned to a world anchor: populate assigns the anchor, and
 * Update moves the widget to the anchor's screen position. It recomputes only when its own dirty
 * flag is set (by populate, Awake, banner or camera events) or the map screen reports scrolling,
 * then clears the flag.
 */
using UnityEngine;

public abstract class WidgetMapInfo : MonoBehaviour, IPoolResource
{
    public string ResourceFilePath { get; set; }

    protected Transform m_anchor;
    protected Transform m_transform;
    private ScreenMap m_screen;
    private bool m_is_position_dirty;

    public virtual void populate(Transform anchor)
    {
        m_anchor = anchor;

        if (m_anchor == null)
        {
            NGUITools.SetActive(this, false);
            return;
        }

        NGUITools.SetActive(this, true);

        // Parks the widget away from its target and marks it dirty so the next Update snaps it to
        // the new anchor.
        m_transform.position = Vector3.down;
        m_is_position_dirty = true;
    }


    public virtual void return_to_pool(bool send_to_recycling = false)
    {
        NGUITools.SetActive(this, false);
        ResourceManager.return_to_pool(this, send_to_recycling);
        m_is_position_dirty = false;
    }

    protected virtual void Update()
    {
        // The map screen is looked up lazily and cached; without it, no positioning happens.
        if (m_screen == null)
            m_screen = ScreenManager.get<ScreenMap>();

        if (m_screen == null)
            return;

        if (!m_is_position_dirty && !m_screen.IsScrollableDirty)
            return;

        Vector3 screen_position = GameHelperTycoon.screen_position(m_anchor);

        if (!MathHelper.approximately(m_transform.position, screen_position))
            m_transform.position = screen_position;

        m_is_position_dirty = false;
    }

    private void on_banner_add_toggle_listener() => m_is_position_dirty = true;

    private void on_camera_reposition_event() => m_is_position_dirty = true;

    protected virtual void OnDestroy()
    {
        UIManager.on_banner_add_toggle_event -= on_banner_add_toggle_listener;
        UIManager.on_camera_reposition_event -= on_camera_reposition_event;
    }

    protected virtual void Awake()
    {
        m_is_position_dirty = true;
        m_transform = transform;

        UIManager.on_banner_add_toggle_event += on_banner_add_toggle_listener;
        UIManager.on_camera_reposition_event += on_camera_reposition_event;
    }
}
