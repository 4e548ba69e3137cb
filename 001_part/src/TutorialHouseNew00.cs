/*
 * Highlights the house toast on the map as the first of two house-tutorial steps;
 * TutorialHouseNew01 is the second. register hooks toast-show and heartbeat events, and each event
 * runs unsubscribe_and_show. That method waits until the UI is idle and the map screen is active.
 * If a MotoCity house has already been bought it skips both steps; otherwise it shows this
 * tutorial once the house toast is active. While shown, the tutorial is dismissed when the house
 * toast finishes its dismiss tweens, or from Update when the toast is no longer relevant or the
 * map shows MotoCity.
 */
using UnityEngine;

public class TutorialHouseNew00 : TutorialInteractionHighlight {
	#region statics

	[SerializeField]
	private GameObject m_display;

	public static void register() {
		// Registration is skipped only when both this step and TutorialHouseNew01 are complete.
		if (TutorialManager.is_complete<TutorialHouseNew00, TutorialHouseNew01>()) { return; }

		ToastBase.on_show_tweens_finished_event += on_toast_show_tweens_finished_listener;
		TutorialManager.on_tutorial_heartbeat_event += on_tutorial_heartbeat_listener;
	}

	#endregion
	
	#region inherited

	protected override void on_show_start() {
		base.on_show_start();

		UIManager.Toaster.get<ToastHouse>().set_to_ultra_priority();
	}

	protected override void on_dismiss_start() {
		base.on_dismiss_start();

		// Removes the per-instance toast listeners added in add_listeners, so a dismissed instance
		// stops reacting to toast events.
		ToastBase.on_dismiss_tweens_finished_event -= on_dismiss_tweens_finished_listener;
		ToastBase.on_toast_click_event -= on_toast_click_listener;
	}

	protected override void add_listeners() {
		base.add_listeners();

		ToastBase.on_dismiss_tweens_finished_event += on_dismiss_tweens_finished_listener;
		ToastBase.on_toast_click_event += on_toast_click_listener;
	}
	
	protected override Transform fetch_widget_transform(int index) {
		ToastHouse toast = UIManager.Toaster.get<ToastHouse>();
		// The buttons are restored before the toast transform is returned, because the base class
		// then reparents that transform under the highlight.
		UIHelper.restore_buttons(toast);

		return toast.transform;
	}

	#endregion

	#region callbacks

	private void on_dismiss_tweens_finished_listener(ToastBase toast) {
		if (!(toast is ToastHouse)) { return; }
		dismiss();
	}
	
	private void on_toast_click_listener(ToastBase toast) {
		if (!(toast is ToastHouse)) { return; }

		// Unsubscribes after the first house-toast click, so only that click hides m_display; the
		// tutorial itself stays up until the toast's dismiss tweens finish.
		ToastBase.on_toast_click_event -= on_toast_click_listener;
		NGUITools.SetActive(m_display, false);
	}

	#endregion
	
	/// <summary>
	/// Runs every frame while the component is active, and both checks can call dismiss in the same
	/// frame.
	/// </summary>
	private void Update() {
		if (!UIManager.Toaster.get<ToastHouse>().is_relevant()) {
			dismiss();
		}

		ScreenMap map = ScreenManager.get<ScreenMap>();
		if (map != null && map.VisibleKingdomType == KingdomType.MotoCity) {
			dismiss();
		}
	}

	private static void on_toast_show_tweens_finished_listener(ToastBase toast) {
		unsubscribe_and_show();
	}

	private static void on_tutorial_heartbeat_listener() {
		unsubscribe_and_show();
	}
	
	private static void unsubscribe_and_show() {
		if (TutorialManager.is_ui_busy(false, false)) { return; }
		if (!ScreenManager.is_active<ScreenMap>()) { return; }
		
		// Both static subscriptions are removed on the skip path and on the show path. Every
		// earlier return keeps them, so a later toast or heartbeat event tries again.
		if (Statistics.get_num_house_purchases(KingdomType.MotoCity) > 0) {
			ToastBase.on_show_tweens_finished_event -= on_toast_show_tweens_finished_listener;
			TutorialManager.on_tutorial_heartbeat_event -= on_tutorial_heartbeat_listener;

			TutorialManager.skip<TutorialHouseNew00>();
			TutorialManager.skip<TutorialHouseNew01>();
			return;
		}
		if (!UIManager.Toaster.is_active<ToastHouse>()) { return; }
		
		ToastBase.on_show_tweens_finished_event -= on_toast_show_tweens_finished_listener;
		TutorialManager.on_tutorial_heartbeat_event -= on_tutorial_heartbeat_listener;
		
		TutorialManager.show<TutorialHouseNew00>();
	}
}
