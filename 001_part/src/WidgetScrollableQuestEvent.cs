/*
 * Quest row that, after the base populate, also shows a single unit of the video event's active
 * player resource.
 */
using UnityEngine;

/// <summary> Event quest prefab specific logic. </summary>
public class WidgetScrollableQuestEvent : WidgetScrollableQuest
{
    [SerializeField] WidgetPlayerResourceDelta m_widget_player_resource;

    public override void populate(object data)
    {
        base.populate(data);

        m_widget_player_resource.populate(
            new PlayerResourceDelta(VideoEventManager.ActivePlayerResource, 1),
            false);
    }
}
