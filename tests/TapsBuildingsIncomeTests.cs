// The return with offline income, house taps, buildings, idle income and multipliers, from the start.
using System.IO;
using System.Linq;
using Xunit;

public class TapsBuildingsIncomeTests
{
	const string INFO = "m_widget_anchor/WidgetMapBuildingInfo";
	const string FOUNDRY = "K0/S1/" + INFO;

	// The first-time tutorial's own steps: tap the house to $5, then buy Firework Foundry.
	static void buy_first_franchise(GameRun game)
	{
		game.run("click TutorialFranchise00.on_dismiss_click", "wait 1");
		game.run(Enumerable.Repeat("click TutorialHouseTap00.on_socket_click", 5).ToArray());
		game.run("wait 1", "click TutorialFranchise01.on_socket_click", "wait 1");
	}

	// The text `show` prints for the first label whose path ends with `path`.
	static string label(string screen, string path)
	{
		string line = screen.Split('\n').First(l => l.Contains(path + ": "));
		return line.Substring(line.IndexOf(path + ": ") + path.Length + 2);
	}

	// The shop row selling the product (by its variant name), as `#index` of the active WidgetProductShop rows.
	static string shop_row(GameRun game, string variant)
	{
		int i = 0;
		while (i < 12 && !game.run("click WidgetProductShop.get_Product #" + i).StartsWith(variant))
		{
			i++;
		}
		return "#" + i;
	}

	// Currency as the debug tools grant it: the store stand-in pays nothing and no receipt validates here.
	static void grant(GameRun game, string resource, string amount)
	{
		game.run("click PlayerResourceManager.add_amount " + resource + " " + amount + " Debug");
	}

	[Fact]
	public void the_game_goes_on_from_its_save_and_offers_offline_income()
	{
		string data_dir;
		string level;
		using (GameRun game = new GameRun())
		{
			data_dir = game.DataDir;
			level = label(TutorialsSettingsSavingTests.walk_first_tutorials(game), FOUNDRY + "/m_label_level");
		}
		using (GameRun game = new GameRun(data_dir))
		{
			string screen = game.run("show");
			Assert.Equal(level, label(screen, FOUNDRY + "/m_label_level"));
			Assert.Contains("[PopupOfflineIncome]", screen);
			Assert.StartsWith("$", label(screen, "m_label_income_lineage"));
			Assert.DoesNotContain("[PopupOfflineIncome]", game.run("click PopupOfflineIncome.on_collect_click", "wait 1", "show"));
		}
	}

	[Fact]
	public void house_taps_earn_critical_taps_need_a_franchise_and_midas_tiers_cost_gems()
	{
		using (GameRun game = new GameRun())
		{
			game.set_static("Tycoon", "TapManager", "CriticalTapChance", 1f);
			game.run("click TutorialFranchise00.on_dismiss_click", "wait 1");
			string screen = game.run("click WidgetMapSocket.on_click @K0/S0", "click WidgetMapSocket.on_click @K0/S0", "click WidgetMapSocket.on_click @K0/S0", "show");
			Assert.Equal("$3", label(screen, "CurrencySoft/m_label"));
			Assert.Equal("0\n", game.run("click Statistics.get_statistic Earth TapCritical"));

			// Midas tier 1 from the shop for 50 gems (the first-time tutorials set done, as the debug menu does).
			grant(game, "CurrencyPremium", "60");
			game.run("click TutorialManager.debug_toggle_all_tutorials True", "click HUDTop.on_add_currency_soft_click", "wait 1");
			game.run("click WidgetProductShop.on_purchase_click " + shop_row(game, "MidasTap"), "wait 1");
			screen = game.run("click PopupMidasTap.on_purchase_click", "wait 1", "click PopupConfirmationPremium.on_confirm_click", "wait 3", "show");
			Assert.Equal("20", label(screen, "CurrencyPremium/m_label"));
			Assert.Contains("\n  m_label_midas_tap_coefficient: 2x\n", screen);

			// The next tier costs 56 gems: with 20 the popup sends the player to the gem offer, the tier stays.
			screen = game.run("click PopupMidasTap.on_purchase_click", "wait 1", "show");
			Assert.Contains("[PopupNotEnoughCurrencyPremium]", screen);
			Assert.Equal("0\n", game.run("click TapManager.get_midas_tier_current Earth"));
			screen = game.run("click PopupNotEnoughCurrencyPremium.on_dismiss_click", "wait 1", "click ScreenShop.on_dismiss_click", "wait 2", "show");
			Assert.Contains("2", label(screen, "K0/S0/m_widget_anchor/WidgetMapTapIndicator/m_label_midas_tap_coefficient"));

			// With a franchise in the kingdom the taps roll for criticals.
			game.run("click WidgetMapSocket.on_click @K0/S0", "click WidgetMapSocket.on_click @K0/S0", "click WidgetMapBuildingInfo.on_for_sale_click @" + FOUNDRY,
				"click WidgetMapSocket.on_click @K0/S0", "click WidgetMapSocket.on_click @K0/S0");
			Assert.NotEqual("0\n", game.run("click Statistics.get_statistic Earth TapCritical"));
		}
	}

