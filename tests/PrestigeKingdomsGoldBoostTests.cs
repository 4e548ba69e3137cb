/*
 * Drives the game through GameRun commands to check prestige, kingdom unlocking and fast travel to
 * Space, gold-leaf gilding with palettes, and the profit boost and its upgrades. Two helpers build
 * the map: buy_first_houses skips the tutorials, adds cash and buys four houses, and
 * buy_houses_to_rocket then travels from kingdom to kingdom buying one house each, so it has to
 * run after buy_first_houses. Each test opens a GameRun with no folder given, so it gets a new
 * temporary save folder and shares no save with the others. Assertions match widget paths and
 * labels in the text that "show" prints.
 */
using System.Linq;
using Xunit;

public class PrestigeKingdomsGoldBoostTests
{
	const string INFO = "/m_widget_anchor/WidgetMapBuildingInfo";

	// A rich start: the first franchise, the next two kingdoms' houses and the franchise that opens fast travel.
	static void buy_first_houses(GameRun game)
	{
		// 1e60 is far above the $100 Decillion (1e35) that the Space unlock displays in the fast
		// travel test.
		game.run("click TutorialManager.debug_toggle_all_tutorials True", "click PlayerResourceManager.add_amount CurrencySoftA 1e60 Debug",
			"click WidgetMapBuildingInfo.on_for_sale_click @K0/S1" + INFO, "click WidgetMapBuildingInfo.on_for_sale_click @K1/S0" + INFO,
			"click WidgetMapBuildingInfo.on_for_sale_click @K2/S0" + INFO, "click WidgetMapBuildingInfo.on_for_sale_click @K2/S2" + INFO);
	}

	// The rest of Earth's houses up to the rocket to Space, travelling to each newest kingdom so its row comes into view.
	static void buy_houses_to_rocket(GameRun game)
	{
		// Entry i is the slot bought after travelling to WidgetFastTravelKingdom(i + 2): i = 0
		// travels to Kingdom2 and buys @K0/S0, and i = 3 travels to Kingdom5 and buys @K0/S0
		// again.
		string[] next_house = { "K0", "K1", "K2", "K0" };
		for (int i = 0; i < next_house.Length; i++)
		{
			// The wait of 2 sits between the travel and the purchase so the click lands on the
			// kingdom just reached.
			game.run("click HUDBottom.on_fast_travel_click", "click WidgetFastTravelKingdom.on_click @WidgetFastTravelKingdom" + (i + 2), "wait 2",
				"click WidgetMapBuildingInfo.on_for_sale_click @" + next_house[i] + "/S0" + INFO);
		}
	}

