/*
 * TutorialAdvisorSelection02
 * ------------------
 * Explains the flow for advisor slot selection so that we set the flags
 */

using UnityEngine;

/// <summary>
/// Last slot-selection step. It highlights the first advisor widget until an advisor is activated.
/// </summary>
public class TutorialAdvisorSelection02 : TutorialInteractionHighlight
{
	//=========================
	// Static Functions
	//=========================
	public static void register()
	{
		//Bail if shown...
		if (TutorialManager.is_complete<TutorialAdvisorSelection02>())
			return;

		//Listen for the previous tutorial
		TutorialBase.on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
	}

	/// <summary>
	/// Shown only after step 01 is dismissed.
	/// </summary>
	private static void on_tutorial_dismiss_listener(TutorialBase tutorial)
	{
		//Show only after selection 01 tuto
		if (tutorial is TutorialAdvisorSelection01)
			unsubscribe_and_show();
	}
	
	private static void unsubscribe_and_show()
	{
		//Remove ourselves from the tutorial dismiss listener
		TutorialBase.on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;

		//Show
		TutorialManager.show<TutorialAdvisorSelection02>();
	}

	//=========================
	// Protected Functions
	//=========================
	//On Dismiss
	protected override void on_dismiss_start()
	{
		//Call base
		base.on_dismiss_start();

		//Remove listeners
		AdvisorManager.on_advisor_activated_event -= on_advisor_activated_listener;
	}

	//Setup
	protected override void add_listeners()
	{
		//Call base
		base.add_listeners();
		// Any advisor activation, in any lineage or slot, ends the flow.
		AdvisorManager.on_advisor_activated_event += on_advisor_activated_listener;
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

		return screen.WidgetAdvisor00Transform;
	}

	//=========================
	// Private Functions
	//=========================
	private void on_advisor_activated_listener(LineageType lineage_type, int slot, AdvisorBase new_advisor, AdvisorBase old_advisor)
	{
		//End tutorial
		dismiss();
	}
}
