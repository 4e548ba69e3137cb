/// <summary>
/// Follows TutorialFestival01 directly on its dismissal and highlights the launcher's objectives
/// button. While this tutorial is shown, any screen dismissal ends it.
/// </summary>
public class	TutorialFestival02 : TutorialInteractionHighlight
{
	public static void	register()
	{
		if (TutorialManager.is_complete<TutorialFestival02>())
		{
			return;
		}

		TutorialBase.on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
	}

	protected override void	on_dismiss_start()
	{
		base.on_dismiss_start();

		ScreenBase.on_screen_dismiss_event -= on_screen_dismiss_listener;
	}

	protected override void	add_listeners()
	{
		base.add_listeners();

		ScreenBase.on_screen_dismiss_event += on_screen_dismiss_listener;
	}

	protected override UnityEngine.Transform	fetch_widget_transform(int index)
	{
		ScreenFestivalLauncher	screen = ScreenManager.get<ScreenFestivalLauncher>();

		if (screen == null)
		{
			return null;
		}

		return screen.ButtonObjectivesTransform;
	}

	/// <summary>
	/// There is no type check: every ScreenBase dismiss event, whichever screen it comes from,
	/// dismisses this tutorial.
	/// </summary>
	private void	on_screen_dismiss_listener(ScreenBase screen)
	{
		this.dismiss();
	}

	private static void	on_tutorial_dismiss_listener(TutorialBase screen)
	{
		if (screen is TutorialFestival01)
		{
			TutorialFestival02.unsubscribe_and_show();
		}
	}

	private static void	unsubscribe_and_show()
	{
		TutorialBase.on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;
		// No gate here, unlike TutorialFestival01, so the show happens at once.
		TutorialManager.show<TutorialFestival02>();
	}
}
