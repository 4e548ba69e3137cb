/*
 * Highlights the launcher's enroll button after TutorialTournament01 is dismissed, showing with no
 * further checks. While it is shown, any screen dismissal ends it, not only the launcher's.
 * on_dismiss_start detaches the handler that add_listeners attached.
 */
using UnityEngine;

public class TutorialTournament02 : TutorialInteractionHighlight
{
	public static void register()
	{
		if (!TutorialManager.is_complete<TutorialTournament02>())
		{
			TutorialBase.on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
		}
	}

	protected override void on_dismiss_start()
	{
		base.on_dismiss_start();
		ScreenBase.on_screen_dismiss_event -= on_screen_dismiss_listener;
	}

	protected override void add_listeners()
	{
		base.add_listeners();
		ScreenBase.on_screen_dismiss_event += on_screen_dismiss_listener;
	}

	protected override Transform fetch_widget_transform(int index)
	{
		ScreenTournamentLauncher screenTournamentLauncher = ScreenManager.get<ScreenTournamentLauncher>();
		if (screenTournamentLauncher == null)
		{
			return null;
		}
		return screenTournamentLauncher.ButtonEnrollTransform;
	}

	private void on_screen_dismiss_listener(ScreenBase screen)
	{
		dismiss();
	}

	private static void on_tutorial_dismiss_listener(TutorialBase screen)
	{
		if (screen is TutorialTournament01)
		{
			unsubscribe_and_show();
		}
	}

	private static void unsubscribe_and_show()
	{
		// Unsubscribing before show keeps a later dismissal of 01 from triggering this tutorial
		// again.
		TutorialBase.on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;
		TutorialManager.show<TutorialTournament02>();
	}
}
