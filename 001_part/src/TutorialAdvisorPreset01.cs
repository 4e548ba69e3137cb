/*
 * TutorialAdvisorPreset01
 * ------------------
 * Show the user for the first time the preset buttons and what
 * it does.Thisi s happended when the preset is unlocked and 3 advisor 
 * is completed on an Earth Advisors.
 */

using UnityEngine;

/// <summary>
/// Second preset step. It highlights the next-preset button on the advisor selection screen.
/// </summary>
public class TutorialAdvisorPreset01 : TutorialInteractionHighlight
{
	//=========================
	// Static Functions
	//=========================
	public static void register()
	{
		//Bail if shown...
		if (TutorialManager.is_complete<TutorialAdvisorPreset01, TutorialAdvisorPreset02>())
			return;

		//Listen for the selection screen
		ScreenBase.on_screen_show_event += on_screen_show_listener;
		
		//Listen for the previous tutorial
		TutorialBase.on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
	}
	
	/// <summary>
	/// Entry point for players who open the selection screen themselves, skipping step 00.
	/// </summary>
	private static void on_screen_show_listener(ScreenBase screen)
	{
		//If in advisor selection screen
		if (screen is ScreenAdvisorSelection)
			unsubscribe_and_show();
	}
	
	/// <summary>
	/// Entry point after step 00, since dismissing step 00 normally means a screen just opened.
	/// </summary>
	private static void on_tutorial_dismiss_listener(TutorialBase tutorial)
	{
		//Show after preset 00 tuto
		if (tutorial is TutorialAdvisorPreset00)
			unsubscribe_and_show();
	}

	/// <summary>
	/// Both listeners are removed only after all guards pass, so whichever event comes later can
	/// retry.
	/// </summary>
	private static void unsubscribe_and_show()
	{
		//Don't start if busy
		if (TutorialManager.is_ui_busy(true, true))
			return;

		//Check if on right screen
		if (!ScreenManager.is_active<ScreenAdvisorSelection>())
			return;

		//If presets are not unlocked
		if (!AdvisorManager.IsPresetsUnlocked)
			return;

		//Remove listeners
		ScreenBase.on_screen_show_event -= on_screen_show_listener;
		// Step 00 is marked done here in case this step was reached without it.
		TutorialBase.on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;

		//Remove previously list
		TutorialManager.skip<TutorialAdvisorPreset00>();

		//If already have an advisor in some slot, then dont' show
		if(AdvisorManager.get_preset_index(KingdomManager.ActiveLineage) > 0)
		{
			// Presets already in use: steps 01 and 02 are marked done, and nothing is shown.
			TutorialManager.skip<TutorialAdvisorPreset01>();
			TutorialManager.skip<TutorialAdvisorPreset02>();
			return;
		}

		//Show
		TutorialManager.show<TutorialAdvisorPreset01>();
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
		AdvisorManager.on_advisor_preset_activated_event -= on_advisor_preset_activated_listener;
	}

	//Setup
	protected override void add_listeners()
	{
		//Call base
		base.add_listeners();

		//Set listeners
		AdvisorManager.on_advisor_preset_activated_event += on_advisor_preset_activated_listener;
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

		// Activating any preset counts as completing this step.
		return screen.ButtonPresetNextTransform;
	}

	//=========================
	// Private Functions
	//=========================
	private void on_advisor_preset_activated_listener(LineageType lineage_type)
	{
		//End tutorial
		dismiss();
	}
}
