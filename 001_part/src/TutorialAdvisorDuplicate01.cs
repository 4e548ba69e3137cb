/*
 * TutorialAdvisorDuplicate01
 * ------------------
 * Using ScreenAdvisorGachaSpin (probably) show the user the
 * advisor is a duplicate to show that flow. 
 */

using UnityEngine;

/// <summary>
/// Second duplicate step. It is chained to the dismissal of step 00.
/// </summary>
public class TutorialAdvisorDuplicate01 : TutorialInteractionHighlight
{
	//=========================
	// Static Functions
	//=========================
	public static void register()
	{
		//Bail if shown...
		if (TutorialManager.is_complete<TutorialAdvisorDuplicate01, TutorialAdvisorDuplicate02>())
			return;

		//Listen for the previous tutorial
		TutorialBase.on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
	}
	
	/// <summary>
	/// Fires on every tutorial dismissal, so it must filter for step 00 only.
	/// </summary>
	private static void on_tutorial_dismiss_listener(TutorialBase tutorial)
	{
		//Show only after spin screen tuto
		if (tutorial is TutorialAdvisorDuplicate00)
			unsubscribe_and_show();
	}

	/// <summary>
	/// Unsubscribes before showing, so this step is shown only once per registration.
	/// </summary>
	private static void unsubscribe_and_show()
	{
		//Remove ourselves from the tutorial dismiss listener
		TutorialBase.on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;

		//Show
		TutorialManager.show<TutorialAdvisorDuplicate01>();
	}

	//=========================
	// Protected Functions
	//=========================
	protected override Transform fetch_widget_transform(int index)
	{
		//Check if on spin screen
		ScreenAdvisorGachaSpin gacha_screen = ScreenManager.get<ScreenAdvisorGachaSpin>();
		if (gacha_screen != null)
			return gacha_screen.TransformAdvisorPortrait;

		//Check if on reveal
		PopupAdvisorReveal reveal_popup = PopupManager.get<PopupAdvisorReveal>();
		if (reveal_popup != null)
			return reveal_popup.TransformAdvisorPortrait;

		// Null when neither the spin screen nor the reveal popup is open.
		return null;
	}
}
