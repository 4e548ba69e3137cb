/// <summary>
/// Highlights the CurrencySoftB widget in the top HUD once the player is viewing the Space lineage.
/// Map-load completion and heartbeats both retry until the UI is idle, the map screen is active and
/// finished loading, and Space is the active lineage. Then both listeners are dropped and the
/// tutorial is shown, with no skip path. Registration stops once both this step and
/// TutorialLineage04 are complete.
/// </summary>
public class TutorialLineage02 : TutorialInteractionHighlight {
	#region statics

	public static void register() {
		if (TutorialManager.is_complete<TutorialLineage02, TutorialLineage04>()) { return; }
		
		ScreenMap.on_load_map_complete_event += on_load_map_complete_listener;
		TutorialManager.on_tutorial_heartbeat_event += on_tutorial_heartbeat_listener;
	}
	
	#endregion
	
	#region inherited
	
	protected override UnityEngine.Transform fetch_widget_transform(int index) {
		return UIManager.HUDTop.get_widget(PlayerResourceType.CurrencySoftB).transform;
	}
	
	#endregion

	#region callbacks

	private static void on_load_map_complete_listener() {
		unsubscribe_and_show();
	}
	
	private static void on_tutorial_heartbeat_listener() {
		unsubscribe_and_show();
	}
	
	#endregion
	
	private static void unsubscribe_and_show() {
		if (TutorialManager.is_ui_busy()) { return; }
		if (!ScreenManager.is_active<ScreenMap>()) { return; }
		if (ScreenMap.IsLoading) { return; }
		
		if (KingdomManager.ActiveLineage != LineageType.Space) { return; }
		
		ScreenMap.on_load_map_complete_event -= on_load_map_complete_listener;
		TutorialManager.on_tutorial_heartbeat_event -= on_tutorial_heartbeat_listener;
		
		TutorialManager.show<TutorialLineage02>();
	}
}