	[Fact]
	public void buildings_are_bought_and_upgraded_past_a_milestone_and_a_short_purse_is_refused()
	{
		using (GameRun game = new GameRun())
		{
			buy_first_franchise(game);
			Assert.Equal("1", label(game.run("show"), FOUNDRY + "/m_label_level"));

			// Payday Pawn costs $115: the purchase is refused and nothing is bought.
			string screen = game.run("click WidgetMapBuildingInfo.on_for_sale_click @K0/S2/" + INFO, "click WidgetMapBuildingInfo.on_unavailable_click @K0/S2/" + INFO, "show");
			Assert.Equal("0", label(screen, "K0/S2/" + INFO + "/m_label_level"));

			// Holding the upgrade button buys levels as the money comes in, past the milestone at 10.
			game.run("press WidgetMapBuildingInfo.on_press @" + FOUNDRY, "wait 10", "release WidgetMapBuildingInfo.on_release @" + FOUNDRY, "wait 1");
			screen = game.run("show");
			Assert.True(int.Parse(label(screen, FOUNDRY + "/m_label_level")) >= 10);
			Assert.Contains("2", label(screen, FOUNDRY + "/m_label_tier_bonus"));

			// The next kingdom's house unlocks its franchises (their labels refresh once the map shows them).
			grant(game, "CurrencySoftA", "1500000");
			string locked = label(game.run("show"), "K1/S1/" + INFO + "/m_labels_upgrade_cost");
			screen = game.run("click WidgetMapBuildingInfo.on_for_sale_click @K1/S0/" + INFO, "click ScreenMap.snap_to_kingdom MotoCity", "wait 1.5", "show");
			Assert.NotEqual(locked, label(screen, "K1/S1/" + INFO + "/m_labels_upgrade_cost"));
		}
	}

