/*
 * Highlights the dismiss button on ScreenAdvisorGachaSpin after TutorialRewardCrates05. A gacha
 * choice tombstones the step, and the next screen dismissal of any kind detaches the screen
 * handler and dismisses it.
 */
using UnityEngine;

public class TutorialRewardCrates06 : TutorialInteractionHighlight
{
	//************************************************************************//

	public static void register()
	{
		if (TutorialManager.is_complete<TutorialRewardCrates06>()) return;

		on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
	}

	protected override Transform fetch_widget_transform(int index)	
	{
		var screen = ScreenManager.get<ScreenAdvisorGachaSpin>();
		if (screen == null) return null;

		return screen.TransformButtonDismiss;
	}

	protected override void add_listeners()
	{
		base.add_listeners();
		ScreenAdvisorGachaSpin.on_gacha_user_choice_event += on_gacha_user_choice_listener;
		ScreenBase.on_screen_dismiss_event += on_screen_dismiss_listener;
	}

	private void on_gacha_user_choice_listener(ScreenAdvisorGachaSpin.GachaState obj)
	{
		tombstone();
	}

	private void on_screen_dismiss_listener(ScreenBase screen)
	{
		// The screen handler removes itself first, so only one screen dismissal leads to dismiss.
		ScreenBase.on_screen_dismiss_event -= on_screen_dismiss_listener;
		dismiss();
	}

	private static void on_tutorial_dismiss_listener(TutorialBase tutorial)
	{
		if (tutorial is TutorialRewardCrates05)
		{
			unsubscribe_and_show();
		}
	}

	private static void unsubscribe_and_show()
	{
		on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;
		TutorialManager.show<TutorialRewardCrates06>();
	}
}