	[Fact]
	public void prestige_trades_the_lineage_for_gold_bars_and_a_bought_perk_doubles_income()
	{
		using (GameRun game = new GameRun())
		{
			game.run("click TutorialManager.debug_toggle_all_tutorials True Tutorial TutorialPrestige", "click HUDTop.on_menu_click", "wait 1",
				"click ScreenMenu.on_prestige_click", "wait 1", "click TutorialPrestigeInfo00.on_dismiss_click",
				"click TutorialPrestigeInfo01.on_dismiss_click", "click TutorialPrestigeInfo02.on_dismiss_click");
			// Without the cash earned for it, the claim does nothing.
			string screen = game.run("click ScreenPrestige.on_prestige_click", "show");
			Assert.Contains("[ScreenPrestige]", screen);
			Assert.DoesNotContain("[PopupPrestigeConfirmation]", screen);
			screen = game.run("click PlayerResourceManager.add_amount CurrencySoftA 1e15 Debug", "wait 1", "click ScreenPrestige.on_prestige_click", "show");
			// 1e15 of cash is worth 84 gold bars, the balance checked after the reset.
			Assert.Contains("m_label_potential_prestige: + 84 Gold Bars", screen);
			// Gems patched away while the gem claim is being confirmed: the claim is refused and says so, no prestige screen.
			game.run("click PlayerResourceManager.add_amount CurrencyPremium 20 Debug", "click PopupPrestigeConfirmation.on_claim_with_premium_currency", "wait 1",
				"click PlayerResourceManager.patch_amount CurrencyPremium 0 True");
			// Confirming after the balance was patched to 0 must open the not-enough popup, not
			// the prestige screen.
			screen = game.run("click PopupConfirmationPremium.on_confirm_click", "wait 2", "show");
			Assert.Contains("[PopupNotEnoughCurrencyPremium]", screen);
			Assert.DoesNotContain("[ScreenPrestige]", screen);
			game.run("click PopupNotEnoughCurrencyPremium.on_dismiss_click", "wait 1");
			// Once the gem claim has been refused, the prestige goes through the plain
			// claim-and-reset path.
			game.run("click PopupPrestigeConfirmation.on_claim_and_reset", "wait 4");
			// Clicks through TutorialPrestige05 to TutorialPrestige08 in order, e.g. i = 5 gives
			// "TutorialPrestige05.on_click".
			for (int i = 5; i <= 8; i++)
			{
				game.run("click TutorialPrestige0" + i + ".on_click", "wait 2");
			}
			screen = game.run("wait 2", "show");
			Assert.Contains("m_widget_currency_prestige/m_label: 84", screen);
			// After the reset, cash is back to $2,500 and 84 bars show a 168% bonus, i.e. 2% per
			// bar.
			Assert.Contains("CurrencySoft/m_label: $2,500", screen);
			Assert.Contains("m_label_profit_bonus_current: 168%", screen);
			screen = game.run("click ScreenPrestige.on_dismiss_click", "wait 1", "click WidgetMapBuildingInfo.on_for_sale_click @K0/S1" + INFO, "wait 1", "show");
			// Rebuying K0/S1 with that bonus earns $13.00/s, the baseline for the perk check
			// below.
			Assert.Contains("m_label_income_per_second: $13.00/s", screen);
			screen = game.run("click HUDTop.on_menu_click", "wait 1", "click ScreenMenu.on_prestige_click", "wait 1",
				"click WidgetScrollablePerk.on_click @R00", "wait 3", "show");
			// Buying the perk in row R00 takes 5 bars, from 84 to 79.
			Assert.Contains("m_widget_currency_prestige/m_label: 79", screen);
			Assert.Contains("R00/m_label_name: Maturation Perk", screen);
			Assert.Contains("m_label_tutorial_profits_a: Profit bonus 2x", screen);
			// With the perk, the same house goes from $13.00/s to $25.00/s.
			Assert.Contains("m_label_income_per_second: $25.00/s", game.run("click ScreenPrestige.on_dismiss_click", "wait 1", "show"));
		}
	}

	[Fact]
	public void houses_unlock_kingdoms_and_fast_travel_moves_between_kingdoms_and_to_space()
	{
		using (GameRun game = new GameRun())
		{
			buy_first_houses(game);
			// Space stays locked until the rocket is bought: its button only tells the price.
			string screen = game.run("click HUDBottom.on_fast_travel_click", "click WidgetFastTravelLineage.on_unavailable_click @WidgetFastTravelLineage1", "show");
			Assert.Contains("WidgetFastTravelKingdom2/m_label_name: Capitalist Hill", screen);
			Assert.Contains("WidgetFastTravelLineage1/WidgetUnavailableInfo/m_label: Unlocks for $100 Decillion", screen);
			Assert.DoesNotContain("Cash Couture", screen);
			Assert.Contains("Cash Couture", game.run("click WidgetFastTravelKingdom.on_click @WidgetFastTravelKingdom2", "wait 2", "show"));
			buy_houses_to_rocket(game);
			screen = game.run("click HUDBottom.on_fast_travel_click", "click WidgetFastTravelLineage.on_click @WidgetFastTravelLineage1", "wait 4", "show");
			// Reaching Space switches the displayed cash to its own § currency at 5,000.
			Assert.Contains("CurrencySoft/m_label: §5,000", screen);
			Assert.Contains("Ray Gun Emporium", screen);
		}
	}

