using System.Linq;
using Xunit;

public class AdvisorsQuestsAchievementsTests
{
	// A new game past its first-time tutorials (the debug tools' switch), so the map and its menus take clicks.
	static GameRun start()
	{
		GameRun game = new GameRun();
		game.run("click TutorialManager.debug_toggle_all_tutorials true", "wait 1");
		return game;
	}

	static void grant(GameRun game, string resource, double amount)
	{
		game.run("click PlayerResourceManager.add_amount " + resource + " " + amount + " Debug");
	}

	static string gems(GameRun game)
	{
		return game.run("click PlayerResourceManager.get_amount CurrencyPremium").Trim();
	}

	// The gacha's next pick, as AdvisorGacha caches it, so a test knows which advisor a spin lands on.
	static void pick_next(GameRun game, string advisor_id)
	{
		game.set_static("Tycoon", "AdvisorGacha", "CachedNextAdvisor", game.call_static("Tycoon", "AdvisorManager", "get_advisor", advisor_id));
	}

	// The first franchises of Earth up to the fourth (Arch Burger), whose purchase makes quests available.
	static void buy_franchises(GameRun game)
	{
		grant(game, "CurrencySoftA", 1e6);
		game.run("click WidgetMapBuildingInfo.on_for_sale_click #0", "click WidgetMapBuildingInfo.on_for_sale_click #1",
		         "click WidgetMapBuildingInfo.on_for_sale_click #2", "click WidgetMapBuildingInfo.on_for_sale_click #3", "wait 0.5");
	}

	[Fact]
	public void an_advisor_spin_takes_its_price_reveals_the_advisor_and_its_perk_raises_income()
	{
		using (GameRun game = start())
		{
			grant(game, "CurrencySoftA", 10);
			Assert.Contains("m_label_income_per_second: $5.00/s", game.run("click WidgetMapBuildingInfo.on_for_sale_click #0", "wait 1", "show"));
			game.run("click HUDTop.on_menu_click", "wait 0.5", "click ScreenMenu.on_advisors_click", "wait 0.5");

			// Silver costs 50 gems: with the 10 of a new game the spin is refused and nothing is won.
			Assert.Contains("[PopupNotEnoughCurrencyPremium]", game.run("click WidgetProductAdvisorGachaSpin.on_purchase_click @W1", "wait 0.5", "show"));
			Assert.Equal("10", gems(game));
			Assert.Equal(0, game.get_static("Tycoon", "AdvisorManager", "NumAdvisorsUnlocked"));

			// Bronze is the free timed spin: the wheel turns, stops on the pick and reveals it into the collection.
			game.run("click PopupNotEnoughCurrencyPremium.on_dismiss_click", "wait 0.5");
			pick_next(game, "proto_advisor_005");
			string screen = game.run("click WidgetProductAdvisorGachaSpin.on_purchase_click @W0", "wait 8", "show");
			Assert.Contains("[ScreenAdvisorGachaSpin]", screen);
			Assert.Contains("m_widget_advisor_reveal/m_label_name: Advisor 5", screen);
			Assert.Contains("m_label_status: ", screen);
			Assert.Equal(1, game.get_static("Tycoon", "AdvisorManager", "NumAdvisorsUnlocked"));

			// It takes the first slot: its Income x2 doubles the franchise's income.
			screen = game.run("click ScreenAdvisorGachaSpin.on_dismiss_click", "wait 1", "show");
			Assert.Contains("m_labels_advisor_perk: Income x2", screen);
			Assert.Contains("m_label_income_per_second: $10.00/s", screen);
		}
	}

	[Fact]
	public void a_new_players_first_bronze_spins_give_the_gachas_first_listed_advisors_in_order()
	{
		using (GameRun game = start())
		{
			// Nothing cached: the free timed spin (its dollar is handed back), then one paid with a bronze token.
			grant(game, "CurrencySoftA", 1);
			foreach (string id in new[] { "proto_advisor_062", "proto_advisor_031" })
			{
				game.run("click HUDTop.on_menu_click", "wait 0.5", "click ScreenMenu.on_advisors_click", "wait 0.5",
				         "click WidgetProductAdvisorGachaSpin.on_purchase_click @W0", "wait 8", "click ScreenAdvisorGachaSpin.on_dismiss_click", "wait 1");
				Assert.Same(game.call_static("Tycoon", "AdvisorManager", "get_advisor", id), game.get_static("Tycoon", "AdvisorGacha", "SelectedAdvisor"));
				grant(game, "TokenGachaBronze", 1);
			}
		}
	}

