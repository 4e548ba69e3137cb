// Stands in for the Leanplum SDK: no server; Start succeeds at once with the variables' own values, and what the game sends is kept.
using System;
using System.Collections.Generic;

namespace LeanplumSDK
{
	public static class Leanplum
	{
		static event Action s_variables_changed;
		static event Action s_variables_changed_and_no_downloads_pending;
		static event Action<bool> s_started;

		public static bool HasStarted { get; private set; }
		public static string UserId { get; private set; }

		// Attributes set and states advanced to, for tests to read.
		public static readonly Dictionary<string, object> UserAttributes = new Dictionary<string, object>();
		public static readonly List<string> States = new List<string>();

		// As in the SDK, a handler added after the start runs at once.
		public static event Action VariablesChanged
		{
			add { s_variables_changed += value; if (HasStarted) value(); }
			remove { s_variables_changed -= value; }
		}

		public static event Action VariablesChangedAndNoDownloadsPending
		{
			add { s_variables_changed_and_no_downloads_pending += value; if (HasStarted) value(); }
			remove { s_variables_changed_and_no_downloads_pending -= value; }
		}

		public static event Action<bool> Started
		{
			add { s_started += value; if (HasStarted) value(true); }
			remove { s_started -= value; }
		}

		public static void SetAppVersion(string version)
		{
		}

		public static void SetDeviceId(string device_id)
		{
		}

		public static void SetGcmSenderId(string sender_id)
		{
		}

		public static void SetAppIdForDevelopmentMode(string app_id, string access_key)
		{
		}

		public static void SetAppIdForProductionMode(string app_id, string access_key)
		{
		}

		public static void SetNetworkTimeout(int seconds, int download_seconds)
		{
		}

		public static void Start(Dictionary<string, object> attributes)
		{
			Start(null, attributes);
		}

		public static void Start(string user_id, Dictionary<string, object> attributes)
		{
			if (user_id != null)
			{
				UserId = user_id;
			}
			SetUserAttributes(attributes);
			HasStarted = true;
			if (s_started != null)
			{
				s_started(true);
			}
			ForceContentUpdate();
		}

		public static void SetUserId(string user_id)
		{
			UserId = user_id;
		}

		public static void SetUserAttributes(Dictionary<string, object> attributes)
		{
			foreach (KeyValuePair<string, object> attribute in attributes)
			{
				UserAttributes[attribute.Key] = attribute.Value;
			}
		}

		// The variables keep their values; listeners hear that the content is up to date.
		public static void ForceContentUpdate()
		{
			if (s_variables_changed != null)
			{
				s_variables_changed();
			}
			if (s_variables_changed_and_no_downloads_pending != null)
			{
				s_variables_changed_and_no_downloads_pending();
			}
		}

		public static void AdvanceTo(string state)
		{
			States.Add(state);
		}

		public static void AdvanceTo(string state, Dictionary<string, object> parameters)
		{
			States.Add(state);
		}

		public static void AdvanceTo(string state, string info)
		{
			States.Add(state);
		}

		public static void AdvanceTo(string state, string info, Dictionary<string, object> parameters)
		{
			States.Add(state);
		}

		public static void PauseState()
		{
		}

		public static void ResumeState()
		{
		}
	}
}
