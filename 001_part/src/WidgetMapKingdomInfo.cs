/*
 * Kingdom name-and-icon label on the map, with the same timed show-then-hide cycle as the building
 * name widget.
 */
using UnityEngine;

public class WidgetMapKingdomInfo : WidgetMapInfo
{
    [SerializeField] private UILabel m_label_name;
    [SerializeField] private WidgetIcon2D m_icon;
    [SerializeField] private UITweener[] m_tweens_show;
    [SerializeField] private float m_hide_delay;

    public void populate(WidgetScrollableMap map, Transform anchor)
    {
        base.populate(anchor);
        // Starts hidden even with a valid anchor; only show makes it visible.
        NGUITools.SetActive(this, false);

        // Label and icon are filled only for a valid, non-transition kingdom definition; otherwise
        // the previous text and sprite stay.
        if (map.Data is not KingdomDefinition map_definition 
            || map_definition.KingdomType == KingdomType.Invalid 
            || KingdomManager.is_transition(map_definition.KingdomType))
            return;

        UIHelper.set_value(m_label_name, map_definition.DisplayName);
        m_icon.change_sprite(map_definition.SpriteName);
    }


    public void show()
    {
        if (gameObject.activeSelf)
            return;

        NGUITools.SetActive(this, true);

        // Hide runs after m_hide_delay plus the show tween's duration; for example, a 2 s hold and
        // a 0.5 s tween give 2.5 s.
        float duration_delay = m_hide_delay;
        UITweener tween_data = UIHelper.play(m_tweens_show, true);
        duration_delay += UIHelper.get_duration(tween_data);

        GameHelper.wait_to_call(this, hide, duration_delay, false);
    }


    public void hide()
    {
        if (!gameObject.activeSelf || UIHelper.is_any_playing(m_tweens_show))
            return;

        float duration_delay = 0;
        UITweener tween_data = UIHelper.play(m_tweens_show, false, false);
        duration_delay += UIHelper.get_duration(tween_data);

        GameHelper.wait_to_call(this, () => NGUITools.SetActive(this, false), duration_delay, false);
    }
}
