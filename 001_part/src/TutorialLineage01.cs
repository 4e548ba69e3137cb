/*
 * Second Space-lineage step; it highlights the Space lineage widget inside the fast-travel popup.
 * It is tried when that popup is shown or TutorialLineage00 is dismissed. It requires no other
 * tutorial to be active, the popup to be active and Space to be unlocked. As in step 00, an
 * already unlocked Space kingdom skips both steps. Closing the popup dismisses it.
 */
using UnityEngine;

public class TutorialLineage01 : TutorialInteractionHighlight {
	#region statics

	public static void register() {
		if (TutorialManager.is_complete<TutorialLineage01>()) { return; }
		
		PopupBase.on_popup_show_event += on_popup_show_listener;
		TutorialBase.on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
	}
	
	#endregion
	
	#region inherited

	protected override void on_dismiss_start() {
		base.on_dismiss_start();
		
		// Every dismissal activates all possible Space advisors, whether the popup was closed or
		// the tutorial ended some other way.
		AdvisorManager.activate_all_possible(LineageType.Space);

		PopupBase.on_popup_dismiss_event -= on_popup_dismiss_listener;
	}

	protected override void add_listeners() {
		base.add_listeners();
		
		PopupBase.on_popup_dismiss_event += on_popup_dismiss_listener;
	}

	protected override Transform fetch_widget_transform(int index) {
		PopupFastTravel popup = PopupManager.get<PopupFastTravel>();
		// With no popup open this returns null, which makes position_interaction in the base class
		// dismiss the tutorial.
		if (popup == null) { return null; }
		
		return popup.get_transform_widget_lineage(LineageType.Space);
	}

	#endregion
	
	#region callbacks

	private static void on_popup_show_listener(PopupBase popup) {
		if (!(popup is PopupFastTravel)) { return; }
		unsubscribe_and_show();
	}

	private static void on_tutorial_dismiss_listener(TutorialBase tutorial) {
		if (!(tutorial is TutorialLineage00)) { return; }
		unsubscribe_and_show();
	}

	private void on_popup_dismiss_listener(PopupBase popup) {
		if (!(popup is PopupFastTravel)) { return; }
		
		// Unsubscribes before dismissing so the handler runs once; on_dismiss_start removes the
		// same listener again as well.
		PopupBase.on_popup_dismiss_event -= on_popup_dismiss_listener;
		dismiss();
	}
	
	#endregion

	private static void unsubscribe_and_show() {
		// Any active tutorial blocks this attempt, and the show and dismiss listeners stay
		// subscribed for the next event.
		if (TutorialManager.is_any_active()) { return; }
		if (!PopupManager.is_active<PopupFastTravel>()) { return; }
		if (!KingdomManager.is_lineage_unlocked(LineageType.Space)) { return; }

		PopupBase.on_popup_show_event -= on_popup_show_listener;
		TutorialBase.on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;
		
		if (KingdomManager.get_max_kingdom_unlocked(LineageType.Space) != KingdomType.Invalid) {
			TutorialManager.skip<TutorialLineage00>();
			TutorialManager.skip<TutorialLineage01>();
			return;
		}
		
		TutorialManager.show<TutorialLineage01>();
	}
}
