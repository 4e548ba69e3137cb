/*
 * Offers crate keys for logging in to Facebook as the final crate step. It waits for a dismissal
 * of TutorialRewardCrates02 or 06, acting only once TutorialRewardCrates06 is complete. On show it
 * puts the login key count in the description and stores a one-off bronze crate key reward as
 * FacebookRewardManager.LoginReward.
 */
using UnityEngine;

public class TutorialRewardCrates07 : TutorialBase
{
	// SERIALIZED FIELDS
	[SerializeField] private UILabel m_label_description;

	//************************************************************************//

	public static void register()
	{
		if (TutorialManager.is_complete<TutorialRewardCrates07>()) return;

		on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
	}

	protected override void on_show_start()
	{
		base.on_show_start();

		// Set crate keys in description
		var crate_keys = ABVariables.SOCIAL_TUTORIAL_CRATE_KEYS_LOGIN.Value;
		// The same AB value feeds the description text and the login reward below, so both carry
		// the same key count.
		UIHelper.set_loc(m_label_description, "TUTORIAL_REWARD_CRATES_07", crate_keys);

		// Rewarded on login only once
		FacebookRewardManager.LoginReward = new RewardPlayerResource(PlayerResourceType.CrateKey, crate_keys, RewardSource.Facebook, TierType.Bronze, false);
	}

	private static void on_tutorial_dismiss_listener(TutorialBase tutorial)
	{
		// This step should only show up once the crate step sequence is complete
		if (!TutorialManager.is_complete<TutorialRewardCrates06>()) return;

		// 02 is accepted as well as 06, matching the path in TutorialRewardCrates00 where steps 03
		// to 06 are skipped.
		if (tutorial is TutorialRewardCrates02 || tutorial is TutorialRewardCrates06)
		{
			unsubscribe_and_show();
		}
	}

	private static void unsubscribe_and_show()
	{
		on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;
		// Already logged-in players, or a login key count of zero or less, mark this step skipped,
		// mirroring the check in TutorialRewardCrates00; show is still called afterwards.
		if (GCFacebookManager.Instance.IsLoggedIn || ABVariables.SOCIAL_TUTORIAL_CRATE_KEYS_LOGIN.Value <= 0)
		{
			TutorialManager.skip<TutorialRewardCrates07>();
		}

		TutorialManager.show<TutorialRewardCrates07>();
	}
}
