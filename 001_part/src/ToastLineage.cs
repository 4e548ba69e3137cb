/*
 * Suggests moving on to the next kingdom when a house there is affordable and the map is not
 * already showing that kingdom. The widget shows the lineage one past the active one, and any
 * house purchase dismisses the toast.
 */
using UnityEngine;

public class ToastLineage : ToastBase {
    [SerializeField] private WidgetLineageDisplay m_widget_lineage;

    public override void add_listeners() {
        base.add_listeners();

        BuildingBase.on_building_purchase_event += on_building_purchase_listener;
    }

    public override bool is_relevant() {
        if (!base.is_relevant()) {
            return false;
        }

        ScreenMap screen_map = ScreenManager.get<ScreenMap>();
        if (screen_map == null) {
            return false;
        }

        // The target kingdom is the one get_transition_away returns for the active lineage; the
        // toast is hidden while the map already shows it.
        KingdomType kingdom = KingdomManager.get_transition_away(KingdomManager.ActiveLineage);
        if (screen_map.VisibleKingdomType == kingdom) {
            return false;
        }

        BuildingHouse building_house = BuildingManager.get_affordable_house(kingdom);
        return building_house != null;
    }

    public override void show() {
        base.show();

        // Casting the active lineage to LineageType and adding one gives the next lineage in enum
        // order.
        LineageType lineage_type = (LineageType)KingdomManager.ActiveLineage + 1;
        m_widget_lineage.show(lineage_type);
    }

    private void on_building_purchase_listener(BuildingBase building, BuildingBase.UpgradeInfo upgrade_info) {
        // Buying any house removes the toast, not only a house in the target kingdom.
        if (building.BuildingType == BuildingType.House) {
            dismiss();
        }
    }
}
