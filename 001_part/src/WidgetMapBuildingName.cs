/*
 * Shows a building's name label on the map, then hides it after a configured hold time plus the
 * show tween's duration. Hiding replays the same tweens with different flags and deactivates the
 * object once they finish.
 */
using UnityEngine;

public class WidgetMapBuildingName : WidgetMapInfo
{
    [SerializeField] private UILabel m_label_name;
    [SerializeField] private UITweener[] m_tweens_show;
    [SerializeField] private float m_hide_delay;

    public void show(string display_name)
    {
        if (gameObject.activeSelf)
            return;

        NGUITools.SetActive(this, true);

        UIHelper.set_value(m_label_name, display_name);

        float duration_delay = m_hide_delay;
        UITweener tween_data = UIHelper.play(m_tweens_show, true);
        duration_delay += UIHelper.get_duration(tween_data);

        GameHelper.wait_to_call(this, hide, duration_delay, false);
    }


    public void hide()
    {
        // Skips hiding while a show tween is still running, so an early call cannot cut the
        // entrance short.
        if (!gameObject.activeSelf || UIHelper.is_any_playing(m_tweens_show))
            return;

        float duration_delay = 0;
        UITweener tween_data = UIHelper.play(m_tweens_show, false, false);
        duration_delay += UIHelper.get_duration(tween_data);

        GameHelper.wait_to_call(this, () => NGUITools.SetActive(this, false), duration_delay, false);
    }
}
