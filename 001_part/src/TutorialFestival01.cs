/// <summary>
/// Highlights the festival launcher's button grid. It can start when ScreenFestivalLauncher shows
/// or when TutorialFestival00 is dismissed. In both cases it is shown only if the UI is not busy
/// and the launcher screen is active.
/// </summary>
public class	TutorialFestival01 : TutorialInteractionHighlight
{
	public static void	register()
	{
		if (TutorialManager.is_complete<TutorialFestival01>())
		{
			return;
		}

		ScreenBase.on_screen_show_event += on_screen_show_listener;
		TutorialBase.on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
	}

	protected override UnityEngine.Transform	fetch_widget_transform(int index)
	{
		ScreenFestivalLauncher	screen = ScreenManager.get<ScreenFestivalLauncher>();

		if (screen == null)
		{
			// Returns null, meaning no target, when the launcher screen is not found.
			return null;
		}

		return screen.GridButtonsTransform;
	}

	private static void on_screen_show_listener(ScreenBase screen)
	{
		if (screen is ScreenFestivalLauncher)
		{
			TutorialFestival01.unsubscribe_and_show();
		}
	}

	private static void	on_tutorial_dismiss_listener(TutorialBase screen)
	{
		if (screen is TutorialFestival00)
		{
			TutorialFestival01.unsubscribe_and_show();
		}
	}

	/// <summary>
	/// A busy UI or an inactive launcher returns with both listeners kept, so the next launcher
	/// show or TutorialFestival00 dismissal tries again.
	/// </summary>
	private static void	unsubscribe_and_show()
	{
		if (TutorialManager.is_ui_busy())
		{
			return;
		}

		if (!ScreenManager.is_active<ScreenFestivalLauncher>())
		{
			return;
		}

		ScreenBase.on_screen_show_event -= on_screen_show_listener;
		TutorialBase.on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;
		TutorialManager.show<TutorialFestival01>();
	}
}
