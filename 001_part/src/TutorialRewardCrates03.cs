/*
 * Grants the keys for the first reward crate product after TutorialRewardCrates02 is dismissed.
 * on_show_start writes that product's price into both labels. on_button_click marks the step
 * skipped, adds the same price to the player's resources and dismisses once the flyoff finishes.
 */
using UnityEngine;

public class TutorialRewardCrates03 : TutorialBase
{
	// SERIALIZED FIELDS
	[SerializeField] private UILabel m_label_crate_keys;
	[SerializeField] private UILabel m_label_description;
	[SerializeField] private Transform m_flyoff_origin;

	//************************************************************************//

	public static void register()
	{
		if (TutorialManager.is_complete<TutorialRewardCrates03>()) return;

		on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
	}

	public void on_button_click()
	{
		disable_input(this);
		TutorialManager.skip<TutorialRewardCrates03>();

		// Give the player the activation cost
        var crate_delta = ProductManager.ProductsRewardCrate[0].Price;
		PlayerResourceManager.add_amount(crate_delta, PlayerResourceSource.Tutorial);

		// Show flyoff
		float timer = FlyoffManager.show_player_resource_flyoffs(this, crate_delta, delay:0.0f, origin_transform:m_flyoff_origin);
		// dismiss is delayed by the flyoff time so the keys are seen landing before the step
		// closes.
		GameHelper.wait_to_call(this, dismiss, timer);
	}

	protected override void on_show_start()
	{
		base.on_show_start();

		// The same amount feeds both labels: a price of 3 keys shows 3 in the key count and in the
		// description.
		var num = ProductManager.ProductsRewardCrate[0].Price.Amount;
		UIHelper.set_loc(m_label_crate_keys, "LABEL_FREE_CRATE_KEYS_NUM", num);
		UIHelper.set_loc(m_label_description, "TUTORIAL_REWARD_CRATES_03", num);
	}

	private static void on_tutorial_dismiss_listener(TutorialBase tutorial)
	{
		if (tutorial is TutorialRewardCrates02)
		{
			unsubscribe_and_show();
		}
	}

	private static void unsubscribe_and_show()
	{
		on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;
		TutorialManager.show<TutorialRewardCrates03>();
	}
}
