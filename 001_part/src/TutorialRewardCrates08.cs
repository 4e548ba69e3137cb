/*
 * Highlights the Facebook-connect transform on the reward-crates screen once reward-crates
 * tutorials 06 and 07 are both complete. The static register subscribes to tutorial dismissals.
 * When 02, 06 or 07 is dismissed after both 06 and 07 are complete, the listener unsubscribes
 * itself and asks the manager to show this tutorial. While it is shown, any popup or screen
 * showing or dismissing ends it, and on_dismiss_start removes the four handlers that add_listeners
 * attached.
 */
using UnityEngine;

public class TutorialRewardCrates08 : TutorialInteractionHighlight
{
	public static void register()
	{
		if (!TutorialManager.is_complete<TutorialRewardCrates08>())
		{
			TutorialBase.on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
		}
	}

	protected override void on_dismiss_start()
	{
		base.on_dismiss_start();
		PopupBase.on_popup_show_event -= on_popup_show_listener;
		PopupBase.on_popup_dismiss_event -= on_popup_dismiss_listener;
		ScreenBase.on_screen_show_event -= on_screen_show_listener;
		ScreenBase.on_screen_dismiss_event -= on_screen_dismiss_listener;
	}

	protected override void add_listeners()
	{
		base.add_listeners();
		PopupBase.on_popup_show_event += on_popup_show_listener;
		PopupBase.on_popup_dismiss_event += on_popup_dismiss_listener;
		ScreenBase.on_screen_show_event += on_screen_show_listener;
		ScreenBase.on_screen_dismiss_event += on_screen_dismiss_listener;
	}

	private void on_popup_show_listener(PopupBase popup)
	{
		dismiss();
	}

	private void on_popup_dismiss_listener(PopupBase popup)
	{
		dismiss();
	}

	private void on_screen_show_listener(ScreenBase screen)
	{
		dismiss();
	}

	private void on_screen_dismiss_listener(ScreenBase screen)
	{
		dismiss();
	}

	protected override Transform fetch_widget_transform(int index)
	{
		ScreenRewardCrates screenRewardCrates = ScreenManager.get<ScreenRewardCrates>();
		// With no reward-crates screen present there is nothing to highlight, so null is returned
		// instead of reading from it.
		if (screenRewardCrates == null)
		{
			return null;
		}
		return screenRewardCrates.DisplayFacebookConnectTransform;
	}

	private static void on_tutorial_dismiss_listener(TutorialBase tutorial)
	{
		// For example, dismissing 06 while 07 is still incomplete does nothing, and the handler
		// stays subscribed for a later dismissal.
		if (TutorialManager.is_complete<TutorialRewardCrates06>() && TutorialManager.is_complete<TutorialRewardCrates07>() && (tutorial is TutorialRewardCrates02 || tutorial is TutorialRewardCrates06 || tutorial is TutorialRewardCrates07))
		{
			unsubscribe_and_show();
		}
	}

	private static void unsubscribe_and_show()
	{
		TutorialBase.on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;
		// show is reached whether or not the player is logged in; skip is only called before it
		// when logged in.
		if (GCFacebookManager.Instance.IsLoggedIn)
		{
			TutorialManager.skip<TutorialRewardCrates08>();
		}
		TutorialManager.show<TutorialRewardCrates08>();
	}
}
