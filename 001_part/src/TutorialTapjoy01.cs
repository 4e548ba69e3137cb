/*
 * Runs after TutorialTapjoy00 is dismissed, calling skip first when no incentive video is
 * available. Clicking watch video credits the serialized resource delta as offer-wall points and
 * marks the reward vault pending for Tapjoy.
 */
using UnityEngine;

public class TutorialTapjoy01 : TutorialBase
{
	[SerializeField]
	private PlayerResourceDelta m_player_resource;

	public static void register()
	{
		if (!TutorialManager.is_complete<TutorialTapjoy01>() && ABVariables.OFFER_WALL_TUTORIAL_01.Value)
		{
			TutorialBase.on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
		}
	}

	public override void on_watch_video_click()
	{
		base.on_watch_video_click();
		IncentivizeManager.add_offer_wall_points(m_player_resource, PlayerResourceSource.Tutorial);
		PopupRewardVault.Pending = IncentType.Tapjoy;
	}

	public override bool on_incent_complete(int points = 0)
	{
		// Reports the incentive as handled for any point count, including the default of zero.
		return true;
	}

	private static void on_tutorial_dismiss_listener(TutorialBase tutorial)
	{
		if (tutorial is TutorialTapjoy00)
		{
			unsubscribe_and_show();
		}
	}

	private static void unsubscribe_and_show()
	{
		if (!IncentivizeManager.IsVideoAvailable)
		{
			TutorialManager.skip<TutorialTapjoy01>();
		}
		TutorialManager.show<TutorialTapjoy01>();
	}
}
