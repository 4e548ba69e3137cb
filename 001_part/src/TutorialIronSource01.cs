/*
 * Follows TutorialIronSource00's dismissal with a watch-video step: it is shown when a video is
 * available and skipped otherwise. Watching the video adds offer-wall points from
 * m_player_resource, with Tutorial as the source. It also marks the reward vault popup as pending
 * for IronSource.
 */
using UnityEngine;

public class TutorialIronSource01 : TutorialBase {
	[SerializeField]
	private PlayerResourceDelta m_player_resource;
	
	#region statics
	
	public static void register() {
		if (TutorialManager.is_complete<TutorialIronSource01>()) { return; }
		if (!ABVariables.IRON_SOURCE_OFFER_WALL_TUTORIAL_01.Value) { return; }

		TutorialBase.on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
	}
	
	#endregion
	
	#region inherited
	
	public override void on_watch_video_click() {
		base.on_watch_video_click();
		
		IncentivizeManager.add_offer_wall_points(m_player_resource, PlayerResourceSource.Tutorial);
		// Set after the points are added, so the vault popup knows which incentive type to
		// present.
		PopupRewardVault.Pending = IncentType.IronSource;
	}

	/// <summary>
	/// Reports completion as true whatever points value is passed.
	/// </summary>
	public override bool on_incent_complete(int points = 0) {
		return true;
	}
	

	#endregion
	
	#region callbacks
	
	private static void on_tutorial_dismiss_listener(TutorialBase tutorial) {
		if (!(tutorial is TutorialIronSource00)) { return; }
		unsubscribe_and_show();
	}
	
	#endregion

	private static void unsubscribe_and_show() {
		// Skips instead of showing when no video is available.
		if (!IncentivizeManager.IsVideoAvailable) {
			TutorialManager.skip<TutorialIronSource01>();
			return;
		}

		TutorialManager.show<TutorialIronSource01>();
	}
}
