/*
 * Second house step: after TutorialHouseNew00 is dismissed, it focuses a house socket in MotoCity
 * and highlights it for purchase. unsubscribe_and_show removes its listener before any check, so
 * it gets one attempt. If the visible map is not MotoCity or no socket is found, it simply stops.
 * It skips itself when the focused building's upgrade info is not valid.
 */
using UnityEngine;

public class TutorialHouseNew01 : TutorialInteractionHighlight {
	private const int HOUSE_INDEX = 5;

	#region statics

	public static void register() {
		if (TutorialManager.is_complete<TutorialHouseNew01>()) { return; }
		
		TutorialBase.on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
	}
	
	#endregion
	
	#region editor
	
	/// <summary>
	/// Bound in the editor; it fires the first focused building info's for-sale action when one
	/// exists and dismisses either way.
	/// </summary>
	public void on_socket_click() {
		if (TutorialManager.FocusBuildingInfo.is_index_valid(0)) {
			TutorialManager.FocusBuildingInfo[0].on_for_sale_click();
		}
		
		dismiss();
	}
	
	#endregion

	#region inherited

	protected override void on_show_start() {
		base.on_show_start();
		
		if (TutorialManager.FocusMapSocket.is_index_valid(0)) {
			// Switches on the focused socket's widgets before the base class positions the
			// highlight over it.
			TutorialManager.FocusMapSocket[0].toggle_widgets(true);
		}

		UIManager.Toaster.get<ToastHouse>().set_to_ultra_priority();
	}

	protected override Transform fetch_widget_transform(int index) {
		return TutorialManager.fetch_socket_transform(index);
	}

	#endregion

	#region callbacks

	private static void on_tutorial_dismiss_listener(TutorialBase tutorial) {
		if (!(tutorial is TutorialHouseNew00)) { return; }
		unsubscribe_and_show();
	}

	#endregion
	
	private static void unsubscribe_and_show() {
		// Unsubscribing first means this runs at most once per registration, even when a check
		// below returns early.
		TutorialBase.on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;

		ScreenMap map = ScreenManager.get<ScreenMap>();
		if (map == null) { return; }
		if (map.VisibleKingdomType != KingdomType.MotoCity) { return; }
		
		TutorialManager.clear_focus();
		TutorialManager.focus_on_socket<TutorialHouseNew01>(BuildingType.House, KingdomType.MotoCity);

		if (!TutorialManager.FocusMapSocket.is_index_valid(0)) { return; }
		if (!TutorialManager.FocusMapSocket[0].Building.get_upgrade_info().IsValid) {
			TutorialManager.skip<TutorialHouseNew01>();
			return;			
		}
		
		TutorialManager.show<TutorialHouseNew01>();
	}
}
