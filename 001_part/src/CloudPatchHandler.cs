/*
 * Pulls a one-time "patch" save state of type CloudPatchTycoon from the cloud, applies its values
 * to the local save, and then overwrites it so it is not applied again. setup() must run first to
 * hook the GCCloudSaveManager events. Then fetch_new_cloud_data() requests the header, the header
 * listener loads the latest matching state, and parse_data fills four typed dictionaries and
 * raises on_cloud_data_available_event. A later load() writes those values into SaveSystem, grants
 * the resource deltas and posts a placeholder state in place of the patch.
 */
using System;
using System.Collections.Generic;

public static class CloudPatchHandler {

	public static event System.Action on_cloud_data_available_event = null;
	public static event System.Action on_load_begin_event = null;
	public static event System.Action on_load_complete_event = null;

	public const string SAVE_KEY_MESSAGE_TO_USER = "CloudPatchHandler::MessageToUser";

	/// <summary>
	/// Null until clear_cloud_data first runs. parse_data fills it from resource-typed entries of
	/// the double dictionary.
	/// </summary>
	public static List<PlayerResourceDelta> PlayerResourceDelta { get; private set; }

	public static string MessageToUser { get; private set; }

	public static bool IsRequestingHeader { get; private set; }

	/// <summary>
	/// Falls back to PlayerManager.UserID when the cloud save primary id is null or empty.
	/// </summary>
	public static string CloudPatchID {
		get {
			string primary_id = CloudSaveHandler.PrimaryId;
			if (string.IsNullOrEmpty(primary_id)) {
				primary_id = PlayerManager.UserID;
			}
			return primary_id;
		}
	}

	public static bool IsCustomerSupportTool {
		get {
			return false;
		}
	}

	private const double DEFAULT_CURRENCY_PREMIUM = 5.0;
	private const string SAVE_TYPE = "CloudPatchTycoon";

	/// <summary>
	/// True only between a successful parse_data and the next clear_cloud_data, because every
	/// rejection path clears all four dictionaries.
	/// </summary>
	public static bool HasCloudData {
		get {
			return s_dictionary_int != null && s_dictionary_float != null && s_dictionary_double != null && s_dictionary_string != null;
		}
	}

	public static void clear_cloud_data() {
		PlayerResourceDelta = new List<PlayerResourceDelta>(4);
		s_dictionary_int = null;
		s_dictionary_float = null;
		s_dictionary_double = null;
		s_dictionary_string = null;
	}

	/// <summary>
	/// The posted state is the Base64 of one zero byte, not serialized_bytes. parse_data rejects
	/// any payload of one byte or less, so reading this state back yields no patch.
	/// </summary>
	public static void post(string user_id, byte[] serialized_bytes) {
		if (string.IsNullOrEmpty(user_id) || serialized_bytes == null) {
			return;
		}

		reset_pending();

		string state = Convert.ToBase64String(new byte[1]);
		if (string.IsNullOrEmpty(state)) {
			return;
		}

		clear_cloud_data();
		s_pending_id = user_id;
		GCCloudSaveManager.post_state(s_pending_id, SAVE_TYPE, state);
	}

	public static void fetch_new_cloud_data() {
		// Skips while either this handler or CloudSaveHandler has a header request outstanding,
		// since both are answered through the same GCCloudSaveManager events.
		if (IsRequestingHeader || CloudSaveHandler.IsRequestingHeader) {
			return;
		}

		IsRequestingHeader = true;
		GCCloudSaveManager.load_header(CloudPatchID, CloudSaveHandler.SecondaryIds);
	}

	public static void load() {
		if (!HasCloudData) {
			return;
		}

		if (on_load_begin_event != null) {
			on_load_begin_event();
		}

		load_cloud_data();
		
		if (on_load_complete_event != null) {
			on_load_complete_event();
		}
	}

	public static void setup() {
		GCCloudSaveManager.OnSaveStatePostSuccessEvent += on_save_state_post_success_listener;
		GCCloudSaveManager.OnSaveStatePostFailedEvent += on_save_state_post_failed_listener;
		GCCloudSaveManager.OnHeaderInfoLoadSuccessEvent += on_header_info_load_success_listener;
		GCCloudSaveManager.OnHeaderInfoLoadFailedEvent += on_header_info_load_failed_listener;
		GCCloudSaveManager.OnSaveStateLoadSuccessEvent += on_save_state_load_success_listener;
		GCCloudSaveManager.OnSaveStateLoadFailedEvent += on_save_state_load_failed_listener;
	}

