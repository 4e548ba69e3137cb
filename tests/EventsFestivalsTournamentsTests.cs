using System;
using System.IO;
using Xunit;

public class EventsFestivalsTournamentsTests
{
	// Marks the tutorials done (the debug menu's skip, which also turns saving on), then buys the first five franchises and a house: player level 5.
	static readonly string[] FIVE_FRANCHISES =
	{
		"click TutorialManager.debug_toggle_all_tutorials true",
		"click PlayerResourceManager.add_amount CurrencySoftA 2963000 Debug",
		"click WidgetMapBuildingInfo.on_for_sale_click #0", "click WidgetMapBuildingInfo.on_for_sale_click #1",
		"click WidgetMapBuildingInfo.on_for_sale_click #2", "click WidgetMapBuildingInfo.on_for_sale_click #3",
		"click WidgetMapBuildingInfo.on_for_sale_click #4", "click WidgetMapBuildingInfo.on_for_sale_click #5",
	};

	// A new save folder holding A/B overrides (the game's own override file), e.g. short balance timers.
	static string save_with(string overrides)
	{
		string dir = Path.Combine(Path.GetTempPath(), "tycoon-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		File.WriteAllText(Path.Combine(dir, "ABVariableOverrides.txt"), overrides);
		return dir;
	}

	[Fact]
	public void lucky_events_spawn_over_time_and_pay_when_claimed()
	{
		using (GameRun game = new GameRun(save_with("LuckyEvents.CooldownTiers=2 2\n")))
		{
			game.run(FIVE_FRANCHISES);
			string popup = game.run("click ToastLuckyEvent.on_click", "show");
			Assert.Contains("m_label_event_value: $120", popup);
			Assert.Equal("120\n", game.run("click PopupLuckyEvent.on_accept_click", "click PlayerResourceManager.get_amount_daily_lucky_event CurrencySoftA"));
			// The next one comes after the cooldown: a timed income multiplier, which runs once accepted.
			Assert.Equal("MaturationIncome\n", game.run("wait 3", "click LuckyEventManager.get_PendingLuckyEventType"));
			Assert.Contains("[PopupLuckyEvent]", game.run("click ToastLuckyEvent.on_click", "show"));
			Assert.Equal("MaturationIncome\n", game.run("click PopupLuckyEvent.on_accept_click", "click LuckyEventManager.get_CurrentLuckyEventType"));
		}
	}

	[Fact]
	public void the_daily_gift_pays_by_day_on_coming_back()
	{
		string dir;
		using (GameRun game = new GameRun())
		{
			game.run("click TutorialManager.debug_toggle_all_tutorials true", "click AdvisorGacha.debug_award_random Earth Bronze 1", "wait 1");
			dir = game.DataDir;
		}
		using (GameRun game = new GameRun(dir))
		{
			Assert.Contains("[PopupDailyGift]", game.run("show"));
			Assert.Contains("m_widget_token/m_label_amount: 1", game.run("click PopupDailyGift.on_collect_click", "wait 4", "show"));
			// Day one's gift paid; the next waits for the next day.
			Assert.Equal("1\n1\nFalse\n", game.run("click PopupReward.on_claim_click", "click PlayerResourceManager.get_amount TokenGachaBronze",
				"click DailyGiftManager.get_CurrentDay", "click DailyGiftManager.get_IsAvailable"));
		}
		// A player whose clock is flagged gets the gift too once its timer has run out.
		using (GameRun game = new GameRun(save_with("Time.CheatCount=0\n")))
		{
			Assert.Equal("True\nTrue\n", game.run("click TutorialManager.debug_toggle_all_tutorials true", "click AdvisorGacha.debug_award_random Earth Bronze 1",
				"click Main.debug_set_session 2", "click Main.get_IsTimeCheater", "click DailyGiftManager.get_IsAvailable"));
		}
	}

	[Fact]
	public void the_fortune_wheel_spins_a_video_token_into_a_reward_of_its_table()
	{
		using (GameRun game = new GameRun())
		{
			game.run("click TutorialManager.debug_toggle_all_tutorials true", "click AdvisorGacha.debug_award_random Earth Bronze 1", "click Main.debug_set_session 2",
				"click HUDTop.on_menu_click", "wait 1", "click ScreenMenu.on_fortune_wheel_click", "wait 2");
			// No token, no spin; the info button shows the odds.
			Assert.Equal("-1\n", game.run("click ScreenFortuneWheel.on_spin_click", "click FortuneWheelManager.get_IndexOfReward", "click ScreenFortuneWheel.on_probability_click"));
			Assert.Contains("m_label_description: 1 Fortune Wheel Tokens", game.run("click ScreenFortuneWheel.on_watch_video_click", "wait 3", "show"));
			string wheel = game.run("click PopupReward.on_claim_click", "wait 1", "show");
			Assert.Contains("m_widget_player_resource_token/m_label: 1", wheel);
			Assert.Contains("m_display_radial_layout/R04/m_widget/m_label_amount: 1 Gacha Bronze Token", wheel);
			// The first spin lands on the preset reward's slot and pays it for the token.
			Assert.Equal("4\n0\n1\n", game.run("click ScreenFortuneWheel.on_spin_click", "wait 8", "click FortuneWheelManager.get_IndexOfReward",
				"click PlayerResourceManager.get_amount TokenFortuneWheel", "click PlayerResourceManager.get_amount TokenGachaBronze"));
			Assert.Contains("m_widget_player_resource/m_label: 1\n", game.run("show"));
			// A second token spins again: the next preset reward's slot.
			Assert.Equal("2\n0\n", game.run("click PlayerResourceManager.add_amount TokenFortuneWheel 1 Debug", "click ScreenFortuneWheel.on_spin_click", "wait 8",
				"click FortuneWheelManager.get_IndexOfReward", "click PlayerResourceManager.get_amount TokenFortuneWheel"));
		}
	}

	[Fact]
	public void the_vip_video_raises_the_vip_level()
	{
		using (GameRun game = new GameRun(save_with("LuckyEvents.LuckyEventsEnabled=false\nVideo.VIP.EnableVideo=true\nVideo.VIP.ToastTimeOff=1\n")))
		{
			game.run(FIVE_FRANCHISES);
			Assert.Contains("[PopupVideoVIP]", game.run("wait 6", "click ToastVIPVideo.on_click", "wait 1", "show"));
			string screen = game.run("click PopupVideoVIP.on_watch_video_click", "wait 2", "click PopupVideoVIP.on_claim_click", "wait 4", "show");
			Assert.Contains("[ScreenVIP]", screen);
			Assert.Contains("m_label_points: 10/350", screen);
			Assert.Contains("Gems +10% / Gold Bars +10% / 1 Crate Key a day / Offline income +50% / Each lucky event lasts 10 seconds longer\n", screen);
			// With VIP time running (in hours), the $0.99 pack of 100 gems gives level 1's 10% more.
			Assert.Contains("002/P0/m_label_amount_vip: 110 Gems\n", game.run("click PlayerResourceManager.add_amount VIPTime 1 Debug", "click ScreenVIP.on_currency_premium_click", "wait 1", "show"));
			// 340 more points reach level 2.
			Assert.Equal("1\n2\n", game.run("click VIPManager.get_Level", "click PlayerResourceManager.add_amount VIP 340 Debug", "click VIPManager.get_Level"));
		}
	}

	[Fact]
	public void a_festival_starts_its_objectives_progress_and_its_crates_open()
	{
		string dir = save_with("Festivals.Kingdom.FinalFestival=CapitalistHill\nFestivals.VideoProductsAvailable=true\nLuckyEvents.LuckyEventsEnabled=false\n");
		// The kingdom festival of Moto City starts on the next session once its kingdom is open (the house of #4) and an Earth advisor is unlocked.
		using (GameRun game = new GameRun(dir))
		{
			game.run(FIVE_FRANCHISES);
			game.run("click AdvisorGacha.debug_award_random Earth Bronze 1", "wait 1");
		}
		// The engine's log (standard error) would tell a counter pulled forward under itself.
		TextWriter error = Console.Error;
		StringWriter log = new StringWriter();
		Console.SetError(log);
		try
		{
			using (GameRun game = new GameRun(dir))
			{
				game.run("click PopupOfflineIncome.on_collect_click", "wait 2", "click PopupNewContent.on_dismiss_click", "wait 2", "click PopupDailyGift.on_collect_click", "wait 4",
					"click PopupReward.on_claim_click", "wait 2", "click PopupFestivalState.on_dismiss_click", "wait 4");
				Assert.Equal("Active\nMotoCity\n", game.run("click FestivalManager.get_FeatureState", "click FestivalManager.get_ActiveFestival"));
				Assert.Contains("[ScreenFestivalLauncher]", game.run("click ToastFestivalTimer.on_click", "wait 2", "show"));
				string objectives = game.run("click ScreenFestivalLauncher.on_festival_objectives_click", "wait 3", "show");
				Assert.Contains("ScrollView/Grid/R00/Subs/Sub/m_label_progress: 10/25", objectives);
				// The festival video pays festival currency: the first sub-objective and then its objective are complete and pay.
				game.run("click ScreenFestivalObjectives.on_watch_video_click", "wait 3", "click PopupReward.on_claim_click", "wait 2");
				// The row shows the claim in the very frame its key is paid, not on a later refresh.
				object key = game.call_static("Tycoon", "PlayerResourceManager", "get_player_resource_type", "CrateKey");
				game.run("click WidgetFestivalSubObjective.on_claim_click @R00/Subs/Sub");
				for (int frames = 0; frames < 1000 && (double)game.call_static("Tycoon", "PlayerResourceManager", "get_amount", key) == 0d; frames++)
				{
					game.run("wait 0");
				}
				dynamic claimed = game.call_static("Stubs", "UnityEngine.GameObject", "Find", "m_display_claimed");
				Assert.Equal("Sub", (string)claimed?.transform.parent.name);
				Assert.Equal("1\n", game.run("wait 3", "click PlayerResourceManager.get_amount CrateKey"));
				Assert.Contains("ScrollView/Grid/R00/m_label_progress: 1/1", game.run("show"));
				string gems = game.run("click PlayerResourceManager.get_amount CurrencyPremium");
				game.run("click WidgetScrollableFestivalObjective.on_claim_click @R00", "wait 3", "click PopupReward.on_claim_click", "wait 2");
				Assert.Equal(double.Parse(gems) + 10 + "\n", game.run("click PlayerResourceManager.get_amount CurrencyPremium"));
				// A crate is bought with festival currency and opens into its reward.
				Assert.Contains("[PopupReward]", game.run("click ScreenFestivalObjectives.on_festival_launcher_click", "wait 2", "click ScreenFestivalLauncher.on_festival_crates_click", "wait 2",
					"click WidgetProductFestivalCrate.on_purchase_click @W0", "wait 4", "show"));
				Assert.Equal("10\n", game.run("click Statistics.get_num_spent CurrencyFestivalMotoCity"));
				// The crates popup's currency video pays its 10.
				string coins = game.run("click PopupReward.on_claim_click", "wait 2", "click PlayerResourceManager.get_amount CurrencyFestivalMotoCity");
				Assert.Equal(double.Parse(coins) + 10 + "\n", game.run("click WidgetProductFestivalVideo.on_purchase_click @W3", "wait 3", "click PlayerResourceManager.get_amount CurrencyFestivalMotoCity"));
			}
		}
		finally
		{
			Console.SetError(error);
		}
		Assert.DoesNotContain("Cannot set the parent", log.ToString());
	}

	[Fact]
	public void tournament_emulation_starts_on_a_game_whose_tournament_is_not_set_up()
	{
		// A new player's tournament is locked: the emulator still takes the definition of its lineage.
		using (GameRun game = DeveloperToolsTests.debug_build())
		{
			Assert.Equal("Earth\n", game.run("click TournamentManager.debug_toggle_emulation true", "click TournamentManager.get_ActiveLineage"));
		}
	}

	[Fact]
	public void a_tournament_is_joined_its_contestants_ranked_and_its_reward_claimed()
	{
		string dir = save_with("Tournaments.Days=Sunday|Monday|Tuesday|Wednesday|Thursday|Friday|Saturday\nLuckyEvents.LuckyEventsEnabled=false\n");
		// Tournaments open from level 16, two prestiges and an Earth advisor, on a later session.
		using (GameRun game = new GameRun(dir))
		{
			game.run("click TutorialManager.debug_toggle_all_tutorials true", "click AdvisorGacha.debug_award_random Earth Bronze 1", "click PlayerManager.debug_set_level 16",
				"click PlayerManager.debug_prestige 1", "wait 2", "click PlayerManager.debug_prestige 1", "wait 2");
		}
		// A debug build emulates the tournament's contestants; its content comes as an asset bundle.
		using (GameRun game = DeveloperToolsTests.debug_build(dir))
		{
			game.run("click PopupDailyGift.on_collect_click", "wait 4", "click PopupReward.on_claim_click", "wait 1", "click TournamentManager.debug_toggle_emulation true", "wait 8",
				"click ToastAssetBundle.on_click", "wait 1", "click PopupAssetBundle.on_confirm_click", "wait 3", "click TournamentManager.debug_set_seconds_remaining 1", "wait 3");
			Assert.Equal("Active\n", game.run("click TournamentManager.get_FeatureState"));
			Assert.Contains("[ScreenTournamentLauncher]", game.run("wait 12", "click ToastTournamentTimer.on_click", "wait 2", "show"));
			// Joining takes a name and a prestige.
			game.run("click ScreenTournamentLauncher.on_enroll_click", "wait 2", "click PopupTournamentLogin.on_guest_click", "wait 2", "click PopupTournamentUserName.on_confirm_click", "wait 2",
				"click PopupTournamentPrestige.on_confirm_click", "wait 2", "click PopupPrestigeConfirmation.on_claim_and_reset", "wait 6");
			Assert.Equal("True\n", game.run("click TournamentManager.get_IsEnrolled"));
			Assert.Contains("m_label_leauge: Bronze I", game.run("click ScreenPrestige.on_dismiss_click", "wait 4", "show"));
			string board = game.run("click PopupTournamentState.on_dismiss_click", "wait 12", "click ToastTournamentTimer.on_click", "wait 3", "show");
			Assert.Contains("League/m_label: Bronze I", board);
			Assert.Contains("Global/C4/m_label_percentile: ", board);
			// Scoring, then the results: the reward of the player's percentile is claimed.
			game.run("click TournamentManager.debug_set_seconds_remaining 1", "wait 3", "click TournamentManager.debug_set_seconds_remaining 1", "wait 4");
			string gems = game.run("click PlayerResourceManager.get_amount CurrencyPremium");
			Assert.Contains("RewardCurrent/W0/m_widget/m_label_amount: 5 Gems", game.run("click PopupTournamentState.on_claim_click", "wait 3", "show"));
			game.run("click WidgetTournamentReward.on_claim_click @RewardCurrent", "wait 4");
			Assert.Equal("True\n" + (double.Parse(gems) + 5) + "\n", game.run("click TournamentManager.get_IsRewardClaimed", "click PlayerResourceManager.get_amount CurrencyPremium"));
		}
		// Outside a debug build, the server's tournament of the day is joined; a later run finds the player on that server (its standing, TopOne of one, comes from there).
		using (GameRun game = new GameRun(dir))
		{
			game.run("wait 1", "click ToastTournamentTimer.on_click", "wait 1", "click ScreenTournamentLauncher.on_enroll_click", "wait 1", "click PopupTournamentLogin.on_guest_click", "wait 1",
				"click PopupTournamentUserName.on_confirm_click", "wait 1", "click PopupTournamentPrestige.on_confirm_click", "wait 1", "click PopupPrestigeConfirmation.on_claim_and_reset", "wait 6");
			Assert.Equal("True\nTopHundred\n", game.run("click TournamentManager.get_IsEnrolled", "click TournamentManager.get_CurrentPercentile"));
		}
		using (GameRun game = new GameRun(dir))
		{
			Assert.Equal("True\nTopOne\n", game.run("wait 2", "click TournamentManager.get_IsEnrolled", "click TournamentManager.get_CurrentPercentile"));
		}
	}
}
