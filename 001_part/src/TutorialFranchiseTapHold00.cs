/*
 * Teaches multi-upgrading the FireworkFoundry franchise. The static listeners from register poll
 * each heartbeat for a moment in DustValley when 23 levels can be upgraded at once. They skip the
 * step outright once any upgrade of five or more levels happens. Once shown, instance listeners
 * total multi-upgrade levels and dismiss after three, and any popup also dismisses it. Update
 * rechecks every frame and dismisses when a three-level upgrade is no longer valid or would hit a
 * milestone before TutorialMilestone01 is done.
 */
using UnityEngine;

public class TutorialFranchiseTapHold00 : TutorialInteractionHighlight
{
    /// <summary>
    /// Levels the player must gain with multi-upgrade while shown; it is also the upgrade size
    /// checked in Update.
    /// </summary>
    const int UPGRADE_COUNT = 3;
    const int UPGRADE_COUNT_SKIP = 5;
    const int UPGRADE_COUNT_TRIGGER = 23;
    const int LEVEL_THRESHOLD_A = 20;
    const int LEVEL_THRESHOLD_B = 24;

    /// <summary>
    /// Running total of levels gained through multi-upgrade since this instance started listening.
    /// </summary>
    int m_counter;

    public static void register()
    {
        if (TutorialManager.is_complete<TutorialFranchiseTapHold00>())
        {
            return;
        }

        BuildingBase.on_building_upgraded_event += on_building_upgraded_static_listener;
        TutorialManager.on_tutorial_heartbeat_event += on_tutorial_heartbeat_listener;
    }

    static void on_building_upgraded_static_listener(BuildingBase building, BuildingBase.UpgradeInfo upgrade_info)
    {
        // Any building counts here: a single upgrade of 5 or more levels marks the step skipped.
        if (upgrade_info.Count >= UPGRADE_COUNT_SKIP)
        {
            TutorialManager.skip<TutorialFranchiseTapHold00>();
        }
    }

    protected override void on_show_start()
    {
        base.on_show_start();

        if (TutorialManager.FocusMapSocket.is_index_valid(0))
        {
            TutorialManager.FocusMapSocket[0].toggle_widgets(true);
        }
    }

    protected override void on_dismiss_start()
    {
        base.on_dismiss_start();

        BuildingBase.on_building_upgraded_event -= on_building_upgraded_listener;
        PopupBase.on_popup_show_event -= on_popup_show_listener;
    }

    protected override void add_listeners()
    {
        base.add_listeners();

        BuildingBase.on_building_upgraded_event += on_building_upgraded_listener;
        PopupBase.on_popup_show_event += on_popup_show_listener;
    }

    protected override Transform fetch_widget_transform(int index)
    {
        return TutorialManager.fetch_socket_transform(index);
    }

    void on_building_upgraded_listener(BuildingBase building, BuildingBase.UpgradeInfo upgrade_info)
    {
        // Upgrades made outside multi-upgrade mode don't count toward the total.
        if (!WidgetMapBuildingInfo.IsMultiUpgradeActive)
        {
            return;
        }

        // Adds the batch size, so one 3-level upgrade ends the step at once, while 1-level
        // upgrades need three events.
        m_counter += upgrade_info.Count;
        if (m_counter < UPGRADE_COUNT)
        {
            return;
        }

        dismiss();
    }

    void on_popup_show_listener(PopupBase popup)
    {
        dismiss();
    }

    void Update()
    {
        BuildingFranchise franchise = BuildingManager.get_franchise(FranchiseType.FireworkFoundry);
        // Recomputed every frame; once the three-level upgrade info is no longer valid, the step
        // ends.
        BuildingBase.UpgradeInfo upgrade_info = franchise.get_upgrade_info(UPGRADE_COUNT, false);
        if (!upgrade_info.IsValid)
        {
            dismiss();
            return;
        }

        // Keeps clear of the milestone tutorial: if the next three levels reach a milestone before
        // TutorialMilestone01 is complete, this step dismisses.
        if (upgrade_info.IsMilestone && !TutorialManager.is_complete<TutorialMilestone01>())
        {
            dismiss();
        }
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

        ScreenMap screen_map = ScreenManager.get<ScreenMap>();
        if (screen_map == null || screen_map.VisibleKingdomType != KingdomType.DustValley)
        {
            return;
        }

        if (TutorialManager.is_on_cooldown())
        {
            return;
        }

        BuildingFranchise franchise = BuildingManager.get_franchise(FranchiseType.FireworkFoundry);

        // Levels 20 to 24 inclusive are held back until TutorialMilestone01 is complete; level 22
        // waits, level 25 goes on.
        if (!TutorialManager.is_complete<TutorialMilestone01>() && franchise.Level >= LEVEL_THRESHOLD_A && franchise.Level <= LEVEL_THRESHOLD_B)
        {
            return;
        }

        BuildingBase.UpgradeInfo upgrade_info = franchise.get_upgrade_info(UPGRADE_COUNT_TRIGGER, false);
        // The returned count must be exactly 23 and valid; anything else means the trigger isn't
        // met yet and the heartbeat tries again.
        if (upgrade_info.Count != UPGRADE_COUNT_TRIGGER || !upgrade_info.IsValid)
        {
            return;
        }

        TutorialManager.clear_focus();
        TutorialManager.focus_on_socket<TutorialFranchiseTapHold00>(BuildingType.Franchise, KingdomType.DustValley, FranchiseType.Invalid, true);
        if (!TutorialManager.FocusMapSocket.is_index_valid(0))
        {
            return;
        }

        // Both static listeners come off together only after focus succeeds, so every earlier
        // return keeps polling.
        BuildingBase.on_building_upgraded_event -= on_building_upgraded_static_listener;
        TutorialManager.on_tutorial_heartbeat_event -= on_tutorial_heartbeat_listener;

        TutorialManager.show<TutorialFranchiseTapHold00>();
    }
}