	[Fact]
	public void from_the_second_prestige_on_the_buildings_are_rebuilt_for_gems()
	{
		using (GameRun game = new GameRun())
		{
			// The first prestige with its own tutorial steps (the other tutorials set done, as the debug menu does).
			grant(game, "CurrencySoftA", "1e15");
			game.run("click TutorialManager.debug_toggle_all_tutorials True Tutorial TutorialPrestige", "click WidgetMapBuildingInfo.on_for_sale_click @" + FOUNDRY,
				"click HUDTop.on_menu_click", "wait 1", "click ScreenMenu.on_prestige_click", "wait 1", "click TutorialPrestigeInfo00.on_dismiss_click",
				"click TutorialPrestigeInfo01.on_dismiss_click", "click TutorialPrestigeInfo02.on_dismiss_click", "click ScreenPrestige.on_prestige_click",
				"click PopupPrestigeConfirmation.on_claim_and_reset", "wait 4");
			for (int i = 5; i <= 8; i++)
			{
				game.run("click TutorialPrestige0" + i + ".on_click", "wait 2");
			}
			// Firework Foundry to level 4 again, then the second prestige offers the rebuild.
			grant(game, "CurrencySoftA", "1e20");
			grant(game, "CurrencyPremium", "20");
			game.run("click TutorialManager.debug_toggle_all_tutorials True", "click ScreenPrestige.on_dismiss_click", "wait 1",
				"click WidgetMapBuildingInfo.on_for_sale_click @" + FOUNDRY, "click WidgetMapBuildingInfo.on_release @" + FOUNDRY,
				"click WidgetMapBuildingInfo.on_release @" + FOUNDRY, "click WidgetMapBuildingInfo.on_release @" + FOUNDRY,
				"click HUDTop.on_menu_click", "wait 1", "click ScreenMenu.on_prestige_click", "wait 1", "click ScreenPrestige.on_prestige_click",
				"click PopupPrestigeConfirmation.on_claim_and_reset", "wait 5");
			string screen = game.run("show");
			Assert.Equal("0", label(screen, FOUNDRY + "/m_label_level"));
			Assert.Contains("[PopupRebuild]\n  m_label_price: 30\n", screen);
			screen = game.run("click PopupRebuild.on_purchase_click", "wait 1", "click PopupConfirmationPremium.on_confirm_click", "wait 3",
				"click ScreenPrestige.on_dismiss_click", "wait 2", "show");
			Assert.Equal("4", label(screen, FOUNDRY + "/m_label_level"));
			Assert.Equal("0", label(screen, "CurrencyPremium/m_label"));
		}
	}

	[Fact]
	public void idle_income_fills_the_hud_and_an_income_multiplier_doubles_it()
	{
		using (GameRun game = new GameRun())
		{
			buy_first_franchise(game);
			string screen = game.run("wait 3", "show");
			Assert.Contains("$5.00", label(screen, "m_label_income_per_second"));
			Assert.NotEqual("$0", label(screen, "CurrencySoft/m_label"));

			// The shop's permanent 2x income multiplier for 300 gems, confirmed.
			grant(game, "CurrencyPremium", "300");
			game.run("click HUDTop.on_add_currency_soft_click", "wait 1");
			game.run("click WidgetProductShop.on_purchase_click " + shop_row(game, "IncomeMultiplierOne"), "wait 1");
			screen = game.run("click PopupConfirmationPremium.on_confirm_click", "wait 2", "show");
			Assert.Contains("$10.00", label(screen, "m_label_income_per_second"));
		}
	}

	[Fact]
	public void a_timed_multiplier_from_the_shop_lasts_its_duration()
	{
		string data_dir = Path.Combine(Path.GetTempPath(), "tycoon-test-" + System.Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(data_dir);
		// Timed multipliers on sale for gems (with the default video limit a new game's offers are videos).
		File.WriteAllText(Path.Combine(data_dir, "ABVariableOverrides.txt"), "Shop.TemporaryMultipliers.Enabled=true\nShop.TemporaryMultipliers.VideoLimit=0\n");
		using (GameRun game = new GameRun(data_dir))
		{
			buy_first_franchise(game);
			grant(game, "CurrencyPremium", "20");
			game.run("click HUDTop.on_add_currency_soft_click", "wait 1");
			// The first timed offer is one of the day's 2x picks, for income or for taps.
			string row = shop_row(game, "Timed");
			string kind = game.run("click WidgetProductShop.get_Product " + row).StartsWith("TimedIncome") ? "income" : "tap";
			string screen = game.run("click WidgetProductShop.on_purchase_click " + row, "wait 2", "show");
			Assert.NotEqual("30", label(screen, "CurrencyPremium/m_label"));
			Assert.Equal("2x", label(screen, "m_label_timed_" + kind + "_multiplier"));
			Assert.Contains(kind == "income" ? "$10.00" : "$5.00", label(screen, "m_label_income_per_second"));
			string duration = label(screen, "m_label_timed_" + kind + "_multiplier_duration");
			Assert.NotEqual(duration, label(game.run("wait 2", "show"), "m_label_timed_" + kind + "_multiplier_duration"));
		}
	}
}
