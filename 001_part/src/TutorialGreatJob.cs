/*
 * Shows this step once the player owns enough Earth franchises, checking on every building
 * purchase.
 */
using UnityEngine;

public class TutorialGreatJob : TutorialBase
{
    public static void register()
    {
        if (TutorialManager.is_complete<TutorialGreatJob>())
        {
            return;
        }

        BuildingBase.on_building_purchase_event += on_building_purchase_listener;
    }

    static void on_building_purchase_listener(BuildingBase building, BuildingBase.UpgradeInfo upgrade_info)
    {
        unsubscribe_and_show();
    }

    static void unsubscribe_and_show()
    {
        if (TutorialManager.is_ui_busy(true, true))
        {
            return;
        }

        // The threshold comes from ABVariables.TUTORIAL_GREAT_JOB_COUNT. A purchase while the UI
        // is busy or below the count keeps the listener for the next purchase.
        if (BuildingManager.get_purchased_count(LineageType.Earth, BuildingType.Franchise) < ABVariables.TUTORIAL_GREAT_JOB_COUNT.Value)
        {
            return;
        }

        BuildingBase.on_building_purchase_event -= on_building_purchase_listener;

        TutorialManager.show<TutorialGreatJob>();
    }
}
