/// <summary>
/// Second fortune-wheel step, highlighting the spin button. It triggers when ScreenFortuneWheel
/// shows or when TutorialFortuneWheel00 is dismissed. While shown, the start of a spin tombstones
/// it and the completion of a spin dismisses it. The two spin listeners are added in add_listeners
/// and removed in on_dismiss_start.
/// </summary>
public class	TutorialFortuneWheel01 : TutorialInteractionHighlight
{
	public static void	register()
	{
		if (TutorialManager.is_complete<TutorialFortuneWheel01>())
		{
			return;
		}

		ScreenBase.on_screen_show_event += on_screen_show_listener;
		TutorialBase.on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
	}

	protected override void	on_dismiss_start()
	{
		base.on_dismiss_start();

		ScreenFortuneWheel.on_spin_start_event -= on_spin_start_listener;
		ScreenFortuneWheel.on_spin_complete_event -= on_spin_complete_listener;
	}

	protected override UnityEngine.Transform	fetch_widget_transform(int index)
	{
		ScreenFortuneWheel	screen = ScreenManager.get<ScreenFortuneWheel>();

		if (screen == null)
		{
			return null;
		}

		UIHelper.restore_buttons(screen.ButtonSpinTransform);
		return screen.ButtonSpinTransform;
	}

	protected override void	add_listeners()
	{
		base.add_listeners();

		ScreenFortuneWheel.on_spin_start_event += on_spin_start_listener;
		ScreenFortuneWheel.on_spin_complete_event += on_spin_complete_listener;
	}

	private void	on_spin_start_listener()
	{
		// on_dismiss_start is the only place that removes the spin-complete listener, so that
		// listener is still attached when this tombstone runs.
		this.tombstone();
	}

	private void	on_spin_complete_listener()
	{
		this.dismiss();
	}

	private static void	on_screen_show_listener(ScreenBase screen)
	{
		if (screen is ScreenFortuneWheel)
		{
			TutorialFortuneWheel01.unsubscribe_and_show();
		}
	}

	private static void	on_tutorial_dismiss_listener(TutorialBase tutorial)
	{
		if (tutorial is TutorialFortuneWheel00)
		{
			TutorialFortuneWheel01.unsubscribe_and_show();
		}
	}

	private static void	unsubscribe_and_show()
	{
		// Waits while any tutorial is active, without consulting is_ui_busy.
		if (TutorialManager.is_any_active())
		{
			return;
		}

		if (!ScreenManager.is_active<ScreenFortuneWheel>())
		{
			return;
		}

		// A player with no wheel token keeps both listeners attached and waits.
		if (!PlayerResourceManager.has_amount(PlayerResourceType.TokenFortuneWheel, 1))
		{
			return;
		}

		ScreenBase.on_screen_show_event -= on_screen_show_listener;
		TutorialBase.on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;

		// Same check as in TutorialFortuneWheel00: with any token already spent, 01 and 02 are
		// skipped instead of shown.
		if (Statistics.get_num_spent(PlayerResourceType.TokenFortuneWheel) > 0)
		{
			TutorialManager.skip<TutorialFortuneWheel01>();
			TutorialManager.skip<TutorialFortuneWheel02>();
		}
		else
		{
			TutorialManager.show<TutorialFortuneWheel01>();
		}
	}
}
