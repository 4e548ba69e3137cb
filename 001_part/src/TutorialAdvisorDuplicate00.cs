/*
 * TutorialAdvisorDuplicate00
 * ------------------
 * Show the user for the first time the advisor duplicate mechanics
 * that allows us to upgrade the advisor with a duplicate.
 */

using UnityEngine;

/// <summary>
/// First step of the duplicate-advisor flow. It fires once the player reveals a gacha advisor they
/// already own.
/// </summary>
public class TutorialAdvisorDuplicate00 : TutorialInteractionHighlight
{
	//=========================
	// Static Functions
	//=========================
	public static void register()
	{
		//Bail if shown...
		if (TutorialManager.is_complete<TutorialAdvisorDuplicate00, TutorialAdvisorDuplicate02>())
			return;

		//Spin is earlier, so most people see this
		ScreenAdvisorGachaSpin.on_advisor_reveal_event += on_advisor_reveal_listener;
		
		//Reveal is showed occassionally
		PopupBase.on_popup_show_event += on_popup_show_listener;
	}
	
	/// <summary>
	/// A CurrentCount above 1 means this reveal is a duplicate.
	/// </summary>
	private static void on_advisor_reveal_listener(ScreenAdvisorGachaSpin.GachaState gacha_state)
	{
		if (gacha_state.Winner.CurrentCount > 1)
			unsubscribe_and_show();
	}
	
	/// <summary>
	/// The reveal popup is the second entry point. Only gacha advisors count, so advisors from
	/// other sources never trigger it.
	/// </summary>
	private static void on_popup_show_listener(PopupBase popup)
	{
		PopupAdvisorReveal reveal_popup = popup as PopupAdvisorReveal;
		if (reveal_popup == null)
			return;

		AdvisorBase advisor = reveal_popup.Advisor;
		if (advisor == null || !advisor.IsGacha)
			return;

		if (advisor.CurrentCount > 1)
			unsubscribe_and_show();
	}

	/// <summary>
	/// Only the spin listener is removed here, so the popup listener stays subscribed and can call
	/// show again.
	/// </summary>
	private static void unsubscribe_and_show()
	{
		//Remove ourselves from the spin screen listener
		ScreenAdvisorGachaSpin.on_advisor_reveal_event -= on_advisor_reveal_listener;

		//Show
		TutorialManager.show<TutorialAdvisorDuplicate00>();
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
