using System;
using System.IO;
using Xunit;

public class DeveloperToolsTests
{
	// A development build: the setting the start reads (TYCOON_DEBUG_BUILD), for this game only.
	public static GameRun debug_build(string data_dir = null, Action<GameRun> before_start = null)
	{
		Environment.SetEnvironmentVariable("TYCOON_DEBUG_BUILD", "1");
		try
		{
			return new GameRun(data_dir, before_start);
		}
		finally
		{
			Environment.SetEnvironmentVariable("TYCOON_DEBUG_BUILD", null);
		}
	}

	[Fact]
	public void the_debug_menu_opens_in_a_debug_build_and_its_actions_act()
	{
		string dir;
		using (GameRun game = debug_build())
		{
			dir = game.DataDir;
			// Tutorials marked done (saving on), then a pause saves.
			game.run("click TutorialManager.debug_toggle_all_tutorials true", "pause", "resume");
			// A game with progress refuses the unit test suite (each of its tests wipes the save).
			game.run("click UnitTestManager.enter_test_suite");
			Assert.False((bool)game.get_static("Tycoon", "UnitTestManager", "IsTestSuiteEnabled"));
			// A debug build shows the menu's debug button, which opens the debug menu.
			Assert.Equal("", game.run("click HUDTop.on_menu_click", "wait 1", "click UIButton.OnClick @m_button_debug"));
			Assert.Equal("True\n", game.run("click ScreenMenu.on_debug_click", "click DebugMenu.get_IsOpen"));
			// Each step down or up selects the next entry and runs it: soft currency, then premium currency.
			string screen = game.run("click DebugMenu.on_down_click", "click DebugMenu.on_up_click", "wait 1", "show");
			Assert.Contains("CurrencySoft/m_label: $1 Million", screen);
			Assert.Contains("CurrencyPremium/m_label: 1,010", screen);
			// Down past soft currency and a separator: an hour on, then the next session.
			DateTime date = (DateTime)game.get_static("Tycoon", "Main", "Date");
			game.run("click DebugMenu.on_down_click", "click DebugMenu.on_down_click", "click DebugMenu.on_down_click");
			Assert.True((DateTime)game.get_static("Tycoon", "Main", "Date") >= date.AddHours(1));
			game.run("click DebugMenu.on_down_click");
			Assert.Equal(2, (int)game.get_static("Tycoon", "Main", "Session"));
			// The data wipe deletes the save and quits.
			Assert.True(File.Exists(Path.Combine(dir, "TycoonSave.sav")));
			game.run("click DebugMenu.on_down_click", "click DebugMenu.on_down_click", "wait 1");
			Assert.False(File.Exists(Path.Combine(dir, "TycoonSave.sav")));
		}
		using (GameRun game = new GameRun(dir))
		{
			Assert.Contains("[TutorialFranchise00]", game.run("show"));
			// Not a debug build: the menu hides its debug button, and no debug menu can be made.
			Assert.Contains("[ScreenMenu]", game.run("click TutorialManager.debug_toggle_all_tutorials true", "click HUDTop.on_menu_click", "wait 1", "show"));
			Assert.Equal("no active UIButton\n", game.run("click UIButton.OnClick @m_button_debug"));
			Assert.Null(game.get_static("Tycoon", "UIManager", "DebugMenu"));
		}
	}

	// A developer device (a debug build) with the functional tests switched on in the A/B override file starts them with the game.
	static void functional_tests_on(GameRun game)
	{
		Directory.CreateDirectory(game.DataDir);
		File.WriteAllText(Path.Combine(game.DataDir, "ABVariableOverrides.txt"), "Debug.FunctionalTests=true\n");
		// Test 2 fails on its first false check; 3 waits; 6 compares an Int entry with a number; the unknown event of 4 ends the import, so 5 never loads.
		File.WriteAllText(Path.Combine(game.DataDir, "TycoonFunctionalTests.csv"), "ID,Event,Expression,Requirements,FailFirstExec\n"
			+ "1,on_screen_show,screen[ClassName] == \"ScreenMenu\",,\n2,on_screen_show,screen[ClassName] == \"ScreenShop\",,X\n"
			+ "3,on_player_resource_changed,delta > 999,,\n6,on_advisor_count_changed,advisor[Level] == 1,,\n4,no_such_event,delta > 0,,\n5,on_screen_show,screen[ClassName] == \"ScreenMenu\",,\n");
	}

	[Fact]
	public void functional_tests_start_with_a_developer_game_and_report_each_result()
	{
		using (GameRun game = debug_build(null, functional_tests_on))
		{
			game.run("click HUDTop.on_menu_click", "wait 1", "click AdvisorGacha.debug_award_random Earth Bronze 1", "click FunctionalTestManager.export");
			Assert.Equal("1,Passed\n2,Failed\n3,Pending\n6,Passed\n", File.ReadAllText(Path.Combine(game.DataDir, "TycoonFunctionalTestResults.csv")));
			// Without the -automation argument the dump listener has removed itself: nothing collected.
			Assert.Equal("{\"Screens\":[]}", dump(game, "poll_screens"));
		}
	}

