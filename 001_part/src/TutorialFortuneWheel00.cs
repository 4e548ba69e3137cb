/// <summary>
/// Introduces the fortune wheel from the map, driven by the heartbeat alone. unsubscribe_and_show
/// needs a free UI, an active map, no tutorial cooldown, an active wheel toast and at least one
/// wheel token. A player who has already spent a token skips all three wheel tutorials; otherwise
/// this one shows, raises the toast to ultra priority, and dismisses when ScreenFortuneWheel shows.
/// </summary>
public class	TutorialFortuneWheel00 : TutorialInteractionHighlight
{
	public static void	register()
	{
		if (TutorialManager.is_complete<TutorialFortuneWheel00>())
		{
			return;
		}

		TutorialManager.on_tutorial_heartbeat_event += on_tutorial_heartbeat_listener;
	}

	protected override void	on_show_start()
	{
		base.on_show_start();

		UIManager.Toaster.get<ToastFortuneWheel>().set_to_ultra_priority();
	}

	protected override void	on_dismiss_start()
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
		ToastFortuneWheel	toast = UIManager.Toaster.get<ToastFortuneWheel>();
		UIHelper.restore_buttons(toast);
		return toast.transform;
	}

	private void	on_screen_show_listener(ScreenBase screen)
	{
		if (screen is ScreenFortuneWheel)
		{
			this.dismiss();
		}
	}

	private static void	on_tutorial_heartbeat_listener()
	{
		TutorialFortuneWheel00.unsubscribe_and_show();
	}

	private static void	unsubscribe_and_show()
	{
		if (TutorialManager.is_ui_busy())
		{
			return;
		}

		if (!ScreenManager.is_active<ScreenMap>())
		{
			return;
		}

		if (TutorialManager.is_on_cooldown())
		{
			return;
		}

		if (!UIManager.Toaster.is_active<ToastFortuneWheel>())
		{
			return;
		}

		if (!PlayerResourceManager.has_amount(PlayerResourceType.TokenFortuneWheel, 1))
		{
			return;
		}

		// The heartbeat is removed before the branch, so both skipping and showing end the
		// polling.
		TutorialManager.on_tutorial_heartbeat_event -= on_tutorial_heartbeat_listener;

		// For example, a spent count of 1 skips 00, 01 and 02, while a count of 0 shows this
		// tutorial.
		if (Statistics.get_num_spent(PlayerResourceType.TokenFortuneWheel) > 0)
		{
			TutorialManager.skip<TutorialFortuneWheel00>();
			TutorialManager.skip<TutorialFortuneWheel01>();
			TutorialManager.skip<TutorialFortuneWheel02>();
		}
		else
		{
			TutorialManager.show<TutorialFortuneWheel00>();
		}
	}
}
