/*
 * Highlights the crate product after TutorialRewardCrates03 and follows the player through opening
 * it. When PopupReward shows, the step is tombstoned rather than dismissed, and when that reward
 * popup is later dismissed it opens PopupAdvisorGacha. Any other popup being shown detaches both
 * popup handlers and dismisses the step.
 */
using UnityEngine;

public class TutorialRewardCrates04 : TutorialInteractionHighlight
{
	//************************************************************************//

	public static void register()
	{
		if (TutorialManager.is_complete<TutorialRewardCrates04>()) return;

		on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
	}

	protected override Transform fetch_widget_transform(int index)	
	{
		var screen = ScreenManager.get<ScreenRewardCrates>();
		if (screen == null) return null;

		return screen.DisplayProductTransform;
	}

	protected override void add_listeners()
	{
		base.add_listeners();
		PopupBase.on_popup_dismiss_event += on_popup_dismiss_listener;
		PopupBase.on_popup_show_event += on_popup_show_listener;
	}

	private void on_popup_dismiss_listener(PopupBase popup)
	{
		if (popup is PopupReward)
		{
			// Chains into the gacha popup, which TutorialRewardCrates05 then highlights.
			PopupManager.show<PopupAdvisorGacha>(UIShowSource.Tutorial);
		}
	}

	private void on_popup_show_listener(PopupBase popup)
	{
		// The reward popup might not show up instantly, need to wait till it's active
		if (popup is PopupReward)
		{
			tombstone();
		}
		else
		{
			// Both popup handlers are detached here, since this class has no on_dismiss_start
			// override to do it.
			PopupBase.on_popup_dismiss_event -= on_popup_dismiss_listener;
			PopupBase.on_popup_show_event -= on_popup_show_listener;
			dismiss();
		}
	}

	private static void on_tutorial_dismiss_listener(TutorialBase tutorial)
	{
		if (tutorial is TutorialRewardCrates03)
		{
			unsubscribe_and_show();
		}
	}

	private static void unsubscribe_and_show()
	{
		on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;
		TutorialManager.show<TutorialRewardCrates04>();
	}
}
