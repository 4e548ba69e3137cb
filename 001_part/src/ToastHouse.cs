/*
 * Offers a house toast only while the map screen is up and an affordable house lies in a kingdom
 * other than the one shown, dismissing it when a house is bought or the toast stops applying.
 */
using UnityEngine;

#pragma warning disable 468

public class ToastHouse : ToastBase
{
    public ToastHouse() : base()
    {
    }

    public override bool is_relevant()
    {
        if(!base.is_relevant())
            return false;

        var sm = ScreenManager.get<ScreenMap>();
        if(sm == null)
            return false;

        var building = BuildingManager.get_affordable_house(KingdomManager.ActiveLineage,
                                                            ABVariables.TOAST_HOUSE_NUM_BUILDING_UPGRADES.Value);
        if(building == null)
            return false;

        // Houses in kingdoms ordered past the active lineage's final kingdom are skipped.
        if(building.KingdomType > KingdomManager.ActiveLineageKingdomFinal)
            return false;
        return building.KingdomType != sm.VisibleKingdomType;
    }

    public override void add_listeners()
    {
        base.add_listeners();

        BuildingBase.on_building_purchase_event += on_building_purchase_listener;
    }

    void on_building_purchase_listener(BuildingBase building,
                                       BuildingBase.UpgradeInfo upgrade_info)
    {
        // A house purchase always dismisses; other purchases dismiss only if relevance has lapsed.
        if(building.BuildingType == BuildingType.House ||
           !is_relevant())
        {
            dismiss(true);
        }
    }
}
