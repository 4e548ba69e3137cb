/*
 * Shows the first time ScreenFestivalObjectives appears and highlights the first active objective
 * row on it, taken from the screen's sorted component list. It unsubscribes on that first show and
 * applies no other gate.
 */
using UnityEngine;

public class	TutorialFestival03 : TutorialInteractionHighlight
{
	public static void	register()
	{
		if (TutorialManager.is_complete<TutorialFestival03>())
		{
			return;
		}

		ScreenBase.on_screen_show_event += on_screen_show_listener;
	}

	protected override UnityEngine.Transform	fetch_widget_transform(int index)
	{
		ScreenFestivalObjectives	screen = ScreenManager.get<ScreenFestivalObjectives>();

		if (screen == null)
		{
			return null;
		}

		// include_inactive false leaves out hidden rows; if none is active, first() gives null and
		// no target is returned.
		WidgetScrollableFestivalObjective	wsco = screen.get_sorted_component_list<WidgetScrollableFestivalObjective>(include_inactive: false).first();

		if (wsco == null)
		{
			return null;
		}

		return wsco.transform;
	}

	private static void on_screen_show_listener(ScreenBase screen)
	{
		if (screen is ScreenFestivalObjectives)
		{
			TutorialFestival03.unsubscribe_and_show();
		}
	}

	private static void	unsubscribe_and_show()
	{
		ScreenBase.on_screen_show_event -= on_screen_show_listener;
		TutorialManager.show<TutorialFestival03>();
	}
}
