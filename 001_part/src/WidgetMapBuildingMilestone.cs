/*
 * Flashes a milestone marker on the map: activates it, plays its show tweens, then deactivates it
 * after the tween duration; calls made while already active are ignored.
 */
using UnityEngine;

public class WidgetMapBuildingMilestone : WidgetMapInfo
{
    [SerializeField] private UITweener[] m_tweens_show;

    public void show()
    {
        if (gameObject.activeSelf)
            return;

        NGUITools.SetActive(this, true);

        float duration_delay = 0;
        UITweener tween_data = UIHelper.play(m_tweens_show);
        duration_delay += UIHelper.get_duration(tween_data);

        GameHelper.wait_to_call(this, () => NGUITools.SetActive(this, false), duration_delay, false);
    }
}