	[Fact]
	public void gold_leaves_gild_a_franchise_to_the_gold_tier_and_a_palette_is_chosen()
	{
		using (GameRun game = new GameRun())
		{
			buy_first_houses(game);
			buy_houses_to_rocket(game);
			// Path of the first franchise in the Gold Empire screen's first row.
			const string FOUNDRY = "@R00/m_grid_franchises/F0";
			// Gilding without enough gold leaves offers them instead.
			string screen = game.run("click HUDTop.on_menu_click", "wait 1", "click ScreenMenu.on_gold_empire_click", "wait 3",
				"click WidgetGoldEmpireFranchise.on_upgrade_click " + FOUNDRY, "wait 1", "show");
			Assert.Contains("Products/W0/m_label_title: 100 Gold Leaves", screen);
			// Both purchases are of the first offer, the 100 gold leaves product.
			game.run("click WidgetProductPlayerResource.on_purchase_click @W0", "wait 2", "click WidgetProductPlayerResource.on_purchase_click @W0", "wait 2",
				"click PopupCurrencyGoldEmpireOffer.on_dismiss_click", "wait 1");
			// Ten upgrade clicks bring the franchise to the gold tier, which shows +100% profits
			// and unlocks the palette.
			game.run(Enumerable.Repeat("click WidgetGoldEmpireFranchise.on_upgrade_click " + FOUNDRY, 10).ToArray());
			screen = game.run("wait 2", "show");
			Assert.Contains("F0/m_label_income_bonus: Profits +100%", screen);
			Assert.Contains("m_label_palette: Gold Palette unlocked!", screen);
			screen = game.run("click PopupGoldEmpirePaletteReveal.on_dismiss_click", "wait 1", "click WidgetGoldEmpireFranchise.on_palette_click " + FOUNDRY, "wait 1", "show");
			Assert.Contains("m_label_palette: Gold palette equipped", screen);
			// Palette button 0 switches back to the default palette.
			Assert.Contains("m_label_palette: Default palette equipped", game.run("click UIButton.OnClick @m_buttons_palette0", "show"));
		}
	}

	[Fact]
	public void a_profit_boost_bonus_is_earned_the_boost_bought_with_gems_and_upgraded()
	{
		using (GameRun game = new GameRun())
		{
			game.run("click TutorialManager.debug_toggle_all_tutorials True", "click PlayerResourceManager.add_amount CurrencySoftA 2e6 Debug",
				"click WidgetMapBuildingInfo.on_for_sale_click @K1/S0" + INFO, "click WidgetMapBuildingInfo.on_for_sale_click @K0/S1" + INFO,
				"click ProfitBoostManager.debug_start_bonus 0", "wait 2");
			string screen = game.run("click ToastProfitBoost.on_click", "wait 1", "show");
			Assert.Contains("m_label_title: Bronze Profit Boost", screen);
			Assert.Contains("m_label_income_per_second: $5.00/s", screen);
			// 10 gems do not pay the 20 the boost costs.
			Assert.Contains("[PopupNotEnoughCurrencyPremium]", game.run("click PopupProfitBoost.on_purchase_click", "wait 1", "show"));
			// 10 + 100 = 110 gems; the boost's 20 leaves 90.
			screen = game.run("click PopupNotEnoughCurrencyPremium.on_dismiss_click", "click PlayerResourceManager.add_amount CurrencyPremium 100 Debug",
				"click ToastProfitBoost.on_click", "wait 1", "click PopupProfitBoost.on_purchase_click", "wait 2", "show");
			Assert.Contains("m_label_income_per_second: $25.00/s", screen);
			// A timer of 59:5x just after purchase shows the boost runs for about an hour.
			Assert.Contains("m_label_timer_profit_boost: 59:5", screen);
			// A duration upgrade 3 seconds before the boost runs out adds to its time: it is still running 5 seconds later.
			screen = game.run("click ProfitBoostManager.debug_set_seconds_remaining Earth 4", "click PopupProfitBoost.on_upgrades_click", "wait 1",
				"click PopupProfitBoostUpgrades.on_upgrade_multiplier_click", "wait 2", "click PopupProfitBoostUpgrades.on_upgrade_duration_click", "wait 2", "show");
			Assert.Contains("m_label_multiplier_current: 2.5x", screen);
			Assert.Contains("m_label_duration_current: 1:30:00", screen);
			// The two upgrades together cost 20 gems: 90 to 70.
			Assert.Contains("CurrencyPremium/m_label: 70", screen);
			// 4 seconds were left, and the waits since then add up to 5, so Active here shows the
			// duration upgrade extended the running boost.
			Assert.Equal("Active\n", game.run("click ProfitBoostManager.get_bonus_state Earth"));
		}
	}
}