	/// <summary>
	/// Caller must check HasCloudData first, since every dictionary is enumerated without a null
	/// check.
	/// </summary>
	private static void load_cloud_data() {
		// set ints.
		foreach (KeyValuePair<string, int> kv in s_dictionary_int) {
			SaveSystem.set_int(kv.Key, kv.Value);
		}

		// set floats.
		foreach (KeyValuePair<string, float> kv in s_dictionary_float) {
			SaveSystem.set_float(kv.Key, kv.Value);
		}

		// set doubles.
		foreach (KeyValuePair<string, double> kv in s_dictionary_double) {
			SaveSystem.set_double(kv.Key, kv.Value);
		}

		// set strings.
		foreach (KeyValuePair<string, string> kv in s_dictionary_string) {
			SaveSystem.set_string(kv.Key, kv.Value);
		}

		PlayerResourceManager.add_amount(PlayerResourceDelta, PlayerResourceSource.CloudPatch);
		// Replaces the applied patch in the cloud so a later fetch finds nothing to apply.
		post(CloudPatchID, new byte[1]);
	}

	private static void reset_pending() {
		s_pending_id = string.Empty;
	}

	private static bool parse_data(string data) {
		clear_cloud_data();

		byte[] serialized_bytes = null;
		try {
			serialized_bytes = Convert.FromBase64String(data);
		}
		catch (Exception) {
			return false;
		}

		if (serialized_bytes == null) {
			return false;
		}

		// Also rejects the one-byte placeholder written by post.
		if (serialized_bytes.Length <= 1) {
			return false;
		}

		bool success = SaveStateExporter.load_game_state_from_data(serialized_bytes, ref s_dictionary_int, ref s_dictionary_float, ref s_dictionary_double, ref s_dictionary_string);
		if (!success) {
			clear_cloud_data();
			return false;
		}

		if (!s_dictionary_string.ContainsKey(SAVE_KEY_MESSAGE_TO_USER)) {
			clear_cloud_data();
			return false;
		}

		// The message entry is required, so a string count of 1 with nothing else means the patch
		// carries no data.
		if (s_dictionary_int.Count == 0 && s_dictionary_float.Count == 0 && s_dictionary_double.Count == 0 && s_dictionary_string.Count <= 1) {
			clear_cloud_data();
			return false;
		}

		// Move player resources out of the double dictionary.
		foreach (KeyValuePair<string, double> kv in s_dictionary_double) {
			PlayerResourceType type = PlayerResourceManager.get_player_resource_type(kv.Key);
			if (type != PlayerResourceType.Invalid) {
				PlayerResourceDelta.Add(new PlayerResourceDelta(type, kv.Value));
			}
		}
		// Removal happens in a second loop because changing s_dictionary_double inside its own
		// foreach would throw.
		for (int i = 0; i < PlayerResourceDelta.Count; i++) {
			s_dictionary_double.Remove(EnumCache.PLAYER_RESOURCE_TYPE[PlayerResourceDelta[i].PlayerResourceType]);
		}

		// A patch with no resource entries still grants 5.0 CurrencyPremium.
		if (PlayerResourceDelta.Count == 0) {
			PlayerResourceDelta.Add(new PlayerResourceDelta(PlayerResourceType.CurrencyPremium, DEFAULT_CURRENCY_PREMIUM));
		}

		// The message is taken out of the string dictionary so load_cloud_data does not write it
		// into SaveSystem.
		MessageToUser = s_dictionary_string[SAVE_KEY_MESSAGE_TO_USER];
		s_dictionary_string.Remove(SAVE_KEY_MESSAGE_TO_USER);
		return true;
	}

	private static void on_save_state_post_success_listener() {
		reset_pending();
	}

	private static void on_save_state_post_failed_listener(string error) {
		reset_pending();
	}

	private static void on_header_info_load_success_listener() {
		// Header events may answer CloudSaveHandler's request, so they are ignored unless this
		// handler asked.
		if (!IsRequestingHeader) {
			return;
		}

		if (GCCloudSaveManager.get_available_save_states(SAVE_TYPE).Count > 0) {
			GCCloudSaveManager.load_latest_save_state(CloudPatchID, CloudSaveHandler.SecondaryIds, SAVE_TYPE);
		}

		IsRequestingHeader = false;
	}

	private static void on_header_info_load_failed_listener(string error) {
		if (!IsRequestingHeader) {
			return;
		}

		IsRequestingHeader = false;
	}

	private static void on_save_state_load_success_listener(string type, int epoch_date, string data) {
		// States of other save types loaded through the same manager are ignored.
		if (type != SAVE_TYPE) {
			return;
		}

		if (!parse_data(data)) {
			return;
		}

		if (on_cloud_data_available_event != null) {
			on_cloud_data_available_event();
		}
	}

	private static void on_save_state_load_failed_listener(string error) {
	}

	/// <summary>
	/// All four stay null until parse_data succeeds, and HasCloudData checks every one of them.
	/// </summary>
	private static Dictionary<string, int> s_dictionary_int = null;
	private static Dictionary<string, float> s_dictionary_float = null;
	private static Dictionary<string, double> s_dictionary_double = null;
	private static Dictionary<string, string> s_dictionary_string = null;
	/// <summary>
	/// Holds the target user id while a post is in flight and is reset when it succeeds or fails.
	/// </summary>
	private static string s_pending_id = string.Empty;
}
