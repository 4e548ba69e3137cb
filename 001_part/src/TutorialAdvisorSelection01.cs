/*
 * TutorialAdvisorSelection01
 * ------------------
 * Show the user that they can swap advisors via this button if they
 * have the neccessary gold for it..
 */

using UnityEngine;

/// <summary>
/// Second slot-selection step. It highlights the first slot on the advisor selection screen.
/// </summary>
public class TutorialAdvisorSelection01 : TutorialInteractionHighlight
{
	/// <summary>
	/// Compared against unlocked advisors of all lineages here, not only Earth.
	/// </summary>
	private const int NUM_ADVISORS = 4;

	//=========================
	// Static Functions
	//=========================
	public static void register()
	{
		//Bail if shown...
		if (TutorialManager.is_complete<TutorialAdvisorSelection01, TutorialAdvisorSelection02>())
			return;

		//Listen for the selection screen
		ScreenBase.on_screen_show_event += on_screen_show_listener;
		
		//Listen for the previous tutorial
		TutorialBase.on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
	}
	
	/// <summary>
	/// Entry point for players who open the selection screen directly.
	/// </summary>
	private static void on_screen_show_listener(ScreenBase screen)
	{
		//If in advisor selection screen
		if (screen is ScreenAdvisorSelection)
			unsubscribe_and_show();
	}
	
	/// <summary>
	/// Entry point after step 00 is dismissed.
	/// </summary>
	private static void on_tutorial_dismiss_listener(TutorialBase tutorial)
	{
		//Show only after selection 00 tuto
		if (tutorial is TutorialAdvisorSelection00)
			unsubscribe_and_show();
	}

	private static void unsubscribe_and_show()
	{
		//Don't start if busy
		if (TutorialManager.is_ui_busy(true, true))
			return;

		//Don't show if we don't have enough advisor
		if (AdvisorManager.NumAdvisorsUnlocked < NUM_ADVISORS)
			return;

		//Check if on right screen
		if (!ScreenManager.is_active<ScreenAdvisorSelection>())
			return;

		//Remove listeners
		ScreenBase.on_screen_show_event -= on_screen_show_listener;
		// Listeners are removed only after the guards pass, so a failed check retries on the next
		// event.
		TutorialBase.on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;

		//Remove previously list
		TutorialManager.skip<TutorialAdvisorSelection00>();

		//If already have an advisor in some slot, then dont' show
		if(AdvisorManager.get_num_active_advisors(LineageType.Space) > 0)
		{
			// Step 00 was already marked done above; if a Space advisor is active, steps 01 and 02
			// are marked done too.
			TutorialManager.skip<TutorialAdvisorSelection01>();
			TutorialManager.skip<TutorialAdvisorSelection02>();
			return;
		}

		//Show
		TutorialManager.show<TutorialAdvisorSelection01>();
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
		ScreenAdvisorSelection.on_advisor_slot_selected_event -= on_advisor_slot_selected_listener;
	}

	//Setup
	protected override void add_listeners()
	{
		//Call base
		base.add_listeners();

		//Set listeners
		ScreenAdvisorSelection.on_advisor_slot_selected_event += on_advisor_slot_selected_listener;
	}

	//=========================
	// Protected Functions
	//=========================
	protected override Transform fetch_widget_transform(int index)
	{
		// Null when the selection screen is not active.
		ScreenAdvisorSelection screen = ScreenManager.get<ScreenAdvisorSelection>();
		if (screen == null)
			return null;

		// Selecting any slot ends this step.
		return screen.Slot00Transform;
	}

	//=========================
	// Private Functions
	//=========================
	private void on_advisor_slot_selected_listener(int slot)
	{
		//End tutorial
		dismiss();
	}
}