	[Fact]
	public void a_duplicate_levels_its_advisor_up_a_listed_advisor_swaps_into_a_slot_and_presets_keep_their_own()
	{
		using (GameRun game = start())
		{
			buy_franchises(game);
			Assert.Contains("K0/S4/m_widget_anchor/WidgetMapBuildingInfo/m_labels_upgrade_cost: Upgrade for $68,470", game.run("show"));

			// Three advisors fill the three slots, the fourth waits in the list; a second copy of it levels it up.
			foreach (string id in new[] { "proto_advisor_062", "proto_advisor_031", "proto_advisor_098", "proto_advisor_010", "proto_advisor_010" })
			{
				pick_next(game, id);
				game.run("click AdvisorGacha.debug_award_random Earth Bronze 1");
			}
			Assert.Equal(4, game.get_static("Tycoon", "AdvisorManager", "NumAdvisorsUnlocked"));

			// The HUD bottom (its swap button) is back once a screen has come and gone over the map.
			game.run("click HUDTop.on_menu_click", "wait 0.5", "click ScreenMenu.on_dismiss_click", "wait 0.5");
			// Advisor 3's Upgrade Cost perk takes 20% off Earth's upgrade costs.
			string screen = game.run("show");
			Assert.Contains("K0/S4/m_widget_anchor/WidgetMapBuildingInfo/m_labels_advisor_perk2: Upgrade Cost -20%", screen);
			Assert.Contains("K0/S4/m_widget_anchor/WidgetMapBuildingInfo/m_labels_upgrade_cost: Upgrade for $54,776", screen);

			screen = game.run("click HUDBottom.on_swap_click", "wait 1", "show");
			Assert.Contains("m_widget_advisor_selected/m_label_name: Advisor 1", screen);
			Assert.Contains("ScrollView/Grid/R00/m_label_name: Advisor 4", screen);
			Assert.Contains("ScrollView/Grid/R00/m_widget_info/m_labels_passive: +2%", screen);

			// The third slot (Advisor 3) takes the listed Advisor 4, who goes back to the list.
			Assert.Contains("m_widget_advisor_selected/m_label_name: Advisor 3", game.run("click WidgetAdvisorSlot.on_click @Slot02", "wait 1", "show"));
			screen = game.run("click WidgetScrollableAdvisorSelection.on_select_click @R00", "wait 2", "show");
			Assert.Contains("m_widget_advisor_selected/m_label_name: Advisor 4", screen);
			Assert.Contains("ScrollView/Grid/R00/m_label_name: Advisor 3", screen);

			// With 30 advisors owned presets open: the second holds other advisors, the first keeps the swap.
			game.run("click AdvisorManager.debug_unlock_all");
			screen = game.run("click ScreenAdvisorSelection.on_next_preset_click", "wait 1", "show");
			Assert.Contains("m_label_preset_previous: 1", screen);
			Assert.DoesNotContain("m_widget_advisor_selected/m_label_name: Advisor 4", screen);
			Assert.Contains("m_widget_advisor_selected/m_label_name: Advisor 4", game.run("click ScreenAdvisorSelection.on_previous_preset_click", "wait 1", "show"));
		}
	}

	[Fact]
	public void a_quest_progresses_from_taps_and_its_claim_pays_points_and_brings_the_next_quest()
	{
		using (GameRun game = start())
		{
			buy_franchises(game);
			game.run(Enumerable.Repeat("click WidgetMapSocket.on_click @K0/S0", 20).ToArray());
			string screen = game.run("click HUDTop.on_menu_click", "wait 0.5", "click ScreenMenu.on_quests_click", "wait 1.5", "show");
			Assert.Contains("ScrollView/Grid/00/m_label_progress: 20/20", screen);
			Assert.Contains("m_label_quest_points: 0/30", screen);

			screen = game.run("click WidgetScrollableQuest.on_claim_click @00", "wait 3", "show");
			Assert.Contains("m_label_quest_points: 10/30", screen);
			Assert.Contains("ScrollView/Grid/00/m_label_progress: 0/10", screen);
		}
	}

