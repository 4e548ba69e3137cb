/*
 * Opens the reward crate sequence by highlighting the HUD menu button on the map; the first screen
 * shown afterwards dismisses it. register polls on the tutorial heartbeat, and
 * unsubscribe_and_show stays subscribed until the UI is idle, the map is active, no cooldown runs
 * and the Facebook reward is available. It also decides up front which later crate steps are
 * skipped.
 */
using UnityEngine;

public class TutorialRewardCrates00 : TutorialInteractionHighlight
{
	//************************************************************************//

	public static void register()
	{
		if (TutorialManager.is_complete<TutorialRewardCrates00>()) return;

		TutorialManager.on_tutorial_heartbeat_event += on_tutorial_heartbeat_listener;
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
		UIHelper.restore_buttons(UIManager.HUDTop.ButtonMenuTransform);
		return UIManager.HUDTop.ButtonMenuTransform;
	}

	private void on_screen_show_listener(ScreenBase screen)
	{
		// Any screen shown, not only the menu, ends the step.
		dismiss();
	}

	private static void on_tutorial_heartbeat_listener()
	{
		unsubscribe_and_show();
	}

	private static void unsubscribe_and_show()
	{
		// Check for busy
		if (TutorialManager.is_ui_busy()) return;

		// Screen requirements
		if (!ScreenManager.is_active<ScreenMap>()) return;

		// Cooldown
		if (TutorialManager.is_on_cooldown()) return;

		// Check if we're logged out
		if (!FacebookRewardManager.IsAvailable) return;

		TutorialManager.on_tutorial_heartbeat_event -= on_tutorial_heartbeat_listener;

		// Check if they already have some crate keys (if experiment is enabled)
		if (!ABVariables.SOCIAL_TUTORIAL_CRATE_KEYS_STEP.Value || ProductManager.num_purchases<ProductRewardCrate>() > 0)
		{
			// Steps 03 to 06 are skipped when the crate keys experiment is off or the player has
			// bought any reward crate.
			TutorialManager.skip<TutorialRewardCrates03>();
			TutorialManager.skip<TutorialRewardCrates04>();
			TutorialManager.skip<TutorialRewardCrates05>();
			TutorialManager.skip<TutorialRewardCrates06>();
		}

		if (GCFacebookManager.Instance.IsLoggedIn || ABVariables.SOCIAL_TUTORIAL_CRATE_KEYS_LOGIN.Value <= 0)
		{
			// The login reward step 07 is skipped for players already logged in, or when the
			// configured login key count is zero or less.
			TutorialManager.skip<TutorialRewardCrates07>();
		}

		TutorialManager.show<TutorialRewardCrates00>();
	}
}
