/*
 * Final Space-lineage step, run after TutorialLineage03 is dismissed. It focuses the franchise
 * socket in the first Space kingdom and highlights it for purchase. The listener is removed before
 * focusing, so there is a single attempt, and the step is skipped when no socket is found.
 * Clicking the socket fires the focused building info's for-sale action when one exists, then
 * dismisses.
 */
using UnityEngine;

public class TutorialLineage04 : TutorialInteractionHighlight {
	#region statics
	
	public static void register() {
		if (TutorialManager.is_complete<TutorialLineage04>()) { return; }
		
		TutorialBase.on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
	}
	
	#endregion
	
	#region editor
	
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
			TutorialManager.FocusMapSocket[0].toggle_widgets(true);
		}
	}

	protected override Transform fetch_widget_transform(int index) {
		return TutorialManager.fetch_socket_transform(index);
	}

	#endregion

	#region callbacks

	private static void on_tutorial_dismiss_listener(TutorialBase tutorial) {
		if (!(tutorial is TutorialLineage03)) { return; }
		unsubscribe_and_show();
	}

	#endregion
	
	private static void unsubscribe_and_show() {
		TutorialBase.on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;

		TutorialManager.clear_focus();
		// Uses the first kingdom listed for the Space lineage as the one whose franchise socket is
		// highlighted.
		TutorialManager.focus_on_socket<TutorialLineage04>(
			BuildingType.Franchise, 
			KingdomManager.KINGDOMS[LineageType.Space].first()
		);

		if (!TutorialManager.FocusMapSocket.is_index_valid(0)) {
			TutorialManager.skip<TutorialLineage04>();
			return;			
		}
		
		TutorialManager.show<TutorialLineage04>();
	}
}
