/*
 * Mirrors the player's save to a cloud save service keyed on the logged-in Facebook user, and
 * restores it. A header request, sent after login or from fetch_new_cloud_data, checks for saves
 * of SAVE_TYPE. If any exist, the latest one is loaded and parsed into four typed dictionaries
 * plus the CloudData* summary properties, and then on_cloud_data_available_event fires. post
 * uploads the current save as Base64 when auto-posting will not overwrite a further-ahead cloud
 * save, or when forced, and keeps the bytes so load can restore them. load wipes local
 * "TycoonSave" data and writes back the cloud dictionaries or the last posted bytes. setup wires
 * the service callbacks and must run first.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public static class CloudSaveHandler
{
	/// <summary>
	/// SaveSystem key that persists the id of the user whose post last succeeded.
	/// </summary>
	private const string SAVE_KEY_LAST_POSTED_FACEBOOK_ID = "CloudSaveHandler::LastPostedFacebookId";
	/// <summary>
	/// Tag used when posting, when counting header entries and when filtering loaded states; a
	/// loaded state with any other type is ignored.
	/// </summary>
	private const string SAVE_TYPE = "CloudSaveTycoon";

	/// <summary>
	/// The CloudData* values summarise one save. They are filled by parse_data from a download or
	/// by post from local state, and zeroed by clear_cloud_data.
	/// </summary>
	public static DateTime CloudDataSaveDate { get; private set; }

	public static double CloudDataSecondsInGame { get; private set; }

	public static double CloudDataCurrencySoftA { get; private set; }

	public static double CloudDataCurrencySoftB { get; private set; }

	public static double CloudDataCurrencySoftC { get; private set; }

	public static int CloudDataNumAdvisors { get; private set; }

	public static int CloudDataPlayerLevel { get; private set; }

	public static double CloudDataTapsEarth { get; private set; }

	public static double CloudDataTapsSpace { get; private set; }

	public static double CloudDataTapsJungle { get; private set; }

	/// <summary>
	/// Set only by parse_data, and empty when the downloaded save has no tournament key;
	/// clear_cloud_data leaves it as it was.
	/// </summary>
	public static string CloudDataTournamentID { get; private set; }

	public static float CloudDataVersion { get; private set; }

	/// <summary>
	/// Set true when the header shows no saves or a save state arrives. Set false on header or load
	/// failure, or when the cloud version is newer than the app.
	/// </summary>
	public static bool IsAutoPostSafe { get; private set; }

	/// <summary>
	/// After clear_cloud_data the version is 0, so this passes.
	/// </summary>
	public static bool IsAppVersionCurrent
	{
		get { return CloudDataVersion <= AppInfo.Instance.Version; }
	}

	/// <summary>
	/// True once parse_data has filled all four dictionaries. Its later version and tournament
	/// checks leave them in place.
	/// </summary>
	public static bool HasCloudData
	{
		get
		{
			return s_dictionary_int != null && s_dictionary_float != null && s_dictionary_double != null && s_dictionary_string != null;
		}
	}

	public static bool CanFetchData
	{
		get { return GCFacebookManager.Instance.IsInitialized && GCFacebookManager.Instance.IsLoggedIn && !string.IsNullOrEmpty(PrimaryId); }
	}

	/// <summary>
	/// True when the last header reported at least one save of SAVE_TYPE.
	/// </summary>
	public static bool IsHeaderUsable { get; private set; }
	/// <summary>
	/// Prevents overlapping header requests, together with CloudPatchHandler's own flag. Header
	/// callbacks are ignored while this is false.
	/// </summary>
	public static bool IsRequestingHeader { get; private set; }

	public static event Action on_cloud_data_available_event = null;
	public static event Action on_load_begin_event = null;
	public static event Action on_load_complete_event = null;

	/// <summary>
	/// Empty when there is no current user, which blocks both posting and fetching.
	/// </summary>
	public static string PrimaryId
	{
		get
		{
			GCFacebookFriend currentUser = GCFacebookManager.Instance.CurrentUser;
			return (currentUser != null) ? currentUser.Id : string.Empty;
		}
	}

	public static Dictionary<string, string> SecondaryIds
	{
		get
		{
			GCFacebookFriend currentUser = GCFacebookManager.Instance.CurrentUser;
			return (currentUser != null) ? currentUser.SecondaryIds : SECONDARY_IDS;
		}
	}

	public static string LastPostedCloudId
	{
		get { return SaveSystem.get_string(SAVE_KEY_LAST_POSTED_FACEBOOK_ID, string.Empty); }
		private set { SaveSystem.set_string(SAVE_KEY_LAST_POSTED_FACEBOOK_ID, value); }
	}

	/// <summary>
	/// A post counts as in flight from post until its success or failure callback clears
	/// s_pending_id.
	/// </summary>
	public static bool PendingPost
	{
		get
		{
			return string.IsNullOrEmpty(s_pending_id) == false;
		}
	}

	/// <summary>
	/// Refuses while a post is pending, before the cloud state is known, or when any cloud progress
	/// figure exceeds the local one. For example, a cloud level of 12 against a local level of 10
	/// returns false, so an automatic post cannot overwrite a save that is further ahead. Tap
	/// counts and version are not compared.
	/// </summary>
	public static bool IsAutoPostActive
	{
		get
		{
			if (PendingPost == true)
			{
				return false;
			}
			if (IsAutoPostSafe == false)
			{
				return false;
			}
			if (CloudDataSecondsInGame > Main.SecondsInGame)
			{
				return false;
			}
			if (CloudDataCurrencySoftA > Statistics.get_num_acquired(PlayerResourceType.CurrencySoftA))
			{
				return false;
			}
			if (CloudDataCurrencySoftB > Statistics.get_num_acquired(PlayerResourceType.CurrencySoftB))
			{
				return false;
			}
			if (CloudDataCurrencySoftC > Statistics.get_num_acquired(PlayerResourceType.CurrencySoftC))
			{
				return false;
			}
			if (CloudDataNumAdvisors > AdvisorManager.NumAdvisorsUnlocked)
			{
				return false;
			}
			if (CloudDataPlayerLevel > PlayerManager.Level)
			{
				return false;
			}
			return true;
		}
	}

	/// <summary>
	/// After this call HasCloudData is false, so load falls back to s_last_post_data.
	/// </summary>
	public static void clear_cloud_data()
	{
		s_dictionary_int = null;
		s_dictionary_float = null;
		s_dictionary_double = null;
		s_dictionary_string = null;

		CloudDataVersion = 0f;
		CloudDataSaveDate = Main.DEFAULT_DATE;
		CloudDataSecondsInGame = 0d;
		CloudDataCurrencySoftA = 0d;
		CloudDataCurrencySoftB = 0d;
		CloudDataCurrencySoftC = 0d;
		CloudDataNumAdvisors = 0;
		CloudDataPlayerLevel = 0;
		CloudDataTapsEarth = 0d;
		CloudDataTapsSpace = 0d;
		CloudDataTapsJungle = 0d;
	}

	public static void post(byte[] serialized_bytes, bool force)
	{
		// The customer support tool never posts, even when forced.
		if (CloudPatchHandler.IsCustomerSupportTool)
		{
			return;
		}

		if (IsAutoPostActive == false && force == false)
		{
			return;
		}

		// Cleared before the remaining checks, so an early return below leaves no post marked
		// pending.
		reset_pending();

		if (serialized_bytes == null)
		{
			return;
		}
		if (IsAppVersionCurrent == false)
		{
			return;
		}

		if (GCFacebookManager.Instance.IsInitialized == false || GCFacebookManager.Instance.IsLoggedIn == false || string.IsNullOrEmpty(PrimaryId) == true)
		{
			return;
		}
		string serialized_string = Convert.ToBase64String(serialized_bytes);
		// An empty byte array encodes to an empty string and is rejected here.
		if (string.IsNullOrEmpty(serialized_string) == true)
		{
			return;
		}

		// The summary is replaced with local values, so later IsAutoPostActive checks compare
		// against what was just posted. The dictionaries are dropped, so load restores these bytes
		// instead.
		clear_cloud_data();
		CloudDataVersion = AppInfo.Instance.Version;
		CloudDataSaveDate = Main.Date;
		CloudDataSecondsInGame = Main.SecondsInGame;
		CloudDataCurrencySoftA = Statistics.get_num_acquired(PlayerResourceType.CurrencySoftA);
		CloudDataCurrencySoftB = Statistics.get_num_acquired(PlayerResourceType.CurrencySoftB);
		CloudDataCurrencySoftC = Statistics.get_num_acquired(PlayerResourceType.CurrencySoftC);
		CloudDataNumAdvisors = AdvisorManager.NumAdvisorsUnlocked;
		CloudDataPlayerLevel = PlayerManager.Level;
		CloudDataTapsEarth = Statistics.get_num_taps_house(LineageType.Earth);
		CloudDataTapsSpace = Statistics.get_num_taps_house(LineageType.Space);
		CloudDataTapsJungle = Statistics.get_num_taps_house(LineageType.Jungle);

		s_last_post_data = serialized_bytes;
		// Marks the post pending until a GCCloudSaveManager callback clears it. Meanwhile load and
		// auto-posting are both blocked.
		s_pending_id = PrimaryId;

		GCCloudSaveManager.post_state(s_pending_id, SAVE_TYPE, serialized_string);
	}

	public static void fetch_new_cloud_data()
	{
		if (GCFacebookManager.Instance.IsInitialized == false || GCFacebookManager.Instance.IsLoggedIn == false || string.IsNullOrEmpty(PrimaryId) == true)
		{
			return;
		}
		// Skips the request while either handler is waiting for a header.
		if (IsRequestingHeader == true || CloudPatchHandler.IsRequestingHeader == true)
		{
			return;
		}

		IsRequestingHeader = true;
		GCCloudSaveManager.load_header(PrimaryId, SecondaryIds);
	}

	public static void load()
	{
		// Nothing happens while a post is in flight, or when there is neither parsed cloud data
		// nor a remembered post.
		if (PendingPost == true || (HasCloudData == false && s_last_post_data == null))
		{
			return;
		}

		if (on_load_begin_event != null)
		{
			on_load_begin_event();
		}

		// All local save data is wiped first, so keys absent from the restored source do not
		// survive.
		SaveSystem.delete_all("TycoonSave");

		if (HasCloudData == true)
		{
			load_cloud_data();
		}
		else
		{
			load_last_post_data();
		}

		if (on_load_complete_event != null)
		{
			on_load_complete_event();
		}
	}

	/// <summary>
	/// Call once. Each call adds another subscription, and then every callback runs once per call.
	/// </summary>
	public static void setup()
	{
		GCCloudSaveManager.OnSaveStatePostSuccessEvent += on_save_state_post_success_listener;
		GCCloudSaveManager.OnSaveStatePostFailedEvent += on_save_state_post_failed_listener;

		GCCloudSaveManager.OnHeaderInfoLoadSuccessEvent += on_header_info_load_success_listener;
		GCCloudSaveManager.OnHeaderInfoLoadFailedEvent += on_header_info_load_failed_listener;

		GCCloudSaveManager.OnSaveStateLoadSuccessEvent += on_save_state_load_success_listener;
		GCCloudSaveManager.OnSaveStateLoadFailedEvent += on_save_state_load_failed_listener;

		GCFacebookManager.on_login_complete_event += on_login_complete_listener;
	}

	/// <summary>
	/// Any other resource type reads as 0.
	/// </summary>
	public static double get_cloud_currency_soft(PlayerResourceType player_resource_type)
	{
		switch(player_resource_type)
		{
			case PlayerResourceType.CurrencySoftA: return CloudDataCurrencySoftA;
			case PlayerResourceType.CurrencySoftB: return CloudDataCurrencySoftB;
			case PlayerResourceType.CurrencySoftC: return CloudDataCurrencySoftC;
		}
		return 0d;
	}

	public static double get_cloud_taps(LineageType lineage_type)
	{
		switch(lineage_type)
		{
			case LineageType.Earth: return CloudDataTapsEarth;
			case LineageType.Space: return CloudDataTapsSpace;
			case LineageType.Jungle: return CloudDataTapsJungle;
		}
		return 0d;
	}

	/// <summary>
	/// Requires HasCloudData. It copies every parsed key into SaveSystem, overwriting local values
	/// of the same key.
	/// </summary>
	private static void load_cloud_data()
	{
		foreach(KeyValuePair<string, int> cursor in s_dictionary_int)
		{
			SaveSystem.set_int(cursor.Key, cursor.Value);
		}
		foreach(KeyValuePair<string, float> cursor in s_dictionary_float)
		{
			SaveSystem.set_float(cursor.Key, cursor.Value);
		}
		foreach(KeyValuePair<string, double> cursor in s_dictionary_double)
		{
			SaveSystem.set_double(cursor.Key, cursor.Value);
		}
		foreach(KeyValuePair<string, string> cursor in s_dictionary_string)
		{
			SaveSystem.set_string(cursor.Key, cursor.Value);
		}
	}

	private static void load_last_post_data()
	{
		// The bytes are restored once and then dropped.
		SaveSystem.load_game_state(string.Empty, s_last_post_data);
		s_last_post_data = null;
	}

	private static void reset_pending()
	{
		s_pending_id = string.Empty;
	}

	/// <summary>
	/// Returns true only if the data decodes from Base64, the exporter accepts it, a play-time
	/// entry exists, the version is not newer than the app, and the tournament check passes. On
	/// success, the dictionaries and summary hold the downloaded save.
	/// </summary>
	private static bool parse_data(string data)
	{
		clear_cloud_data();

		byte[] bytes = null;
		try
		{
			bytes = Convert.FromBase64String(data);
		}
		catch(Exception)
		{
			return false;
		}
		if (bytes == null)
		{
			return false;
		}
		if (bytes.Length == 0)
		{
			return false;
		}

		bool was_parsed = SaveStateExporter.load_game_state_from_data(bytes, ref s_dictionary_int, ref s_dictionary_float, ref s_dictionary_double, ref s_dictionary_string);
		if (was_parsed == false)
		{
			clear_cloud_data();
			return false;
		}

		double seconds_in_game = 0d;
		// A save without a play-time entry is rejected as a whole.
		if (s_dictionary_double.TryGetValue("Main::PlayTimeSeconds", out seconds_in_game) == false)
		{
			clear_cloud_data();
			return false;
		}

		string playerresourcebyacquired_currencysofta = Statistics.SAVE_KEY_PLAYER_RESOURCE_ACQUIRED[PlayerResourceType.CurrencySoftA];
		string playerresourcebyacquired_currencysoftb = Statistics.SAVE_KEY_PLAYER_RESOURCE_ACQUIRED[PlayerResourceType.CurrencySoftB];
		string playerresourcebyacquired_currencysoftc = Statistics.SAVE_KEY_PLAYER_RESOURCE_ACQUIRED[PlayerResourceType.CurrencySoftC];
		string advisormanager_num_advisors = "AdvisorManager::AdvisorManagerNumAdvisors";
		string player_level = "Player::Level";
		string tap_earth = Statistics.SAVE_KEY_NUM_TAPS_HOUSE[LineageType.Earth];
		string tap_space = Statistics.SAVE_KEY_NUM_TAPS_HOUSE[LineageType.Space];
		string tap_jungle = Statistics.SAVE_KEY_NUM_TAPS_HOUSE[LineageType.Jungle];
		string tournament_id = "TournamentManager::ID";

		// Keys missing from the save read as 0.
		CloudDataCurrencySoftA = s_dictionary_double.ContainsKey(playerresourcebyacquired_currencysofta) ? s_dictionary_double[playerresourcebyacquired_currencysofta] : 0d;
		CloudDataCurrencySoftB = s_dictionary_double.ContainsKey(playerresourcebyacquired_currencysoftb) ? s_dictionary_double[playerresourcebyacquired_currencysoftb] : 0d;
		CloudDataCurrencySoftC = s_dictionary_double.ContainsKey(playerresourcebyacquired_currencysoftc) ? s_dictionary_double[playerresourcebyacquired_currencysoftc] : 0d;
		CloudDataNumAdvisors = s_dictionary_int.ContainsKey(advisormanager_num_advisors) ? s_dictionary_int[advisormanager_num_advisors] : 0;
		CloudDataPlayerLevel = s_dictionary_int.ContainsKey(player_level) ? s_dictionary_int[player_level] : 0;
		CloudDataTapsEarth = s_dictionary_int.ContainsKey(tap_earth) ? s_dictionary_int[tap_earth] : 0;
		CloudDataTapsSpace = s_dictionary_int.ContainsKey(tap_space) ? s_dictionary_int[tap_space] : 0;
		CloudDataTapsJungle = s_dictionary_int.ContainsKey(tap_jungle) ? s_dictionary_int[tap_jungle] : 0;
		CloudDataVersion = s_dictionary_float.ContainsKey("Main::Version") ? s_dictionary_float["Main::Version"] : 0f;
		CloudDataTournamentID = s_dictionary_string.ContainsKey(tournament_id) ? s_dictionary_string[tournament_id] : string.Empty;

		CloudDataSecondsInGame = seconds_in_game;

		// A save from a newer app version also stops auto-posting. The dictionaries are kept.
		if (CloudDataVersion > AppInfo.Instance.Version)
		{
			IsAutoPostSafe = false;
			return false;
		}

		// While enrolled, only a save from the same tournament is accepted. When not enrolled, any
		// ID passes.
		if (TournamentManager.IsEnrolled == true &&
		    CloudDataTournamentID != TournamentManager.TournamentID)
		{
			return false;
		}

		return true;
	}

	private static void on_login_complete_listener()
	{
		// Unlike fetch_new_cloud_data, this does not check login state or PrimaryId.
		if (IsRequestingHeader == true || CloudPatchHandler.IsRequestingHeader == true)
		{
			return;
		}

		IsRequestingHeader = true;
		GCCloudSaveManager.load_header(PrimaryId, SecondaryIds);
	}

	private static void on_save_state_post_success_listener()
	{
		// Remembers which user the save was stored for, then ends the pending state.
		LastPostedCloudId = s_pending_id;
		reset_pending();
	}

	private static void on_save_state_post_failed_listener(string error)
	{
		reset_pending();
	}

	private static void on_header_info_load_success_listener()
	{
		if (IsRequestingHeader == false)
		{
			return;
		}

		// Usable when at least one save of SAVE_TYPE is available; then the latest one is
		// requested.
		IsHeaderUsable = GCCloudSaveManager.get_available_save_states(SAVE_TYPE).Count > 0;

		if (IsHeaderUsable == true)
		{
			GCCloudSaveManager.load_latest_save_state(PrimaryId, SecondaryIds, SAVE_TYPE);
		}
		else
		{
			// With no cloud save there is nothing to overwrite, so auto-posting is allowed at
			// once.
			IsAutoPostSafe = true;
		}

		IsRequestingHeader = false;
	}

	private static void on_header_info_load_failed_listener(string error)
	{
		if (IsRequestingHeader == false)
		{
			return;
		}

		IsRequestingHeader = false;
		IsAutoPostSafe = false;
	}

	private static void on_save_state_load_success_listener(string type, int epoch_date, string data)
	{
		if (type != SAVE_TYPE)
		{
			return;
		}

		// Set before parsing, so a save rejected for format or tournament still allows
		// auto-posting; only a newer version turns it off again.
		IsAutoPostSafe = true;

		if (parse_data(data) == false)
		{
			return;
		}

		var epoch = DateTimeUtilities.UNIX_EPOCH;
		// epoch_date is in seconds since the Unix epoch. For example, 86400 gives one day after
		// the epoch.
		CloudDataSaveDate = epoch.AddSeconds(epoch_date);
		if (on_cloud_data_available_event != null)
		{
			on_cloud_data_available_event();
		}
	}

	private static void on_save_state_load_failed_listener(string error)
	{
		IsAutoPostSafe = false;
	}

	/// <summary>
	/// Shared empty fallback, returned when no user is logged in.
	/// </summary>
	private static readonly Dictionary<string, string> SECONDARY_IDS = new Dictionary<string, string>(0);
	private static string s_pending_id = string.Empty;

	private static Dictionary<string, int> s_dictionary_int = null;
	private static Dictionary<string, float> s_dictionary_float = null;
	private static Dictionary<string, double> s_dictionary_double = null;
	private static Dictionary<string, string> s_dictionary_string = null;
	/// <summary>
	/// Bytes from the last post. load consumes them only when there are no cloud dictionaries.
	/// </summary>
	private static byte[] s_last_post_data = null;
}
