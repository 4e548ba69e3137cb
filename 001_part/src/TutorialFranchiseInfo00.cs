/*
 * On each tutorial heartbeat, checks whether to focus a DustValley franchise socket and show this
 * step, and stops listening once it is shown. register attaches no listener when both this step
 * and TutorialFranchiseInfo01 are complete.
 */
using UnityEngine;

public class TutorialFranchiseInfo00 : TutorialBase
{
    public static void register()
    {
        if (TutorialManager.is_complete<TutorialFranchiseInfo00, TutorialFranchiseInfo01>())
        {
            return;
        }

        TutorialManager.on_tutorial_heartbeat_event += on_tutorial_heartbeat_listener;
    }

    static void on_tutorial_heartbeat_listener()
    {
        unsubscribe_and_show();
    }

    static void unsubscribe_and_show()
    {
        if (!TutorialManager.is_complete<TutorialHouseNew01>())
        {
            return;
        }

        if (TutorialManager.is_ui_busy(true, true))
        {
            return;
        }

        if (!ScreenManager.is_active<ScreenMap>())
        {
            return;
        }

        if (TutorialManager.is_on_cooldown())
        {
            return;
        }

        int num_active_advisors = AdvisorManager.get_num_active_advisors(LineageType.Earth);
        // Needs at least two active Earth advisors; with one or none the heartbeat keeps retrying.
        if (num_active_advisors < 2)
        {
            return;
        }

        TutorialManager.clear_focus();
        TutorialManager.focus_on_socket<TutorialFranchiseInfo00>(BuildingType.Franchise, KingdomType.DustValley, FranchiseType.Invalid, true);
        // If focusing found no socket, the heartbeat listener stays attached so a later heartbeat
        // retries.
        if (!TutorialManager.FocusMapSocket.is_index_valid(0))
        {
            return;
        }

        TutorialManager.on_tutorial_heartbeat_event -= on_tutorial_heartbeat_listener;
        TutorialManager.show<TutorialFranchiseInfo00>();
    }
}
