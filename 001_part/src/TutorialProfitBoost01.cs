/*
 * Gives the player enough premium currency to activate a profit boost, as the second profit boost
 * step. It is offered when PopupProfitBoost is shown or when TutorialProfitBoost00 is dismissed,
 * and unsubscribe_and_show waits until no tutorial is active and the popup is up. on_show_start
 * labels the granted amount, and on_button_click pays it out and dismisses after the flyoff.
 */
using UnityEngine;

public class TutorialProfitBoost01 : TutorialBase
{
	// SERIALIZED FIELDS
	[SerializeField] private UILabel m_label_currency_premium;
	[SerializeField] private Transform m_flyoff_origin;

	//************************************************************************//

	public static void register()
	{
		if (TutorialManager.is_complete<TutorialProfitBoost01>()) return;

		PopupBase.on_popup_show_event += on_popup_show_listener;
		on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
	}

	public void on_button_click()
	{
		disable_input(this);
		// The step is marked skipped before the reward is added, after disable_input above has
		// been called on it.
		TutorialManager.skip<TutorialProfitBoost01>();

		// Give the player the activation cost
        var premium_delta = ProfitBoostManager.get_activation_price();
		PlayerResourceManager.add_amount(premium_delta, PlayerResourceSource.Tutorial);

		// Show flyoff
		float timer = FlyoffManager.show_player_resource_flyoffs(this, premium_delta, delay:0.0f, origin_transform:m_flyoff_origin);
		// Dismissal waits for the time value show_player_resource_flyoffs returns, so the step
		// closes once the flyoff has played.
		GameHelper.wait_to_call(this, dismiss, timer);
	}

	protected override void on_show_start()
	{
		base.on_show_start();

		UIHelper.set_loc(m_label_currency_premium, "LABEL_FREE_CURRENCY_PREMIUM_NUM", ProfitBoostManager.get_activation_price().Amount);
	}

	private static void on_popup_show_listener(PopupBase popup)
	{
		if (popup is PopupProfitBoost)
		{
			unsubscribe_and_show();
		}
	}

	private static void on_tutorial_dismiss_listener(TutorialBase tutorial)
	{
		if (tutorial is TutorialProfitBoost00)
		{
			unsubscribe_and_show();
		}
	}

	private static void unsubscribe_and_show()
	{
		// Check for busy
		if (TutorialManager.is_any_active()) return;

		if (!PopupManager.is_active<PopupProfitBoost>()) return;

		PopupBase.on_popup_show_event -= on_popup_show_listener;
		on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;

		// A past boost activation marks this step and TutorialProfitBoost02 skipped; with video
		// activation enabled only this step is marked. show is still called in every case once the
		// listeners are detached.
		if (Statistics.get_num_profit_boost() > 0)
		{
			TutorialManager.skip<TutorialProfitBoost01>();
			TutorialManager.skip<TutorialProfitBoost02>();
		}

		if (ABVariables.PROFIT_BOOST_IS_VIDEO_ENABLED.Value)
		{
			TutorialManager.skip<TutorialProfitBoost01>();
		}

		TutorialManager.show<TutorialProfitBoost01>();
	}
}
