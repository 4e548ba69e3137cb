/*
 * TutorialAdvisorGacha01
 * ------------------
 * #1st tutorial related that is to teach players how to use
 * the advisor screen, gacha screen...
 */

using UnityEngine;

/// <summary>
/// Second gacha step. It highlights the first product in the gacha popup.
/// </summary>
public class TutorialAdvisorGacha01 : TutorialInteractionHighlight
{
	//=========================
	// Static Functions
	//=========================
	public static void register()
	{
		//Bail if shown...
		if (TutorialManager.is_complete<TutorialAdvisorGacha01>())
			return;

		//Set listeners
		TutorialBase.on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
	}

	/// <summary>
	/// Shown only after step 00 is dismissed.
	/// </summary>
	private static void on_tutorial_dismiss_listener(TutorialBase tutorial)
	{
		//Show only after gacha 00 tuto
		if (tutorial is TutorialAdvisorGacha00)
			unsubscribe_and_show();
	}

	//=========================
	// Protected Functions
	//=========================
	//On Start
	protected override void on_show_start()
	{
		//Call base
		base.on_show_start();

		//Disable hud top input
		UIManager.HUDTop.disable_input(this);

		//Set listeners
		ScreenBase.on_screen_show_event += on_screen_show_listener;
	}

	//On Dismiss
	protected override void on_dismiss_start()
	{
		//Call base
		base.on_dismiss_start();

		//Enable hud top input
		UIManager.HUDTop.enable_input(this);

		//Remove listeners
		ScreenBase.on_screen_show_event -= on_screen_show_listener;
	}

	//=========================
	// Protected Functions
	//=========================
	protected override Transform fetch_widget_transform(int index)
	{
		// Null when the gacha popup is not open.
		PopupAdvisorGacha gacha_popup = PopupManager.get<PopupAdvisorGacha>();
		if (gacha_popup == null)
			return null;

		// The first product widget is always the one highlighted.
		return gacha_popup.WidgetProductAdvisor00;
	}

	//=========================
	// Private Functions
	//=========================
	private void on_screen_show_listener(ScreenBase screen)
	{
		//Dismiss once the gacha spin screen is shown
		if (screen is ScreenAdvisorGachaSpin)
			dismiss();
	}

	/// <summary>
	/// Unsubscribes before showing, so this step is shown only once per registration.
	/// </summary>
	private static void unsubscribe_and_show()
	{
		//Remove ourselves from the tutorial dismiss listener
		TutorialBase.on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;

		//Show
		TutorialManager.show<TutorialAdvisorGacha01>();
	}
}
