/*
 * End-to-end tests that drive a `GameRun` through text commands: `click Type.method args`, `wait
 * seconds`, `pause`/`resume`, and `show`, which prints the screen as bracketed popup names and
 * `path: text` label lines. Assertions read that text, or static fields of the game and of the
 * stub assemblies through `get_static`, `set_static` and `call_static`. Persistence tests close
 * one run and start another on the same data directory, so the second run only sees what reached
 * disk. `start_with_overrides` writes an overrides file into a fresh directory before the game
 * starts. `walk_first_tutorials` is also called by the other test class, which uses the screen it
 * returns.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

public class TutorialsSettingsSavingTests
{
	// The line of the screen that shows the label.
	static string line(string screen, string label)
	{
		// `First` throws if no line contains the label, and a short label matches the first of
		// several buildings, so callers pass a full widget path.
		return screen.Split('\n').First(l => l.Contains(label));
	}

	static string save_file(string dir)
	{
		return Path.Combine(dir, "TycoonSave.sav");
	}

	// The first-time steps up to the first franchise at level 10 (TutorialFranchise02), after which the game saves.
	internal static string walk_first_tutorials(GameRun game)
	{
		// The same command sequence the step-by-step test below checks, without its assertions, so
		// other tests can reach the saving state quickly.
		game.run("click TutorialFranchise00.on_dismiss_click", "wait 1");
		// Five taps, matching the 5 the tap-house label asks for in the step-by-step test.
		game.run(Enumerable.Repeat("click TutorialHouseTap00.on_socket_click", 5).ToArray());
		// The 20-second wait lets income build up, so the nine upgrades that follow can be paid
		// for.
		game.run("wait 1", "click TutorialFranchise01.on_socket_click", "wait 20");
		// Nine releases on the first building widget take the franchise from level 1 to level 10,
		// where the TutorialFranchise02 step ends.
		game.run(Enumerable.Repeat("click WidgetMapBuildingInfo.on_release #0", 9).ToArray());
		// The short wait lets the next tutorial popup appear before the screen is captured for the
		// caller.
		return game.run("wait 2", "show");
	}

	[Fact]
	public void a_new_game_walks_its_first_tutorials_step_by_step()
	{
		// Each step is checked by the bracketed popup name in the `show` output before the next
		// step is clicked.
		using (GameRun game = new GameRun())
		{
			Assert.Contains("[TutorialFranchise00]", game.run("show"));
			game.run("click TutorialFranchise00.on_dismiss_click", "wait 1");
			string screen = game.run("show");
			Assert.Contains("[TutorialHouseTap00]", screen);
			Assert.Contains("5", line(screen, "m_label_tap_house"));
			game.run(Enumerable.Repeat("click TutorialHouseTap00.on_socket_click", 5).ToArray());
			Assert.Contains("[TutorialFranchise01]", game.run("wait 1", "show"));
			game.run("click TutorialFranchise01.on_socket_click");
			Assert.Contains("[TutorialFranchise02]", game.run("show"));
			game.run("wait 20");
			// These nine upgrades end TutorialFranchise02, which is checked by its popup being
			// gone and TutorialMilestone00 being shown.
			game.run(Enumerable.Repeat("click WidgetMapBuildingInfo.on_release #0", 9).ToArray());
			screen = game.run("wait 2", "show");
			Assert.Contains("[TutorialMilestone00]", screen);
			Assert.DoesNotContain("[TutorialFranchise02]", screen);
		}
	}

	[Fact]
	public void the_game_saves_encrypted_on_pause_interval_and_quit_and_loads_it_back()
	{
		string dir;
		using (GameRun game = new GameRun())
		{
			dir = game.DataDir;
			// Nothing is saved until the first-time steps are through TutorialFranchise02.
			game.run("pause", "resume");
			Assert.False(File.Exists(save_file(dir)));
			walk_first_tutorials(game);
			// A name with a letter outside ASCII is saved as written.
			game.run("click PlayerManager.set_user_name Zoë", "pause", "resume");
			byte[] bytes = File.ReadAllBytes(save_file(dir));
			Assert.Equal(1, bytes[8]);
			// The plain key prefix must not appear in an ASCII view of the bytes, so the contents
			// are not stored as readable text.
			Assert.DoesNotContain("TutorialManager::", Encoding.ASCII.GetString(bytes));
			// A change is saved within the 30 s interval, without a pause or quit.
			game.run("click TutorialMilestone00.on_socket_click", "wait 32");
			Directory.CreateDirectory(dir + "-interval");
			// Copying the save at this point keeps the state the interval timer wrote, before any
			// later change.
			File.Copy(save_file(dir), save_file(dir + "-interval"));
			// This last upgrade comes after the copy, so it can only reach the original directory
			// through the save on dispose.
			game.run("click WidgetMapBuildingInfo.on_release #0");
		}
		const string LEVEL = "K0/S1/m_widget_anchor/WidgetMapBuildingInfo/m_label_level";
		using (GameRun game = new GameRun(dir + "-interval"))
		{
			// The copied save shows level 11, and the original shows 12 below; the difference of
			// one is the upgrade made after the copy.
			Assert.EndsWith(": 11", line(game.run("show"), LEVEL));
		}
		using (GameRun game = new GameRun(dir))
		{
			string screen = game.run("show");
			Assert.DoesNotContain("[TutorialFranchise00]", screen);
			Assert.EndsWith(": 12", line(screen, LEVEL));
			// The non-ASCII user name must come back unchanged after saving and loading.
			Assert.Equal("Zoë", game.get_static("Tycoon", "PlayerManager", "UserName"));
		}
	}

	static GameRun start_with_overrides(params string[] lines)
	{
		// A new GUID directory per call keeps the runs from sharing save files; the caller owns
		// and disposes the returned run.
		string dir = Path.Combine(Path.GetTempPath(), "tycoon-test-" + System.Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		// The file is written before the `GameRun` is constructed, so each `key=value` line is in
		// place when the game starts.
		File.WriteAllLines(Path.Combine(dir, "ABVariableOverrides.txt"), lines);
		return new GameRun(dir);
	}

	[Fact]
	public void settings_toggle_stats_show_and_the_quit_popup_quits()
	{
		using (GameRun game = new GameRun())
		{
			game.run("click HUDTop.on_menu_click", "wait 1", "click ScreenMenu.on_settings_click", "wait 1");
			Assert.Contains("m_label_version_number: 2.34 (0)", game.run("show"));
			// Each settings link is checked against the URL the application stub recorded last, so
			// the links are clicked and checked one at a time.
			foreach (var (link, url) in new[] { ("privacy", "privacy"), ("terms_of_service", "terms"), ("tips_hints", "tips") })
			{
				game.run("click ScreenSettings.on_" + link + "_click");
				Assert.Equal("https://studio.example/" + url, game.get_static("Stubs", "UnityEngine.Application", "LastOpenedURL"));
			}
			// Each click toggles one setting once, leaving music and sound effects muted and
			// notifications off.
			game.run("click ScreenSettings.on_music_click", "click ScreenSettings.on_sfx_click", "click ScreenSettings.on_notifications_click");
			Assert.Equal(true, game.get_static("Tycoon", "SoundManager", "MuteMusic"));
			Assert.Equal(true, game.get_static("Tycoon", "SoundManager", "MuteSFX"));
			Assert.Equal(false, game.get_static("Tycoon", "Main", "NotificationsOn"));
			// Switching the number format redraws the HUD's currency and income at once, in the new format.
			game.run("click PlayerResourceManager.add_amount CurrencySoftA 1234567 Debug", "click ScreenSettings.on_number_format_click", "wait 1");
			string hud = game.run("show");
			Assert.Contains("CurrencySoft/m_label: $1.23457e6", hud);
			// Income shows zero because no franchise has been bought in this run.
			Assert.Contains("m_label_income_per_second: $0.00000/s", hud);
			game.run("click ScreenSettings.on_dismiss_click", "wait 1", "click HUDTop.on_menu_click", "wait 1", "click ScreenMenu.on_achievements_click", "wait 1", "click ScreenAchievements.on_stats_click", "wait 1");
			// A new game with no purchases already counts one house.
			Assert.Contains("m_label_num_houses_purchased: 1", game.run("show"));
			game.run("click ScreenStats.on_dismiss_click", "wait 1", "click HUDTop.on_menu_click", "wait 1", "click ScreenMenu.on_quit_click", "wait 1");
			Assert.Contains("[PopupQuitGame]", game.run("show"));
			game.run("click PopupQuitGame.on_quit_game_click", "wait 1");
			// The quit is seen as a flag on the application stub, so the test process keeps
			// running.
			Assert.Equal(true, game.get_static("Stubs", "UnityEngine.Application", "QuitRequested"));
		}
	}

	[Fact]
	public void feedback_needs_internet_and_without_a_mail_sender_opens_the_mail_link()
	{
		using (GameRun game = new GameRun())
		{
			game.run("click HUDTop.on_menu_click", "wait 1", "click ScreenMenu.on_settings_click", "wait 1");
			// The device loses its connection, then gets it back.
			System.Type reachability = game.get_static("Stubs", "UnityEngine.Application", "internetReachability").GetType();
			game.set_static("Stubs", "UnityEngine.Application", "internetReachability", System.Enum.Parse(reachability, "NotReachable"));
			game.run("click ScreenSettings.on_feedback_click", "wait 1");
			Assert.Contains("[PopupNoInternet]", game.run("show"));
			game.run("click PopupNoInternet.on_dismiss_click", "wait 1");
			game.set_static("Stubs", "UnityEngine.Application", "internetReachability", System.Enum.Parse(reachability, "ReachableViaLocalAreaNetwork"));
			game.run("click ScreenSettings.on_feedback_click", "wait 1");
			// With the connection back and no mail sender configured, the feedback button opens a
			// mail link instead of the feedback screen.
			Assert.Equal("mailto:support@studio.example", game.get_static("Stubs", "UnityEngine.Application", "LastOpenedURL"));
		}
	}

	[Fact]
	public void a_returning_player_told_of_an_update_is_sent_to_the_store()
	{
		string dir;
		using (GameRun game = start_with_overrides("IsUpdateAvailable=true"))
		{
			dir = game.DataDir;
			// The first run sets up a returning player, with tutorials done, level 9 and all
			// advisors unlocked, and saves it on dispose.
			game.run("click TutorialManager.debug_toggle_all_tutorials True", "wait 1", "click PlayerManager.debug_set_level 9", "click AdvisorManager.debug_unlock_all");
		}
		using (GameRun game = new GameRun(dir))
		{
			// The daily gift popup comes first on return and has to be dismissed before the update
			// popup is shown.
			game.run("wait 2", "click PopupDailyGift.on_dismiss_click", "wait 2");
			Assert.Contains("[PopupVersionUpdate]", game.run("show"));
			game.run("click PopupVersionUpdate.on_confirm_click");
			// The expected URL is the game's own market address, read as a static, not a literal.
			Assert.Equal(game.get_static("Tycoon", "Main", "WebAddressMarket"), game.get_static("Stubs", "UnityEngine.Application", "LastOpenedURL"));
		}
	}

	[Fact]
	public void the_rate_us_interstitial_sends_a_rating_player_to_the_store()
	{
		// These overrides allow the rate-us popup as an interstitial, with no session or level
		// requirement.
		using (GameRun game = start_with_overrides("Interstitials.WhiteList.ShowMap=PopupRateUs", "RateUs.SessionRequirement=0", "Interstitials.InternalUnlockLevel=0"))
		{
			// Opening and closing the menu gives the interstitial a chance to appear during the
			// four-second wait that follows.
			game.run("click TutorialManager.debug_toggle_all_tutorials True", "wait 6", "click HUDTop.on_menu_click", "wait 1", "click ScreenMenu.on_dismiss_click", "wait 4");
			Assert.Contains("[PopupRateUs]", game.run("show"));
			game.run("click PopupRateUs.on_rate_us_click", "wait 1");
			Assert.DoesNotContain("[PopupRateUs]", game.run("show"));
			Assert.Equal(game.get_static("Tycoon", "Main", "WebAddressMarket"), game.get_static("Stubs", "UnityEngine.Application", "LastOpenedURL"));
		}
	}

	[Fact]
	public void a_file_override_replaces_an_ab_variable_default()
	{
		using (GameRun game = start_with_overrides("GameBalance.EarthBusiness1InitialCost=8"))
		{
			// The overridden initial cost of 8 appears as the building's `$8` sale cost on the
			// first screen.
			Assert.EndsWith("$8", line(game.run("show"), "K0/S1/m_widget_anchor/WidgetMapBuildingInfo/m_label_sale_cost"));
		}
	}

	[Fact]
	public void metrics_events_reach_the_analytics_services()
	{
		using (GameRun game = new GameRun())
		{
			game.run("click TutorialFranchise00.on_dismiss_click", "wait 1");
			const string EVENT = "Gameplay|Funnels|Tutorial|TutorialHouseTap00";
			// Two of the stubs store event objects, so each is turned into a string and the first
			// one holding the funnel name is taken; `First` throws if none matches.
			Assert.Contains(EVENT, ((IEnumerable)game.get_static("Stubs", "Flurry", "Events")).Cast<object>().Select(e => e.ToString()).First(e => e.Contains(EVENT)));
			Assert.Contains(EVENT, ((IEnumerable)game.get_static("Stubs", "FirebaseAnalytics", "Events")).Cast<object>().Select(e => e.ToString()).First(e => e.Contains(EVENT)));
			// This stub stores plain strings, so it is searched directly.
			Assert.Contains(EVENT, (IEnumerable<string>)game.get_static("Stubs", "AppsFlyer", "Events"));
		}
	}

	[Fact]
	public void the_feedback_screen_checks_its_fields_and_reports_a_failed_send()
	{
		// Sender settings are provided, so the screen goes on to attempt a real send.
		using (GameRun game = start_with_overrides("Feedback.SenderPassword=secret", "Feedback.SenderUserName=game", "Feedback.SenderPort=2525"))
		{
			game.run("click HUDTop.on_menu_click", "wait 1", "click ScreenMenu.on_settings_click", "wait 1", "click ScreenSettings.on_feedback_click", "wait 1");
			Assert.Contains("[ScreenSendFeedback]", game.run("show"));
			// Sending with empty fields is refused with a generic message popup.
			game.run("click ScreenSendFeedback.on_send_click", "wait 1");
			Assert.Contains("[PopupGenericMessage]", game.run("show"));
			game.run("click PopupGenericMessage.on_dismiss_click", "wait 1", "click UIInput.set_value @m_input_body Hello", "click UIInput.set_value @m_input_subject Hi");
			game.run("click UIInput.set_value @m_input_email player@mail.example", "click ScreenSendFeedback.on_send_click", "wait 4");
			// No mail server answers on this machine: the send is counted as failed.
			Assert.Equal(1, game.get_static("Tycoon", "ScreenSendFeedback", "s_fail_count"));
			Assert.Equal(1, game.get_static("Tycoon", "ScreenSendFeedback", "NumEmailSent"));
			// The share save file is written even though the send failed.
			Assert.True(File.Exists(Path.Combine(game.DataDir, "TycoonShare.sav")));
		}
	}

	[Fact]
	public void a_configured_festival_downloads_its_asset_bundle_from_the_content_server()
	{
		// These dates put the festival between its active and concluding dates for any run date in
		// between, and a level requirement of 0 lets a new game qualify.
		using (GameRun game = start_with_overrides("Festivals.FestivalType=Summer", "Festivals.DatePreview=2020-01-01", "Festivals.DateActive=2020-01-02",
		                                           "Festivals.DateConcluding=2099-01-01", "Festivals.DateEnd=2099-01-02", "Festivals.LevelRequirement=0"))
		{
			game.run("wait 1");
			Assert.Contains("bundles/festival_summer", (IEnumerable<string>)game.get_static("Stubs", "ContentServer", "Requests"));
			// The bundle must be both requested from the content server stub and stored under the
			// AssetBundles folder.
			Assert.True(File.Exists(Path.Combine(game.DataDir, "AssetBundles", "festival_summer")));
		}
	}

	[Fact]
	public void the_retention_tree_pulls_the_lever_its_question_decides()
	{
		// In the tree, `|` separates lines; the question asks whether the Earth tap count is at
		// most 0.
		using (GameRun game = start_with_overrides("DecisionTrees.Level10.Tree=if StatisticType.Taps,LineageType.Earth<=0:|return 'LuckyEventType.CurrencyPremium,5'|else:|return 'LuckyEventType.CurrencySoft,100'"))
		{
			// One house tap, then level 10, which runs the Level10 tree during the wait.
			game.run("click TutorialFranchise00.on_dismiss_click", "wait 1", "click TutorialHouseTap00.on_socket_click", "click PlayerManager.debug_set_level 10", "wait 6");
			// One house tap is more than the question's 0 taps, so the tree takes its else branch.
			const string LEVER = "RetentionTreeLever::RetentionTreeLever::1X1Y:LuckyEventType:";
			// `get_bool` defaults to false, so only the lever the else branch chose reads true:
			// one tap is not at most 0, which leads to CurrencySoft with 100.
			Assert.Equal(true, game.call_static("Tycoon", "SaveSystem", "get_bool", LEVER + "CurrencySoft:100", false));
			Assert.Equal(false, game.call_static("Tycoon", "SaveSystem", "get_bool", LEVER + "CurrencyPremium:5", false));
		}
	}
}
