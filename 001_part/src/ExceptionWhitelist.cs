/*
 * Decides whether a logged message matches a fixed set of expected messages, using case-sensitive
 * substring tests on text from third-party SDKs, networking and the game's own managers.
 * is_whitelisted checks the shared patterns first and returns true on the first match. If none
 * match and the game is running in the Unity editor, it hands the message to
 * is_whitelisted_in_editor, whose patterns count only there. Outside the editor, an unmatched
 * message yields false. Neither method keeps state, so calls can come from any logging path in any
 * order.
 */
using System;
using UnityEngine;

public static class ExceptionWhitelist
{
	/// <summary>
	/// message must not be null, because the first Contains call dereferences it and would throw
	/// NullReferenceException. string.Contains compares ordinally and is case-sensitive, so a
	/// lower-case "orphan" does not satisfy the Orphan/pool check.
	/// </summary>
	public static bool is_whitelisted(string message)
	{
		if (message.Contains("Please start the SDK before")) { return true; }
		if (message.Contains("TrackGooglePlayPurchase")) { return true; }
		if (message.Contains("Leanplum Error: java.io.FileNotFoundException")) { return true; }
		if (message.Contains("Leanplum Error: java.net.UnknownHostException")) { return true; }
		if (message.Contains("Leanplum Error: No current session found")) { return true; }
		if (message.Contains("failed to connect to www.leanplum.com")) { return true; }
		if (message.Contains("WWW:get_texture()")) { return true; }
		if (message.Contains("ABTestManager.initialize must be called separately, before Metrics is initialized")) { return true; }
		// Both substrings must appear, in any order and not necessarily next to each other. For
		// example, "Orphan object returned to pool" matches, while a message containing only
		// "pool" does not.
		if (message.Contains("Orphan") && message.Contains("pool")) { return true; }
		if (message.Contains("Value is greater than Char.MaxValue or less than Char.MinValue")) { return true; }
		if (message.Contains("<RI.Hid>")) { return true; }
		if (message.Contains("A notification is missing a name, will not be processed")) { return true; }
		if (message.Contains("GCGooglePlayGamesManager")) { return true; }
		if (message.Contains("50002:ServerError")) { return true; }
		if (message.Contains("graph.facebook.com")) { return true; }
		if (message.Contains("Tapjoy doesn't support WindowsEditor")) { return true; }
		if (message.Contains("Prime31") && message.Contains("Destroy")) { return true; }
		if (message.Contains("TrackIOSInAppPurchase is not supported on the current platform")) { return true; }
		if (message.Contains("skipping banners")) { return true; }
		if (message.Contains("skipping InMobi")) { return true; }
		if (message.Contains("TapjoyAdapter: on_connect_success_listener")) { return true; }
		if (message.Contains("DownloadManager") && message.Contains("Called before System is ready")) { return true; }
		if (message.Contains("BVariableFileOverrides: overwriting previous com.dalratec.tycoon.txt file")) { return true; }
		if (message.Contains("No active tournaments")) { return true; }
		if (message.Contains("Global event data already contains key 'Currency")) { return true; }
		// This needs the DLL phrase plus either of the two inner phrases. The DLL phrase alone
		// falls through to the remaining checks and returns false unless another pattern matches.
		if (message.Contains("Play Games Plugin DLL")) { if (message.Contains("Unable to locate") || message.Contains("quick fix")) { return true; } }
		if (message.Contains("MODE_WORLD_READABLE no longer supported")) { return true; }

		// The editor is checked only after every shared pattern has missed, so editor-only
		// patterns never widen what counts as expected in a player build.
		if (Application.isEditor)
		{
			return is_whitelisted_in_editor(message);
		}

		return false;
	}

	/// <summary>
	/// Called only from is_whitelisted, in the editor, after the shared checks have failed. It
	/// returns true on the first pattern that matches.
	/// </summary>
	private static bool is_whitelisted_in_editor(string message)
	{
		if (message.Contains("ABTestManager.initialize must be called separately, before Metrics is initialized")) { return true; }
		if (message.Contains("Tapjoy doesn't support OSXEditor")) { return true; }
		if (message.Contains("NetworkTime: new date from server is <= last stored datetime.")) { return true; }
		if (message.Contains("FacebookANAdapter was missing")) { return true; }
		if (message.Contains("You are using the facebook SDK in the Unity Editor")) { return true; }
		if (message.Contains("It looks like there is a newer version of the prime")) { return true; }
		if (message.Contains("You cannot show two modal windows at once")) { return true; }
		if (message.Contains("ArgumentException: Getting control 0's position in a group with only 0 controls when doing Repaint")) { return true; }
		// Each of these checks pairs a manager's wait_to_call message with one method signature. A
		// delayed call to any other method on the same manager is therefore still not matched.
		if (message.Contains("FestivalManager has a wait_to_call with delay") && message.Contains("[Void update_state()]")) { return true; }
		if (message.Contains("ProfitBoostManager has a wait_to_call with delay") && message.Contains("[Void select_bonus()]")) { return true; }
		if (message.Contains("ProfitBoostManager has a wait_to_call with delay") && message.Contains("[Void expire_bonus()]")) { return true; }
		if (message.Contains("QuestManager has a wait_to_call with delay") && message.Contains("[Void assign_quests()]")) { return true; }
		if (message.Contains("ScreenShop has a wait_to_call with delay") && message.Contains("[Void on_vip_expire()]")) { return true; }
		if (message.Contains("TournamentManager has a wait_to_call with delay") && message.Contains("[Void request_dates()]")) { return true; }
		if (message.Contains("VideoEventManager has a wait_to_call with delay") && message.Contains("[Void update_state()]")) { return true; }

		// No editor-only pattern matched, so the message counts as unexpected.
		return false;
	}
}
