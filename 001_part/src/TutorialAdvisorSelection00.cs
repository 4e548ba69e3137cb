/*
 * TutorialAdvisorSelection00
 * ------------------
 * Show the user that they can swap advisors via this button if they
 * have the neccessary gold for it..
 */

using UnityEngine;

/// <summary>
/// First slot-selection step. Same map conditions as preset 00, but without the preset unlock
/// check.
/// </summary>
public class TutorialAdvisorSelection00 : TutorialInteractionHighlight
{
	/// <summary>
	/// The minimum unlocked Earth advisor count. The active count check below uses the literal 3.
	/// </summary>
	private const int NUM_ADVISORS = 4;

	//=========================
	// Static Functions
	//=========================
	public static void register()
	{
		//Bail if shown...
		if (TutorialManager.is_complete<TutorialAdvisorSelection00, TutorialAdvisorSelection02>())
			return;

		//Set listeners
		TutorialManager.on_tutorial_heartbeat_event += on_tutorial_heartbeat_listener;
	}
	
	/// <summary>
	/// Retried each heartbeat until the conditions hold.
	/// </summary>
	private static void on_tutorial_heartbeat_listener()
	{
		unsubscribe_and_show();
	}

	private static void unsubscribe_and_show()
	{
		//Don't start if busy
		if (TutorialManager.is_ui_busy(true, true))
			return;
		if (!ScreenManager.is_active<ScreenMap>()) 
			return;
		if (TutorialManager.is_on_cooldown())
			return;

		//Dont' start if notice is enabled
		if(UIManager.HUDBottom.IsAdvisorNoticeEnabled)
			return;

		//Dont' start unless exactly 3 advisors are active
		if (AdvisorManager.get_num_active_advisors(KingdomManager.ActiveLineage) != 3)
			return;

		//Dont' start unless we have 4 Earth advisors
		int num_advisors = 0;
		// num_held is filled by the call but not used here.
		int num_held = 0;
		AdvisorManager.get_num_advisors_unlocked(LineageType.Earth, true, out num_advisors, out num_held);
		if (num_advisors < NUM_ADVISORS)
			return;

		//Remove listeners
		TutorialManager.on_tutorial_heartbeat_event -= on_tutorial_heartbeat_listener;


		//If already have an advisor in some slot, then dont' show
		if(AdvisorManager.get_num_active_advisors(LineageType.Space) > 0)
		{
			//Remove previously list
			TutorialManager.skip<TutorialAdvisorSelection00>();
			// Any active Space advisor means slots were already used, so all three steps are
			// skipped.
			TutorialManager.skip<TutorialAdvisorSelection01>();
			TutorialManager.skip<TutorialAdvisorSelection02>();
			return;
		}

		//Show
		TutorialManager.show<TutorialAdvisorSelection00>();
	}

	//=========================
	// Protected Functions
	//=========================
	//On Dismiss
	protected override void on_dismiss_start()
	{
		//Call base
		base.on_dismiss_start();

		//Remove Listeners
		ScreenBase.on_screen_show_event -= on_screen_show_listener;
	}

	//Setup
	protected override void add_listeners()
	{
		//Call base
		base.add_listeners();
		// Any screen opening ends this step and lets step 01 start.
		ScreenBase.on_screen_show_event += on_screen_show_listener;
	}

	//=========================
	// Protected Functions
	//=========================
	protected override Transform fetch_widget_transform(int index)
	{
		return UIManager.HUDBottom.DisplayAdvisorsTransform;
	}

	/// <summary>
	/// Fires for any screen type, not only the selection screen.
	/// </summary>
	private void on_screen_show_listener(ScreenBase screen)
	{
		dismiss();
	}
}
