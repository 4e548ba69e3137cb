/*
 * Points the player at the profit boost toast on the map. register polls through both kingdom
 * progression and the tutorial heartbeat, and unsubscribe_and_show leaves both hooks attached
 * until every guard passes, so the next event simply retries. Once shown, the step highlights the
 * toast and ends when a PopupProfitBoost appears.
 */
using UnityEngine;

public class TutorialProfitBoost00 : TutorialInteractionHighlight
{
	//************************************************************************//

	public static void register()
	{
		if (TutorialManager.is_complete<TutorialProfitBoost00>()) return;

		KingdomManager.on_kingdom_progression_event += on_kingdom_progression_listener;
		TutorialManager.on_tutorial_heartbeat_event += on_tutorial_heartbeat_listener;
	}

	protected override void on_dismiss_start()
	{
		base.on_dismiss_start();
		PopupBase.on_popup_show_event -= on_popup_show_listener;
	}

	protected override void add_listeners()
	{
		base.add_listeners();
		PopupBase.on_popup_show_event += on_popup_show_listener;
	}

	protected override Transform fetch_widget_transform(int index)	
	{
		var toast = UIManager.Toaster.get<ToastProfitBoost>();
		// Buttons on the toast are restored before its transform is handed back as the highlight
		// target.
		UIHelper.restore_buttons(toast);
		return toast.transform;
	}

	private void on_popup_show_listener(PopupBase popup)
	{
		// Only the profit boost popup ends this step; other popups leave it up.
		if (popup is PopupProfitBoost)
		{
			dismiss();
		}
	}

	private static void on_kingdom_progression_listener(KingdomType kingdom_type)
	{
		unsubscribe_and_show();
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

		// Toast active?
		if (!UIManager.Toaster.is_active<ToastProfitBoost>()) return;

		// Buildings purchased
		if (BuildingManager.get_purchased_count(LineageType.Earth, BuildingType.House) < 2) return;

		// Don't show if they already have them
		if (PlayerResourceManager.has_amount(PlayerResourceType.TokenProfitBoost, 1)) return;

		// Listeners are removed only after all guards pass: at least two Earth houses and no
		// profit boost token are required, so a player with one house keeps polling.
		KingdomManager.on_kingdom_progression_event -= on_kingdom_progression_listener;
		TutorialManager.on_tutorial_heartbeat_event -= on_tutorial_heartbeat_listener;

		// Profit boost already activated before
		if (Statistics.get_num_profit_boost() > 0)
		{
			// A player who has activated a profit boost before has the whole three-step sequence
			// skipped instead of shown.
			TutorialManager.skip<TutorialProfitBoost00>();
			TutorialManager.skip<TutorialProfitBoost01>();
			TutorialManager.skip<TutorialProfitBoost02>();
			return;
		}

		TutorialManager.show<TutorialProfitBoost00>();
	}
}
