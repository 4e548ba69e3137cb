/*
 * Highlights the tournament reward widget on the launcher screen as the step after
 * TutorialTournament00. Either the launcher showing or 00 being dismissed calls
 * unsubscribe_and_show. That method detaches both handlers and shows the tutorial only when the UI
 * is idle and the launcher is active. Otherwise both handlers stay attached for the next event.
 */
using UnityEngine;

public class TutorialTournament01 : TutorialInteractionHighlight
{
	public static void register()
	{
		if (!TutorialManager.is_complete<TutorialTournament01>())
		{
			ScreenBase.on_screen_show_event += on_screen_show_listener;
			TutorialBase.on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
		}
	}

	protected override Transform fetch_widget_transform(int index)
	{
		ScreenTournamentLauncher screenTournamentLauncher = ScreenManager.get<ScreenTournamentLauncher>();
		if (screenTournamentLauncher == null)
		{
			// With no launcher screen present there is no widget to highlight, so null is
			// returned.
			return null;
		}
		return screenTournamentLauncher.WidgetTournamentRewardTransform;
	}

	private static void on_screen_show_listener(ScreenBase screen)
	{
		if (screen is ScreenTournamentLauncher)
		{
			unsubscribe_and_show();
		}
	}

	private static void on_tutorial_dismiss_listener(TutorialBase screen)
	{
		if (screen is TutorialTournament00)
		{
			unsubscribe_and_show();
		}
	}

	private static void unsubscribe_and_show()
	{
		if (!TutorialManager.is_ui_busy(true, true) && ScreenManager.is_active<ScreenTournamentLauncher>())
		{
			ScreenBase.on_screen_show_event -= on_screen_show_listener;
			TutorialBase.on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;
			TutorialManager.show<TutorialTournament01>();
		}
	}
}
