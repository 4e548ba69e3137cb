/*
 * TutorialAdvisorPreset00
 * ------------------
 * Show the user for the first time the preset buttons and what
 * it does.Thisi s happended when the preset is unlocked and 3 advisor 
 * is completed on an Earth Advisors.
 */

using UnityEngine;

/// <summary>
/// First preset step. It waits on the map until presets are unlocked, exactly 3 advisors are active
/// in the current lineage, and at least 4 Earth advisors are unlocked.
/// </summary>
public class TutorialAdvisorPreset00 : TutorialInteractionHighlight
{
	/// <summary>
	/// The minimum unlocked Earth advisor count. Note that the active-slot check below uses the
	/// literal 3, not this constant.
	/// </summary>
	private const int NUM_ADVISORS = 4;

	//=========================
	// Static Functions
	//=========================
	public static void register()
	{
		//Bail if shown...
		if (TutorialManager.is_complete<TutorialAdvisorPreset00, TutorialAdvisorPreset02>())
			return;

		//Set listeners
		TutorialManager.on_tutorial_heartbeat_event += on_tutorial_heartbeat_listener;
	}
	
	/// <summary>
	/// Checked every heartbeat until all conditions are met.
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

		//If presets are not unlocked
		if (!AdvisorManager.IsPresetsUnlocked)
			return;

		//Dont' start if notice is enabled
		if(UIManager.HUDBottom.IsAdvisorNoticeEnabled)
			return;

		//Dont' start unless exactly 3 advisors are active
		if (AdvisorManager.get_num_active_advisors(KingdomManager.ActiveLineage) != 3)
			return;

		//Dont' start unless we have 4 Earth Advisors unlocked
		int num_advisors = 0;
		// num_held is filled by the call but not used here.
		int num_held = 0;
		AdvisorManager.get_num_advisors_unlocked(LineageType.Earth, true, out num_advisors, out num_held);
		if (num_advisors < NUM_ADVISORS)
			return;

		//Remove listenr
		TutorialManager.on_tutorial_heartbeat_event -= on_tutorial_heartbeat_listener;

		//If already have an advisor in some slot, then dont' show
		if(AdvisorManager.get_preset_index(KingdomManager.ActiveLineage) > 0)
		{
			// A nonzero preset index means presets were already used, so the whole flow is marked
			// done.
			TutorialManager.skip<TutorialAdvisorPreset00>();
			TutorialManager.skip<TutorialAdvisorPreset01>();
			TutorialManager.skip<TutorialAdvisorPreset02>();
			return;
		}
		
		//Show
		TutorialManager.show<TutorialAdvisorPreset00>();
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
		// Any screen opening ends this step, which then lets step 01 start.
		ScreenBase.on_screen_show_event += on_screen_show_listener;
	}

	//=========================
	// Protected Functions
	//=========================
	protected override Transform fetch_widget_transform(int index)
	{
		return UIManager.HUDBottom.DisplayAdvisorsTransform;
	}

	private void on_screen_show_listener(ScreenBase screen)
	{
		//Most likely opening the advisor selection screen
		dismiss();
	}
}
