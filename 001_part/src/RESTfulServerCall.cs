/*
 * Sends one tournament server action per call object and turns the reply into an error code, error
 * message and response data. The static send overloads build a call, attach an optional finish
 * callback and send it. Every call shares one static Dispatch connection, opened on first use.
 * Before a request goes out, the outgoing dictionary is filled with the action path and device
 * IDs, and send-event handlers may add to it. The reply passes through the receive event and is
 * then parsed in process_server_response, which always ends by invoking the finish event.
 */
using UnityEngine;
using System.Collections.Generic;

public class RESTfulServerCall : GCServerRelay
{
	#region event
	/// <summary>
	/// Raised with the raw server dictionary before any parsing, so listeners see error replies as
	/// well as successes.
	/// </summary>
	public static event System.Action<RESTfulActionType, Dictionary<string, object>> on_restful_server_call_receive_event;
	/// <summary>
	/// Raised with the outgoing dictionary after the standard keys are set, so handlers can add or
	/// replace entries before dispatch.
	/// </summary>
	public static event System.Action<RESTfulActionType, Dictionary<string, object>> on_restful_server_call_send_event;
	#endregion

	#region properties
	public RESTfulActionType ActionType { get; private set; }
	public Dictionary<string, object> Data { get; private set; }

	public Dictionary<string, object> ResponseData { get; private set; }
	public ErrorCode ResponseErrorCode { get; private set; }
	public string ResponseErrorMessage { get; private set; }

	public string SessionToken { get; set; }

	public static bool IsStaging
	{
		// Outside debug builds this always reads false, whatever the setter has saved.
		get { return DebugManager.IsDebugBuild ? SaveSystem.get_bool(SAVE_KEY_IS_STAGING, false) : false; }
		set { SaveSystem.set_bool(SAVE_KEY_IS_STAGING, value); }
	}
	#endregion

	#region members
	private const string KEY_ACTION = "action";
	private const string KEY_ADVERTISER_ID = "advertiser_id";
	private const string KEY_SESSION_TOKEN = "session_token";
	private const string KEY_VENDOR_ID = "vendor_id";

	private const string SAVE_KEY_IS_STAGING = "RESTfulServerCall::IsStaging";

	private const string URL_DEVELOPMENT = "gcs://tournaments-dev.example/t2rtournaments.php";
	private const string URL_STAGING = "gcs://tournaments-staging.example/t2rtournaments.php";
	private const string URL_RELEASE = "gcs://tournaments.example/t2rtournaments.php";

	/// <summary>
	/// Each action type maps to the path sent under "action". send indexes this map directly, so an
	/// action type with no entry throws KeyNotFoundException.
	/// </summary>
	private static readonly Dictionary<RESTfulActionType, string> ACTIONS = new Dictionary<RESTfulActionType, string>()
	{
		{ RESTfulActionType.TournamentDebugCalculate, "debug/tournament/calculate_tournament" },
		{ RESTfulActionType.TournamentDebugCreate, "debug/tournament/create_tournament" },
		{ RESTfulActionType.TournamentDebugEnd, "debug/tournament/end_tournament" },
		{ RESTfulActionType.TournamentDebugReset, "debug/tournament/reset_tournament" },
		{ RESTfulActionType.TournamentEnroll, "tournament/enroll" },
		{ RESTfulActionType.TournamentGetLeaderboard, "tournament/get_leaderboard" },
		{ RESTfulActionType.TournamentGetPercentile, "tournament/get_percentile" },
		{ RESTfulActionType.TournamentGetState, "tournament/get_tournament_state" },
		{ RESTfulActionType.TournamentPostIncome, "tournament/post_income_per_second" },
	};

	/// <summary>
	/// Codes listed here pass validate_response even though they are not None.
	/// </summary>
	private static List<ErrorCode> ERROR_WHITELIST = new List<ErrorCode>();

	/// <summary>
	/// One connection shared by every call. It stays null until connect_dispatch succeeds.
	/// </summary>
	private static Dispatch s_dispatch = null;
	#endregion

	#region constructors
	/// <summary>
	/// Only stores the action and data; nothing is sent until send runs.
	/// </summary>
	public RESTfulServerCall(RESTfulActionType action, Dictionary<string, object> additional_data = null)
	{
		ActionType = action;
		Data = additional_data;
	}
	#endregion

	#region functions
	public static void send(RESTfulActionType action, Dictionary<string, object> additional_data = null)
	{
		send(action, additional_data, null);
	}

	public static void send(RESTfulActionType action, System.Action<GCServerRelay> callback)
	{
		send(action, null, callback);
	}
	
	/// <summary>
	/// The callback is subscribed before send, so it also fires when send fails at once for lack of
	/// a connection.
	/// </summary>
	public static void send(RESTfulActionType action, Dictionary<string, object> additional_data, System.Action<GCServerRelay> callback)
	{
		RESTfulServerCall server_call = new RESTfulServerCall(action, additional_data);
		if (callback != null)
		{
			server_call.on_call_finished_event += callback;
		}
		server_call.send();
	}

	/// <summary>
	/// Returns false for a null call. A whitelisted code passes only when no keys are required. Any
	/// other non-None code fails. Otherwise every required key must be in ResponseData; for
	/// example, with keys "rank" and "score", a reply holding only "rank" returns false.
	/// </summary>
	public static bool validate_response(RESTfulServerCall server_call, params string[] required_keys)
	{
		if (server_call == null)
		{
			return false;
		}
		
		if (ERROR_WHITELIST.Contains(server_call.ResponseErrorCode))
		{
			return required_keys == null || required_keys.Length == 0;
		}
		
		if ((ErrorCode) server_call.ResponseErrorCode != ErrorCode.None)
		{
			return false;
		}
		return DictHelper.contains_all_keys(server_call.ResponseData, required_keys);
	}
	
