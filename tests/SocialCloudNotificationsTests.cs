using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

public class SocialCloudNotificationsTests
{
	const string FACEBOOK_ID = "100000000000001";

	// A player from before the tutorial rework: the first-time tutorials count as done, so the game saves and nothing covers the map.
	static GameRun start_past_first_tutorials(string data_dir = null, System.Action<GameRun> before_start = null)
	{
		GameRun game = new GameRun(data_dir, before_start);
		game.set_static("Tycoon", "Main", "InstallVersion", 1f);
		game.call_static("Tycoon", "TutorialManager", "patch_data");
		game.run("click TutorialFranchise00.on_dismiss_click", "wait 1");
		return game;
	}

	static string cloud_file(GameRun game, string id, string type)
	{
		return Path.Combine((string)game.get_static("Stubs", "GCCloudSaveManager", "Folder"), id, type);
	}

	[Fact]
	public void facebook_friends_answer_a_crate_key_request_and_the_inbox_pays_them_out()
	{
		using (GameRun game = start_past_first_tutorials())
		{
			Assert.Contains("[PopupFacebookInfo]", game.run("click ScreenMap.on_facebook_inbox_click", "wait 1", "show"));
			Assert.Contains("[PopupFacebookConnecting]", game.run("click PopupFacebookInfo.on_login_click", "show"));
			Assert.Contains("[PopupFacebookConnected]", game.run("wait 1", "show"));
			game.run("wait 3", "click ScreenMap.show_facebook_request CrateKey", "wait 1",
				"click UIToggle.OnClick @m_toggle_select_all", "click ScreenFacebookRequest.on_select_all_click",
				"click ScreenFacebookRequest.on_request_click", "wait 3");
			// Each friend is asked once a day: the list is empty now.
			Assert.DoesNotContain("R00/m_lable_message", game.run("click ScreenMap.show_facebook_request CrateKey", "wait 1", "show"));
			game.run("click ScreenFacebookRequest.on_dismiss_click", "wait 1");
			// The answers are a notice on the menu and, from level 4, a toast that opens the inbox.
			Assert.Contains("NoticeRewardCrates/m_notice_label: 1", game.run("click HUDTop.on_menu_click", "wait 1", "show"));
			game.run("click ScreenMenu.on_dismiss_click", "wait 3");
			Assert.Equal("no active ToastInbox\n", game.run("click ToastInbox.on_click"));
			game.set_static("Tycoon", "PlayerManager", "Level", 4);
			// Each friend also asked the player for a crate key: a row to send and a row to accept a friend.
			string inbox = game.run("wait 3", "click ToastInbox.on_click", "wait 1", "show");
			Assert.Equal(3, inbox.Split("m_lable_message: Send").Length - 1);
			Assert.Equal(3, inbox.Split("m_lable_message: Accept").Length - 1);
			Assert.Contains("m_widget_crate_key/m_label: 0", inbox);
			game.run("click UIToggle.OnClick @m_toggle_select_all", "click ScreenFacebookInbox.on_select_all_click",
				"click ScreenFacebookInbox.on_accept_click", "wait 4");
			inbox = game.run("click ScreenMap.on_facebook_inbox_click", "wait 1", "show");
			Assert.Contains("m_widget_crate_key/m_label: 15", inbox);
			Assert.DoesNotContain("R00/m_lable_message", inbox);
			// The friends who asked are sent their crate keys.
			object facebook = game.get_static("Stubs", "GCFacebookManager", "Instance");
			IEnumerable<object> sent = ((IEnumerable)facebook.GetType().GetField("SentRequests").GetValue(facebook)).Cast<object>()
				.Where(request => (string)request.GetType().GetProperty("RequestType").GetValue(request) == "AgreementCrateKey");
			Assert.Equal(new[] { "100000000000002", "100000000000003", "100000000000004" }, sent.Select(request => (string)request.GetType().GetProperty("ToId").GetValue(request)).OrderBy(id => id));
		}
	}

	[Fact]
	public void a_cloud_save_is_restored_into_a_fresh_game()
	{
		string servers;
		using (GameRun game = start_past_first_tutorials())
		{
			game.run(Enumerable.Repeat("click WidgetMapSocket.on_click #0", 5).ToArray());
			game.run("click WidgetMapBuildingInfo.on_for_sale_click", "click ScreenMap.on_facebook_connect_click", "wait 2",
				"click HUDTop.on_menu_click", "wait 1", "click ScreenMenu.on_settings_click", "wait 1", "click ScreenSettings.on_cloud_save_click", "wait 3.2",
				"click PopupCloudSaveConfirmation.on_confirm_click", "wait 1");
			Assert.True(File.Exists(cloud_file(game, FACEBOOK_ID, "CloudSaveTycoon")));
			servers = (string)game.get_static("Stubs", "GameServer", "Folder");
		}
		// The player's second device: a fresh save folder reaching the same servers' folder (the TYCOON_SERVER_DIR setting).
		string fresh = Path.Combine(Path.GetTempPath(), "tycoon-test-" + System.Guid.NewGuid().ToString("N"));
		System.Action<GameRun> same_servers = run => run.set_static("Stubs", "GameServer", "Folder", servers);
		using (GameRun game = start_past_first_tutorials(fresh, same_servers))
		{
			Assert.Contains("K0/S1/m_widget_anchor/WidgetMapBuildingInfo/m_label_level: 0", game.run("show"));
			string cloud_data = File.ReadAllText(cloud_file(game, FACEBOOK_ID, "CloudSaveTycoon"));
			Assert.Contains("[PopupCloudSaveRestore]", game.run("click ScreenMap.on_facebook_connect_click", "wait 5", "show"));
			// A game behind the cloud copy does not overwrite it when it saves.
			game.run("pause", "resume");
			Assert.Equal(cloud_data, File.ReadAllText(cloud_file(game, FACEBOOK_ID, "CloudSaveTycoon")));
			// The device's amount is named as the progress that is lost.
			Assert.Contains("m_label_description_01: Your progress here ($0 earned) will be replaced.", game.run("click PopupCloudSaveRestore.on_cloud_click", "wait 1", "show"));
			Assert.Contains("[PopupCloudSaveRestoreComplete]", game.run("click PopupCloudSaveRestoreConfirmation.on_confirm_click", "wait 1", "show"));
			game.run("click PopupCloudSaveRestoreComplete.on_quit_click");
		}
		using (GameRun game = new GameRun(fresh, same_servers))
		{
			Assert.Contains("K0/S1/m_widget_anchor/WidgetMapBuildingInfo/m_label_level: 1", game.run("show"));
		}
	}

