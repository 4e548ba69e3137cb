/*
 * Points at the Tapjoy toast on the map, but only when the OFFER_WALL_TUTORIAL_00 flag is on and
 * the tutorial is not complete. Registration hooks the manager heartbeat. Each beat retries until
 * the UI is idle, the map is active, the manager is off cooldown and the Tapjoy toast is active.
 * It then unsubscribes and skips the tutorial when Tapjoy points already exist, or shows it
 * otherwise. While shown, the toast is raised to ultra priority.
 */
using UnityEngine;

public class TutorialTapjoy00 : TutorialInteractionHighlight
{
	public static void register()
	{
		if (!TutorialManager.is_complete<TutorialTapjoy00>() && ABVariables.OFFER_WALL_TUTORIAL_00.Value)
		{
			TutorialManager.on_tutorial_heartbeat_event += on_tutorial_heartbeat_listener;
		}
	}

	protected override void on_show_start()
	{
		base.on_show_start();
		UIManager.Toaster.get<ToastTapjoy>().set_to_ultra_priority();
	}

	protected override void on_dismiss_start()
	{
		base.on_dismiss_start();
		ToastBase.on_dismiss_tweens_finished_event -= on_dismiss_tweens_finished_listener;
		ToastBase.on_toast_click_event -= on_toast_clicked_event;
	}

	protected override void add_listeners()
	{
		base.add_listeners();
		ToastBase.on_dismiss_tweens_finished_event += on_dismiss_tweens_finished_listener;
		ToastBase.on_toast_click_event += on_toast_clicked_event;
	}

	protected override Transform fetch_widget_transform(int index)
	{
		ToastTapjoy toast = UIManager.Toaster.get<ToastTapjoy>();
		UIHelper.restore_buttons(toast);
		return toast.transform;
	}

	private void on_dismiss_tweens_finished_listener(ToastBase toast)
	{
		// Toast events fire for every toast type, and only the Tapjoy toast ends this tutorial.
		if (toast is ToastTapjoy)
		{
			dismiss();
		}
	}

	private void on_toast_clicked_event(ToastBase toast)
	{
		if (toast is ToastTapjoy)
		{
			dismiss();
		}
	}

	private static void on_tutorial_heartbeat_listener()
	{
		unsubscribe_and_show();
	}

	private static void unsubscribe_and_show()
	{
		// If any condition fails, the method returns while still subscribed, so the next heartbeat
		// tries again.
		if (TutorialManager.is_ui_busy(true, true) || !ScreenManager.is_active<ScreenMap>() || TutorialManager.is_on_cooldown() || !UIManager.Toaster.is_active<ToastTapjoy>())
		{
			return;
		}
		TutorialManager.on_tutorial_heartbeat_event -= on_tutorial_heartbeat_listener;
		if (IncentivizeManager.has_points(IncentType.Tapjoy))
		{
			TutorialManager.skip<TutorialTapjoy00>();
		}
		else
		{
			TutorialManager.show<TutorialTapjoy00>();
		}
	}
}
