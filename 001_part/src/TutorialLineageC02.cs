/*
 * Once the player is on the Jungle map, focuses on the Franchise socket of the first Jungle
 * kingdom and highlights it. register hooks map-load completion and the heartbeat.
 * unsubscribe_and_show waits until the UI is free, the map screen is active and has finished
 * loading, and Jungle is the active lineage, then drops both hooks and sets the focus. If no
 * socket could be focused, the tutorial is skipped instead. Clicking the socket forwards the click
 * to the focused building's for-sale handler and dismisses.
 */
using UnityEngine;
using I2.Loc;

public class TutorialLineageC02 : TutorialInteractionHighlight
{
    public static void register()
    {
        if (TutorialManager.is_complete<TutorialLineageC02>())
        {
            return;
        }

        ScreenMap.on_load_map_complete_event += on_load_map_complete_listener;
        TutorialManager.on_tutorial_heartbeat_event += on_tutorial_heartbeat_listener;
    }

    public void on_socket_click()
    {
        // The building click is forwarded only when a focused building exists; dismissal happens
        // either way.
        if (TutorialManager.FocusBuildingInfo.is_index_valid(0))
        {
            TutorialManager.FocusBuildingInfo[0].on_for_sale_click();
        }

        dismiss();
    }

    protected override void on_show_start()
    {
        base.on_show_start();

        if (TutorialManager.FocusMapSocket.is_index_valid(0))
        {
            TutorialManager.FocusMapSocket[0].toggle_widgets(true);
        }
    }

    protected override Transform fetch_widget_transform(int index)
    {
        return TutorialManager.fetch_socket_transform(index);
    }

    private static void on_load_map_complete_listener()
    {
        unsubscribe_and_show();
    }

    private static void on_tutorial_heartbeat_listener()
    {
        unsubscribe_and_show();
    }

    private static void unsubscribe_and_show()
    {
        if (TutorialManager.is_ui_busy(true, true))
        {
            return;
        }

        if (!ScreenManager.is_active<ScreenMap>())
        {
            return;
        }

        if (ScreenMap.IsLoading)
        {
            return;
        }

        if (KingdomManager.ActiveLineage != LineageType.Jungle)
        {
            return;
        }

        ScreenMap.on_load_map_complete_event -= on_load_map_complete_listener;
        TutorialManager.on_tutorial_heartbeat_event -= on_tutorial_heartbeat_listener;

        // Focus is cleared first so that FocusMapSocket index 0, checked below, reflects only this
        // request.
        TutorialManager.clear_focus();
        TutorialManager.focus_on_socket<TutorialLineageC02>(BuildingType.Franchise, KingdomManager.KINGDOMS[LineageType.Jungle].first(), FranchiseType.Invalid, false);

        // An empty focus list means no matching socket was found; skipping prevents a highlight
        // with no target.
        if (!TutorialManager.FocusMapSocket.is_index_valid(0))
        {
            TutorialManager.skip<TutorialLineageC02>();
            return;
        }

        TutorialManager.show<TutorialLineageC02>();
    }
}
