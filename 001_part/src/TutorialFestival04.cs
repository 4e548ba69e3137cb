/// <summary>
/// Highlights the festival reward toast on the map. It starts when that toast finishes its show
/// tweens, or on a heartbeat, once the UI is free and the toast is active. Showing the tutorial
/// raises the toast to ultra priority. Opening ScreenFestivalObjectives dismisses it, and that
/// dismissal is one of TutorialFestival05's triggers.
/// </summary>
public class	TutorialFestival04 : TutorialInteractionHighlight
{
	public static void	register()
	{
		if (TutorialManager.is_complete<TutorialFestival04>())
		{
			return;
		}

		ToastBase.on_show_tweens_finished_event += on_toast_show_tweens_finished_listener;
		TutorialManager.on_tutorial_heartbeat_event += on_tutorial_heartbeat_listener;
	}

	protected override void	on_show_start()
	{
		base.on_show_start();

		// The toast is fetched without a null check; the show gate required ToastFestivalReward to
		// be active.
		UIManager.Toaster.get<ToastFestivalReward>().set_to_ultra_priority();
	}

	protected override void on_dismiss_start()
	{
		base.on_dismiss_start();

		ScreenBase.on_screen_show_event -= on_screen_show_listener;
	}

	protected override void	add_listeners()
	{
		base.add_listeners();

		ScreenBase.on_screen_show_event += on_screen_show_listener;
	}

	protected override UnityEngine.Transform	fetch_widget_transform(int index)
	{
		ToastFestivalReward	toast = UIManager.Toaster.get<ToastFestivalReward>();
		UIHelper.restore_buttons(toast);
		return toast.transform;
	}

	private void	on_screen_show_listener(ScreenBase screen)
	{
		if (screen is ScreenFestivalObjectives)
		{
			this.dismiss();
		}
	}

	private static void	on_toast_show_tweens_finished_listener(ToastBase toast)
	{
		if (toast is ToastFestivalReward)
		{
			TutorialFestival04.unsubscribe_and_show();
		}
	}

	private static void	on_tutorial_heartbeat_listener()
	{
		TutorialFestival04.unsubscribe_and_show();
	}

	private static void	unsubscribe_and_show()
	{
		// Rewards can appear after the festival ends, so Invalid (ended) passes this check as well as Active.
		if (!(FestivalManager.FeatureState == FeatureState.Active
			|| FestivalManager.FeatureState == FeatureState.Invalid))
		{
			return;
		}

		// A busy UI, a missing map or an inactive reward toast leaves both listeners attached for
		// a later retry.
		if (TutorialManager.is_ui_busy())
		{
			return;
		}

		if (!ScreenManager.is_active<ScreenMap>())
		{
			return;
		}

		if (!UIManager.Toaster.is_active<ToastFestivalReward>())
		{
			return;
		}

		ToastBase.on_show_tweens_finished_event -= on_toast_show_tweens_finished_listener;
		TutorialManager.on_tutorial_heartbeat_event -= on_tutorial_heartbeat_listener;
		TutorialManager.show<TutorialFestival04>();
	}
}
