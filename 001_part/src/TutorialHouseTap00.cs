/*
 * Prompts the player to tap a DustValley house socket, with label text built from the Earth base
 * franchise cost. It starts when TutorialFranchise00 is dismissed, and it is skipped if the player
 * can already afford a franchise. Each socket click is forwarded to the focused socket, and the
 * tutorial dismisses only once the franchise becomes affordable. The player therefore keeps
 * tapping until their CurrencySoftA reaches the cost.
 */
using UnityEngine;

public class TutorialHouseTap00 : TutorialInteractionHighlight {
	public const int TAPS_REQUIRED = 20;
	
	#region static
	
	[SerializeField]
	private UILabel m_label_tap_house;

	/// <summary>
	/// True when CurrencySoftA is at least the Earth franchise base cost. For example, with a cost
	/// of 500, an amount of 500 counts and 499 does not.
	/// </summary>
	private static bool CanPurchaseFranchise => PlayerResourceManager.get_amount(
		PlayerResourceType.CurrencySoftA
	) >= GameHelperTycoon.get_float(ABVariables.GAME_BALANCE_FRANCHISE_COST_BASE, LineageType.Earth);
	
	public static void register() {
		if (TutorialManager.is_complete<TutorialHouseTap00>()) { return; }
			
		TutorialBase.on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
	}
	
	#endregion
	
	#region editor

	public void on_socket_click() {
		if (TutorialManager.FocusMapSocket.is_index_valid(0)) {
			TutorialManager.FocusMapSocket[0].on_click();
		}

		// Affordability is checked after the click is forwarded, so the click that reaches the
		// cost is the one that dismisses.
		if (CanPurchaseFranchise) { dismiss(); }
	}

	#endregion
	
	#region inherited
	
	protected override Transform fetch_widget_transform(int index) {
		return TutorialManager.fetch_socket_transform(index);
	}

	protected override void on_show_start() {
		base.on_show_start();
		
		// Index 1 is the second socket focused in unsubscribe_and_show; its widgets are switched
		// on only when it exists.
		if (TutorialManager.FocusMapSocket.is_index_valid(1)) {
			TutorialManager.FocusMapSocket[1].toggle_widgets(true);
		}
		
		UIHelper.set_value(
			m_label_tap_house, 
			Localization.Format(
				"TUTORIAL_HOUSE_TAP_01",
				GameHelperTycoon.get_float(ABVariables.GAME_BALANCE_FRANCHISE_COST_BASE, LineageType.Earth)
			)
		);
	}
	
	#endregion

	#region callbacks

	private static void on_tutorial_heartbeat_listener() {
		unsubscribe_and_show();
	}

	private static void on_tutorial_dismiss_listener(TutorialBase tutorial) {
		if (!(tutorial is TutorialFranchise00)) { return; }
		unsubscribe_and_show();
	}

	#endregion

	private static void unsubscribe_and_show() {
		TutorialManager.on_tutorial_heartbeat_event -= on_tutorial_heartbeat_listener;
		
		// Already affording the franchise makes the tap step pointless, so it is skipped instead
		// of shown.
		if (CanPurchaseFranchise) {
			TutorialManager.skip<TutorialHouseTap00>();
			return;
		}
		
		TutorialManager.clear_focus();
		// The house socket is focused before the franchise socket, so index 0 is what decides
		// below whether to show.
		TutorialManager.focus_on_socket<TutorialHouseTap00>(BuildingType.House, KingdomType.DustValley, FranchiseType.Invalid, true);
		TutorialManager.focus_on_socket<TutorialHouseTap00>(BuildingType.Franchise, KingdomType.DustValley);

		if (!TutorialManager.FocusMapSocket.is_index_valid(0)) { return; }
		
		TutorialManager.show<TutorialHouseTap00>();
	}
}
