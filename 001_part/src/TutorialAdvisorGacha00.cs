/*
 * TutorialAdvisorGacha00
 * ------------------
 * #1st tutorial related that is to teach players how to use
 * the advisor screen, gacha screen...
 */

using UnityEngine;

/// <summary>
/// First gacha tutorial. It points at the first advisor socket on the bottom HUD while the player
/// is on the map.
/// </summary>
public class TutorialAdvisorGacha00 : TutorialInteractionHighlight
{
	/// <summary>
	/// Raises the bottom HUD panel to this depth so it draws above the tutorial overlay. The old
	/// depth is restored on dismiss.
	/// </summary>
	private const int PANEL_DEPTH = 51;

	[SerializeField] protected Transform m_anchor_arrow = null;

	//private fields
	private int m_default_panel_depth;

	//=========================
	// Static Functions
	//=========================
	public static void register()
	{
		//Bail if shown...
		if (TutorialManager.is_complete<TutorialAdvisorGacha00, TutorialAdvisorGacha01>())
			return;

		//Set listeners
		HUDBottom.on_hud_bottom_show_event += on_hud_bottom_show_listener;
		// The heartbeat retries when the HUD-show event fired while the UI was busy or another
		// screen was open.
		TutorialManager.on_tutorial_heartbeat_event += on_tutorial_heartbeat_listener;
	}

	private static void on_hud_bottom_show_listener()
	{
		// Both listeners share the same guards in unsubscribe_and_show.
		unsubscribe_and_show();
	}
	
	private static void on_tutorial_heartbeat_listener()
	{
		unsubscribe_and_show();
	}

	//=========================
	// Public Functions
	//=========================
	//Socket Click
	public void on_socket_click()
	{
		//Show
		PopupManager.show<PopupAdvisorGacha>(new object[]{ UIShowSource.HUDBottomAdvisorSlot });
		// Opens the popup first, so step 01 can find PopupAdvisorGacha when it shows on this
		// dismiss.
		dismiss();
	}

	//=========================
	// Protected Functions
	//=========================
	//On Start
	protected override void on_show_start()
	{
		//Show hud bottom
		UIManager.HUDBottom.show();

		//Update panel depth
		if(UIManager.HUDBottom.Panel != null)
		{
			// Saved before the change so that on_dismiss_start can restore it.
			m_default_panel_depth = UIManager.HUDBottom.Panel.depth;
			UIManager.HUDBottom.Panel.depth = PANEL_DEPTH;

			//Dismiss quest
			UIManager.HUDBottom.dismiss_quest_info(false);
		}

		//Call base
		base.on_show_start();
	}

	//On Dismiss
	protected override void on_dismiss_start()
	{
		//Call base
		base.on_dismiss_start();

		//Revert panel depth
		if(UIManager.HUDBottom.Panel != null)
		{
			UIManager.HUDBottom.Panel.depth = m_default_panel_depth;

			//Show quest again
			UIManager.HUDBottom.show_quest_info();
		}

		//Remove Listeners
		ScreenBase.on_screen_show_event -= on_screen_show_listener;
	}

	//Setup
	protected override void add_listeners()
	{
		//Call base
		base.add_listeners();

		//Set listeners
		ScreenBase.on_screen_show_event += on_screen_show_listener;
	}

	//=========================
	// Protected Functions
	//=========================
	protected override Transform fetch_widget_transform(int index)
	{
		// The whole bottom HUD is highlighted; the arrow points at the socket itself.
		return UIManager.HUDBottom.transform;
	}

	protected override void position_interaction()
	{
		//Call base
		base.position_interaction();

		//Set arrow
		m_anchor_arrow.position = GameHelperTycoon.screen_position(UIManager.HUDBottom.DisplayAdvisorsTransform.GetChild(0));
		// Uses child 0, so DisplayAdvisorsTransform must have at least one child here.
		NGUITools.SetActive(m_anchor_arrow, true);
	}

	//=========================
	// Private Functions
	//=========================
	private void on_screen_show_listener(ScreenBase screen)
	{
		// Opening the menu screen ends the tutorial, which counts it as dismissed.
		if (screen is ScreenMenu)
			dismiss();
	}

	private static void unsubscribe_and_show()
	{
		//Check if busy
		if (TutorialManager.is_ui_busy(false, false))
			return;

		//Check if on right screen
		if (!ScreenManager.is_active<ScreenMap>())
			return;

		//Check if hud bar shown
		if (!UIManager.HUDBottom.IsShowing)
			return;

		//Remove ourselves from the hud bottom and heartbeat listeners
		HUDBottom.on_hud_bottom_show_event -= on_hud_bottom_show_listener;
		// Listeners are removed only after every guard passes, so a failed check retries on the
		// next event.
		TutorialManager.on_tutorial_heartbeat_event -= on_tutorial_heartbeat_listener;

		//Ignore if any advisors unlock
		if (AdvisorManager.NumAdvisorsUnlocked > 0)
		{
			//Set status as shown
			TutorialManager.skip<TutorialAdvisorGacha00>();
			// Players who already own advisors skip both gacha steps without seeing them.
			TutorialManager.skip<TutorialAdvisorGacha01>();
			return;
		}

		//Show
		TutorialManager.show<TutorialAdvisorGacha00>();
	}
}