	[Fact]
	public void quests_complete_now_for_gems_a_refresh_is_paid_or_refused_and_the_crate_and_daily_reward_pay()
	{
		using (GameRun game = start())
		{
			buy_franchises(game);
			grant(game, "CurrencyPremium", 30);
			game.run("click HUDTop.on_menu_click", "wait 0.5", "click ScreenMenu.on_quests_click", "wait 1.5");

			// Four quests completed now at 10 gems each: the three story quests, then the first standard one.
			string screen = "";
			for (int i = 0; i < 4; i++)
			{
				double before = double.Parse(gems(game));
				game.run("click WidgetScrollableQuest.on_skip_click @00", "wait 0.5");
				Assert.Equal(before - 10, double.Parse(gems(game)));
				screen = game.run("click WidgetScrollableQuest.on_claim_click @00", "wait 3", "show");
			}
			Assert.Contains("m_label_quest_points: 30/30", screen);
			// A quest's reward may be gems (its tier's table is random): spend them, so the refresh finds too few.
			game.run("click PlayerResourceManager.remove_amount CurrencyPremium " + gems(game) + " Debug");

			// The emptied standard slot offers a refresh for 15 gems: refused without them, paid with them.
			Assert.Contains("[PopupNotEnoughCurrencyPremium]", game.run("click WidgetScrollableQuestRefresh.on_skip_click", "wait 0.5", "show"));
			game.run("click PopupNotEnoughCurrencyPremium.on_dismiss_click", "wait 0.5");
			grant(game, "CurrencyPremium", 15);
			screen = game.run("click WidgetScrollableQuestRefresh.on_skip_click", "wait 1", "show");
			Assert.Equal("0", gems(game));
			Assert.Contains("ScrollView/Grid/00/m_label_progress: 0/", screen);
			Assert.DoesNotContain("ScrollView/Grid/01/", screen);

			// The crate's info lists the chances of its rewards.
			Assert.Contains("m_widget_probability/L0: ", game.run("click ScreenQuests.on_probability_click", "show"));
			// 30 quest points open the crate (its reward type fixed by the debug tools' override: the draw may be an advisor);
			// the first daily reward is ready at once and adds 100 points.
			game.set_static("Tycoon", "RewardManager", "DebugPlayerResourceType", game.call_static("Tycoon", "PlayerResourceManager", "get_player_resource_type", "CrateKey"));
			screen = game.run("click ScreenQuests.on_collect_click", "wait 1", "show");
			Assert.Contains("[PopupReward]", screen);
			game.run("click PopupReward.on_claim_click", "wait 1");
			Assert.Contains("m_label_quest_points: 10/30", game.run("show"));
			game.run("click WidgetQuestRewardDaily.on_collect_click @Reward00", "wait 1", "click PopupReward.on_claim_click", "wait 2");
			Assert.Contains("m_label_quest_points: 30/30", game.run("show"));
			Assert.Equal("110", game.run("click PlayerResourceManager.get_amount QuestPoint").Trim());
		}
	}

	[Fact]
	public void an_achievement_completes_from_taps_and_its_claim_pays_gems()
	{
		using (GameRun game = start())
		{
			game.run(Enumerable.Repeat("click WidgetMapSocket.on_click @K0/S0", 100).ToArray());
			string screen = game.run("click HUDTop.on_menu_click", "wait 0.5", "click ScreenMenu.on_achievements_click", "wait 1.5", "show");
			Assert.Contains("ScrollView/Grid/R00/m_label_progress: 100/100", screen);

			// An achievement short of its goal pays nothing; the reached tier pays its 5 gems and the next tier shows.
			game.run("click WidgetScrollableAchievement.on_click @R01", "wait 0.5");
			Assert.Equal("10", gems(game));
			screen = game.run("click WidgetScrollableAchievement.on_click @R00", "wait 1", "show");
			Assert.Equal("15", gems(game));
			Assert.Contains("ScrollView/Grid/R00/m_label_progress: 100/500", screen);
		}
	}
}