	public static void connect_dispatch()
	{
 		string url = get_url();
		if (string.IsNullOrEmpty(url))
		{
			return;
		}

		try
		{
			// A connection failure is swallowed and leaves s_dispatch null; send then finishes
			// with an error code in its callback.
			s_dispatch = Dispatch.connect(url, string.Empty);
		}
		catch (System.Exception)
		{
		}
	}

	/// <summary>
	/// In a debug build, IsStaging chooses between the staging and development URLs. Any other
	/// build gets the release URL.
	/// </summary>
	public static string get_url()
	{
		if (DebugManager.IsDebugBuild)
		{
			return IsStaging ? URL_STAGING : URL_DEVELOPMENT;
		}
		return URL_RELEASE;
	}

	/// <summary>
	/// Steps run in a fixed order: connect if needed, reset the response fields, fill the outgoing
	/// keys, raise the send event, then dispatch. Moving the event after dispatch would drop
	/// whatever handlers add.
	/// </summary>
	public override void send()
	{
		// If dispatch is null, create it before trying to send any more data
		if (s_dispatch == null)
		{
			connect_dispatch();
		}

		// If dispatch is still null, just do a callback with an error
		if (s_dispatch == null)
		{
			// Callers still receive their callback, with null ResponseData and an error code.
			ResponseErrorCode = ErrorCode.UnknownError;
			ResponseErrorMessage = "Unable to connect";
			ResponseData = null;
			invoke_on_call_finished_event();
			return;
		}

		// set up our server call with our information.
		ResponseErrorCode = ErrorCode.None;
		// Clears results left by an earlier send, so a reused call object never carries stale data
		// or errors.
		ResponseErrorMessage = string.Empty;
		ResponseData = null;

		// When the caller passed a dictionary, that same dictionary receives these keys, and any
		// entries with the same names are overwritten.
		Data = Data ?? new Dictionary<string, object>();
		Data[KEY_ACTION] = ACTIONS[ActionType];
		Data[KEY_ADVERTISER_ID] = DeviceUtilities.AdvertiserID;
		Data[KEY_VENDOR_ID] = DeviceUtilities.vendor_id;

		// If any event handlers require the session token, it will be set before the event is invoked
		if (on_restful_server_call_send_event != null)
		{
			on_restful_server_call_send_event(ActionType, Data);
		}
		
		// Running tests?
		if (UnitTestManager.IsSuiteRunning)
		{
			// While a test suite runs, the request is neither sent nor finished. No callback fires
			// unless test code sets a response, for example through debug_set_response_data.
			return;
		}

		// Set dispatch controls
		set_dispatch_controls(s_dispatch);

		// Request data
		s_dispatch.send(Data, process_server_response);
	}

	/// <summary>
	/// Sets ResponseData only; the error code and message keep whatever send left there.
	/// </summary>
	public void debug_set_response_data(Dictionary<string, object> response_data)
	{
		ResponseData = response_data;
	}

	/// <summary>
	/// An "errorstr" key takes priority and copies the server's "code" and message. Without it, a
	/// false "success" becomes UnknownError. Only a successful reply fills ResponseData from
	/// "data". On both error paths ResponseData stays null, as set in send.
	/// </summary>
	protected override void process_server_response(Dictionary<string, object> server_response)
	{
		if (on_restful_server_call_receive_event != null)
		{
			on_restful_server_call_receive_event(ActionType, server_response);
		}

		if (server_response.ContainsKey("errorstr"))
		{
			ResponseErrorCode = (ErrorCode) server_response["code"];
			ResponseErrorMessage = server_response["errorstr"] as string;
			invoke_on_call_finished_event();
			return;
		}

		if (!(bool) server_response["success"])
		{
			ResponseErrorCode = ErrorCode.UnknownError;
			ResponseErrorMessage = "Unknown Error";
			invoke_on_call_finished_event();
			return;
		}

		ResponseErrorCode = ErrorCode.None;
		ResponseData = server_response["data"] as Dictionary<string, object>;
		invoke_on_call_finished_event();
	}

	private void set_dispatch_controls(Dispatch dispatch)
	{
		dispatch.set_control("GCServerCallSystemVersion", 2);
	}
	#endregion


	/// <summary>
	/// None is 0, the following codes count up from 1 (ServerError) to 20 (USER_DATA_NOT_EXISTS),
	/// and UnknownError is fixed at 100. Server "code" values are cast straight to this enum.
	/// </summary>
	public enum ErrorCode
	{
		None = 0,
		ServerError,
		MISSING_NONCE,
		MISSING_KEY,
		MISSING_APP_ID,
		INVALID_JSON,
		INVALID_KEY,
		INVALID_NONCE,
		INVALID_APP_ID,
		MISSING_DEVICE_ID,
		DB_ERROR,
		MISSING_DATA,
		INVALID_DATA,
		NOT_ALLOWED,
		USER_EXISTS,
		USER_NOT_EXISTS,
		TOKEN_EXPIRED,
		TOKEN_INVALID,
		ID_ALREADY_ASSOCIATED,
		USER_DATA_EXISTS,
		USER_DATA_NOT_EXISTS,
		UnknownError = 100,
	}
}
