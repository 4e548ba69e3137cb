/*
 * Points the player at the map's fast-travel button once the Jungle lineage is unlocked, as the
 * first step of a pair with TutorialLineageC01. Unless both steps are complete, register
 * subscribes to building purchases and to the tutorial heartbeat; of the purchases, only a
 * PortalToJungle purchase triggers a check. unsubscribe_and_show re-runs its gate checks each time
 * and, once they pass, removes both hooks. It then either skips both steps, if a Jungle kingdom is
 * already unlocked, or shows this one. Opening the fast-travel popup dismisses it.
 */
using I2.Loc;
using UnityEngine;

public class TutorialLineageC00 : TutorialInteractionHighlight
{
    public static void register()
    {
        if (TutorialManager.is_complete<TutorialLineageC00, TutorialLineageC01>())
        {
            return;
        }

        BuildingBase.on_building_purchase_event += on_building_purchase_listener;
        TutorialManager.on_tutorial_heartbeat_event += on_tutorial_heartbeat_listener;
    }

    protected override void on_dismiss_start()
    {
        base.on_dismiss_start();

        PopupBase.on_popup_show_event -= on_popup_show_listener;
    }

    protected override void add_listeners()
    {
        base.add_listeners();

        PopupBase.on_popup_show_event += on_popup_show_listener;
    }

    protected override Transform fetch_widget_transform(int index)
    {
        UIHelper.restore_buttons(UIManager.HUDBottom.ButtonFastTravelTransform);
        return UIManager.HUDBottom.ButtonFastTravelTransform;
    }

    private static void on_building_purchase_listener(BuildingBase building, BuildingBase.UpgradeInfo upgrade_info)
    {
        if (building.KingdomType == KingdomType.PortalToJungle)
        {
            unsubscribe_and_show();
        }
    }

    private static void on_tutorial_heartbeat_listener()
    {
        unsubscribe_and_show();
    }

    private void on_popup_show_listener(PopupBase popup)
    {
        if (popup is PopupFastTravel)
        {
            dismiss();
        }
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

        if(!PopupFastTravel.IsAvailable)
        {
            return;
        }

        if (!KingdomManager.is_lineage_unlocked(LineageType.Jungle))
        {
            return;
        }

        // Both hooks are removed before the skip-or-show branch, so whichever branch runs, neither
        // purchases nor heartbeats evaluate this step again.
        BuildingBase.on_building_purchase_event -= on_building_purchase_listener;
        TutorialManager.on_tutorial_heartbeat_event -= on_tutorial_heartbeat_listener;

        // A max kingdom other than Invalid means the player already has a Jungle kingdom, so both
        // fast-travel steps are marked skipped instead of being shown.
        if (KingdomManager.get_max_kingdom_unlocked(LineageType.Jungle) != KingdomType.Invalid)
        {
            TutorialManager.skip<TutorialLineageC00>();
            TutorialManager.skip<TutorialLineageC01>();
            return;
        }

        TutorialManager.show<TutorialLineageC00>();
    }
}
