/*
 * First Space-lineage step; it highlights the fast-travel button in the bottom HUD. A
 * RocketToSpace building purchase or a heartbeat tries to start it. It proceeds only when the UI
 * is idle, the map is active, fast travel is available and the Space lineage is unlocked. If a
 * Space kingdom is already unlocked, this step and TutorialLineage01 are both skipped. Opening the
 * fast-travel popup dismisses it, and TutorialLineage01 carries on inside that popup.
 */
using UnityEngine;

public class TutorialLineage00 : TutorialInteractionHighlight {
	#region statics

	public static void register() {
		// Registration is skipped only when both Space-lineage steps 00 and 01 are complete.
		if (TutorialManager.is_complete<TutorialLineage00, TutorialLineage01>()) { return; }
		
		BuildingBase.on_building_purchase_event += on_building_purchase_listener;
		TutorialManager.on_tutorial_heartbeat_event += on_tutorial_heartbeat_listener;
	}

	#endregion
	
	#region inherited

	protected override void on_dismiss_start() {
		base.on_dismiss_start();
		
		PopupBase.on_popup_show_event -= on_popup_show_listener;
	}

	protected override void add_listeners() {
		base.add_listeners();
		
		PopupBase.on_popup_show_event += on_popup_show_listener;
	}

	protected override Transform fetch_widget_transform(int index) {
		UIHelper.restore_buttons(UIManager.HUDBottom.ButtonFastTravelTransform);
		return UIManager.HUDBottom.ButtonFastTravelTransform;
	}

	#endregion
	
	#region callbacks
	
	private static void on_building_purchase_listener(BuildingBase building, BuildingBase.UpgradeInfo upgrade_info) {
		// Purchases in other kingdoms are ignored; the heartbeat still polls for everything else.
		if (building.KingdomType != KingdomType.RocketToSpace) { return; }
		unsubscribe_and_show();
	}
	
	private static void on_tutorial_heartbeat_listener() {
		unsubscribe_and_show();
	}
	
	private void on_popup_show_listener(PopupBase popup) {
		if (!(popup is PopupFastTravel)) { return; }
		dismiss();
	}
	
	#endregion
	
	private static void unsubscribe_and_show() {
		if (TutorialManager.is_ui_busy()) { return; }
		if (!ScreenManager.is_active<ScreenMap>()) { return; }
		if (!PopupFastTravel.IsAvailable) { return; }
		if (!KingdomManager.is_lineage_unlocked(LineageType.Space)) { return; }
		
		// Both listeners stay subscribed until every precondition above holds.
		BuildingBase.on_building_purchase_event -= on_building_purchase_listener;
		TutorialManager.on_tutorial_heartbeat_event -= on_tutorial_heartbeat_listener;
		
		if (KingdomManager.get_max_kingdom_unlocked(LineageType.Space) != KingdomType.Invalid) {
			TutorialManager.skip<TutorialLineage00>();
			TutorialManager.skip<TutorialLineage01>();
			return;
		}
		
		TutorialManager.show<TutorialLineage00>();
	}
}