	[Fact]
	public void the_unit_test_suite_runs_the_tests_and_reports_each_result()
	{
		TextWriter error = Console.Error;
		StringWriter log = new StringWriter();
		Console.SetError(log);
		try
		{
			using (GameRun game = new GameRun())
			{
				game.run("click UnitTestManager.enter_test_suite", "click UnitTestManager.run_test_suite");
				for (int i = 0; i < 30 && (bool)game.get_static("Tycoon", "UnitTestManager", "IsSuiteRunning"); i++)
				{
					game.run("wait 2");
				}
				Assert.False((bool)game.get_static("Tycoon", "UnitTestManager", "IsSuiteRunning"));
				int ran = (int)game.get_static("Tycoon", "UnitTestManager", "NumTestsRan");
				int failed = (int)game.get_static("Tycoon", "UnitTestManager", "NumTestsFailed");
				Assert.Equal(ran, (int)game.get_static("Tycoon", "UnitTestManager", "NumTestsPassed") + failed);
				// The first failing unit_test_ ends the run and is kept for the next run to target.
				Assert.NotEqual("", (string)game.get_static("Tycoon", "UnitTestManager", "TargetTestName"));
				// The maker's test cases log each method; two expect values made with the maker's own algorithm and key.
				Assert.True(failed >= 3);
				Assert.Contains("CryptoUtilities_UnitTest.test_gc_hash_crypt: failed", log.ToString());
				Assert.Contains("MessageAuth_UnitTest.test_hmac: failed", log.ToString());
				Assert.Contains("DeviceUtilities_UnitTest.test_storage_methods: passed", log.ToString());
			}
		}
		finally
		{
			Console.SetError(error);
		}
	}

	[Fact]
	public void gameplay_automation_runs_by_itself_until_a_fault()
	{
		// A developer device: errors reach the error manager, and any error stops the automation.
		using (GameRun game = debug_build())
		{
			game.run("click GameplayAutomation.start", "wait 15");
			Assert.True((bool)game.get_static("Tycoon", "GameplayAutomation", "IsActive"));
			game.call_static("Stubs", "UnityEngine.Debug", "LogError", "a fault");
			Assert.False((bool)game.get_static("Tycoon", "GameplayAutomation", "IsActive"));
		}
	}

	static string dump(GameRun game, string poll)
	{
		return (string)game.call_static("Tycoon", "MiniJsonExtensions", "to_json", game.call_static("Tycoon", "AutomationDumpManager", poll));
	}

	[Fact]
	public void the_automation_dumps_print_the_hud_screens_popups_and_toasts()
	{
		TextWriter error = Console.Error;
		StringWriter log = new StringWriter();
		Console.SetError(log);
		try
		{
			// Started with -automation, which a test's own process cannot be given: the switch is set as the argument would.
			using (GameRun game = new GameRun(null, g =>
			{
				object automation = g.get_static("Tycoon", "Singleton`1[Automation]", "Instance");
				automation.GetType().GetProperty("IsEnabled").SetValue(automation, true);
			}))
			{
				// Six franchises bring a lucky event and a profit boost toast.
				game.run("click TutorialManager.debug_toggle_all_tutorials true", "click PlayerResourceManager.add_amount CurrencySoftA 2963000 Debug");
				for (int i = 0; i < 6; i++)
				{
					game.run("click WidgetMapBuildingInfo.on_for_sale_click #" + i);
				}
				game.run("wait 3");
				Assert.Contains("\"Identifier\":\"m_button_shop\"", dump(game, "poll_hud"));
				Assert.Contains("{\"Identifier\":\"ToastLuckyEvent\",\"Event\":\"Poll\"", dump(game, "poll_toasts"));
				game.run("click HUDTop.on_menu_click", "wait 1");
				Assert.Contains("{\"Identifier\":\"ScreenMenu\",\"Event\":\"Poll\"", dump(game, "poll_screens"));
				game.run("click ScreenMenu.on_advisors_click", "wait 1");
				Assert.Contains("{\"Identifier\":\"PopupAdvisorGacha\",\"Event\":\"Poll\"", dump(game, "poll_popups"));
				// Each show and dismiss is logged as it happens.
				Assert.Contains("Automation Toast: {\"Identifier\":\"ToastLuckyEvent\",\"Event\":\"Show\"", log.ToString());
				Assert.Contains("Automation Screen: {\"Identifier\":\"ScreenMenu\",\"Event\":\"Dismiss\"}", log.ToString());
				Assert.Contains("Automation Popup: {\"Identifier\":\"PopupAdvisorGacha\",\"Event\":\"Show\"", log.ToString());
			}
		}
		finally
		{
			Console.SetError(error);
		}
	}
}
