/// <summary>
/// Highlights the IronSource offer-wall toast on the map once TutorialRewardCrates08 is complete.
/// Registration needs both offer-wall A/B flags. Heartbeats then retry until the UI is idle, the
/// map is active, the manager is off cooldown and the toast is active. At that point polling stops:
/// the step is skipped if IronSource incentive points already exist, otherwise it is shown. While
/// shown, clicking the toast or the toast finishing its dismiss tweens dismisses the tutorial.
/// </summary>
public class TutorialIronSource00 : TutorialInteractionHighlight {
	#region statics

	public static void register() {
		if (TutorialManager.is_complete<TutorialIronSource00>()) { return; }
		if (!ABVariables.IRON_SOURCE_OFFER_WALL_ENABLED.Value) { return; }
		if (!ABVariables.IRON_SOURCE_OFFER_WALL_TUTORIAL_00.Value) { return; }

		TutorialManager.on_tutorial_heartbeat_event += on_tutorial_heartbeat_listener;
	}

	#endregion
	
	#region inherited

	protected override void on_show_start() {
		base.on_show_start();

		UIManager.Toaster.get<ToastIronSource>().set_to_ultra_priority();
	}

	protected override void on_dismiss_start() {
		base.on_dismiss_start();
		
		ToastBase.on_dismiss_tweens_finished_event -= on_dismiss_tweens_finished_listener;
		ToastBase.on_toast_click_event -= on_toast_clicked_event;
	}
	
	protected override void add_listeners() {
		base.add_listeners();
		
		ToastBase.on_dismiss_tweens_finished_event += on_dismiss_tweens_finished_listener;
		ToastBase.on_toast_click_event += on_toast_clicked_event;
	}

	protected override UnityEngine.Transform fetch_widget_transform(int index) {
		ToastIronSource toast = UIManager.Toaster.get<ToastIronSource>();
		// Buttons are restored before the toast's transform is handed to the base class for
		// reparenting.
		UIHelper.restore_buttons(toast);

		return toast.transform;
	}
	
	#endregion

	#region callbacks

	private void on_dismiss_tweens_finished_listener(ToastBase toast) {
		if (!(toast is ToastIronSource)) { return; }
		dismiss();
	}
	
	private void on_toast_clicked_event(ToastBase toast) {
		if (!(toast is ToastIronSource)) { return; }
		dismiss();
	}
	
	#endregion

	private static void on_tutorial_heartbeat_listener() {
		unsubscribe_and_show();
	}
	
	private static void unsubscribe_and_show() {
		if (TutorialManager.is_ui_busy()) { return; }
		
		if (!ScreenManager.is_active<ScreenMap>()) { return; }
		if (TutorialManager.is_on_cooldown()) { return; }
		
		// Until the reward-crates step is complete, each heartbeat returns here and keeps polling.
		if (!TutorialManager.is_complete<TutorialRewardCrates08>()) { return; }
		
		if (!UIManager.Toaster.is_active<ToastIronSource>()) { return; }

		// Unsubscribing happens before the points check, so both the skip path and the show path
		// end the polling.
		TutorialManager.on_tutorial_heartbeat_event -= on_tutorial_heartbeat_listener;
		
		if (IncentivizeManager.has_points(IncentType.IronSource)) {
			TutorialManager.skip<TutorialIronSource00>();
			return;
		}

		TutorialManager.show<TutorialIronSource00>();
	}
}