	[Fact]
	public void a_cloud_patch_from_support_applies_once()
	{
		using (GameRun game = start_past_first_tutorials())
		{
			// Support writes the patch (a message and premium currency, in the game's save format) for the player who wrote to them.
			byte[] patch = (byte[])game.call_static("Tycoon", "SaveStateExporter", "build_serialized_bytes", new Dictionary<string, int>(), new Dictionary<string, float>(),
				new Dictionary<string, double>() { { "CurrencyPremium", 50d } }, new Dictionary<string, string>() { { "CloudPatchHandler::MessageToUser", "Sorry for the trouble" } }, true);
			string file = cloud_file(game, (string)game.get_static("Tycoon", "CloudPatchHandler", "CloudPatchID"), "CloudPatchTycoon");
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			File.WriteAllText(file, "0\n" + System.Convert.ToBase64String(patch));
			game.set_static("Tycoon", "ScreenSendFeedback", "NumEmailSent", 1);
			string screen = game.run("click HUDTop.on_menu_click", "wait 1", "click ScreenMenu.on_settings_click", "wait 1", "click ScreenSettings.on_dismiss_click", "wait 2", "show");
			Assert.Contains("[PopupCloudPatch]", screen);
			Assert.Contains("m_label_message: Sorry for the trouble", screen);
			Assert.Contains("CurrencyPremium/m_label: 60", game.run("click PopupCloudPatch.on_claim_click", "wait 3", "show"));
			// The patch is cleared in the cloud, so the next fetch grants nothing.
			Assert.DoesNotContain("[PopupCloudPatch]", game.run("click HUDTop.on_menu_click", "wait 1", "click ScreenMenu.on_settings_click", "wait 1", "click ScreenSettings.on_dismiss_click", "wait 2", "show"));
		}
	}

	[Fact]
	public void game_services_sign_in_show_leaderboards_receive_scores_and_sign_out()
	{
		using (GameRun game = start_past_first_tutorials())
		{
			Assert.Contains("m_label_title: Google Play", game.run("click ScreenMap.on_game_social_click", "show"));
			game.run("click PopupGameSocial.on_leaderboards_click");
			Assert.Equal("GooglePlayGamesLeaderboardsAdapter", game.get_static("Stubs", "LeaderboardsManager", "ShownAdapter"));
			Assert.Contains("[PopupGooglePlaySignOut]", game.run("click PopupGameSocial.on_sign_out_click", "wait 1", "show"));
			Assert.DoesNotContain("[PopupGameSocial]", game.run("click PopupGooglePlaySignOut.on_sign_out_click", "wait 1", "show"));
			Assert.False((bool)game.get_static("Tycoon", "GameSocialManager", "IsLoggedIn"));
			// Signing in again goes through the button; the menu follows the login.
			Assert.Contains("[PopupGameSocial]", game.run("click ScreenMap.on_game_social_click", "wait 1", "show"));
			// Scores are posted with the save after the cloud interval, only once something they count changed.
			game.run("click PopupGameSocial.on_dismiss_click", "click WidgetMapSocket.on_click #0", "click WidgetMapSocket.on_click #0", "wait 31");
			IDictionary scores = (IDictionary)game.get_static("Stubs", "LeaderboardsManager", "Scores");
			Assert.Equal(2, scores["Lifetime House Taps"]);
		}
	}

	[Fact]
	public void leaving_the_game_schedules_its_notifications_and_returning_cancels_them()
	{
		using (GameRun game = start_past_first_tutorials())
		{
			// With the next business affordable, leaving schedules the reminder to buy it.
			game.run("click PlayerResourceManager.add_amount CurrencySoftA 200 Debug", "pause");
			IList scheduled = (IList)game.get_static("Stubs", "NotificationsManager", "ScheduledNotifications");
			object notification = scheduled.Cast<object>().Single(n => (string)n.GetType().GetField("Name").GetValue(n) == "Notification116");
			Assert.Equal("A new business is waiting!", notification.GetType().GetField("Body").GetValue(notification));
			game.run("resume");
			Assert.Empty(scheduled);
			// Notifications turned off in the settings: leaving schedules none.
			game.run("click HUDTop.on_menu_click", "wait 1", "click ScreenMenu.on_settings_click", "wait 1", "click ScreenSettings.on_notifications_click", "pause");
			Assert.Empty(scheduled);
		}
	}
}
