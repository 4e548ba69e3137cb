/*
 * Third crate step: shown once after TutorialRewardCrates01 is dismissed, it highlights the
 * product display on ScreenRewardCrates, or has no target (null) while that screen is absent. It
 * adds no listeners of its own.
 */
using UnityEngine;

public class TutorialRewardCrates02 : TutorialInteractionHighlight
{
	//************************************************************************//

	public static void register()
	{
		if (TutorialManager.is_complete<TutorialRewardCrates02>()) return;

		on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
	}

	protected override Transform fetch_widget_transform(int index)	
	{
		var screen = ScreenManager.get<ScreenRewardCrates>();
		if (screen == null) return null;

		return screen.DisplayProductTransform;
	}

	private static void on_tutorial_dismiss_listener(TutorialBase tutorial)
	{
		if (tutorial is TutorialRewardCrates01)
		{
			unsubscribe_and_show();
		}
	}

	private static void unsubscribe_and_show()
	{
		on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;
		TutorialManager.show<TutorialRewardCrates02>();
	}
}
