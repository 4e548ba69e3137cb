/*
 * Second crate step: after TutorialRewardCrates00 is dismissed it highlights the reward crates
 * button on ScreenMenu, and it ends when ScreenRewardCrates is shown. The screen show handler is
 * added in add_listeners and removed in on_dismiss_start, so it acts only while this step is up.
 */
using UnityEngine;

public class TutorialRewardCrates01 : TutorialInteractionHighlight
{
	//************************************************************************//

	public static void register()
	{
		if (TutorialManager.is_complete<TutorialRewardCrates01>()) return;

		on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
	}

	protected override void on_dismiss_start()
	{
		base.on_dismiss_start();
		ScreenBase.on_screen_show_event -= on_screen_show_listener;
	}

	protected override void add_listeners()
	{
		base.add_listeners();
		ScreenBase.on_screen_show_event += on_screen_show_listener;
	}

	protected override Transform fetch_widget_transform(int index)	
	{
		var screen_menu = ScreenManager.get<ScreenMenu>();
		// When ScreenMenu is not available the step has no target and null is returned.
		if (screen_menu == null) return null;

		return screen_menu.ButtonRewardCratesTransform;
	}

	private void on_screen_show_listener(ScreenBase screen) 
	{
		if (screen is ScreenRewardCrates)
		{
			dismiss();
		}
	}

	private static void on_tutorial_dismiss_listener(TutorialBase tutorial)
	{
		if (tutorial is TutorialRewardCrates00)
		{
			unsubscribe_and_show();
		}
	}

	private static void unsubscribe_and_show()
	{
		on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;
		TutorialManager.show<TutorialRewardCrates01>();
	}
}
