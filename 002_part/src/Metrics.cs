using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Hands metric events to the analytics services the level names (Flurry, Firebase, AppsFlyer)
/// and keeps the local ones, each with the global data added. Events the experiment service has
/// turned off are dropped unless they are vital.
/// </summary>
public static class Metrics
{
	private const MetricsLevel DEFAULT_LEVEL = MetricsLevel.LOCAL | MetricsLevel.FLURRY | MetricsLevel.FIREBASE;
	private const MetricsLevel ALL_SERVICES = MetricsLevel.LOCAL | MetricsLevel.FLURRY | MetricsLevel.FIREBASE | MetricsLevel.APPSFLYER;

	private static event Action s_on_initialized;
	private static Dictionary<string, string> s_global_event_data = new Dictionary<string, string>();
	private static List<MetricEventData> s_local_events = new List<MetricEventData>();

	/// <summary>
	/// A listener added after initialization is called at once.
	/// </summary>
	public static event Action OnInitializedEvent
	{
		add
		{
			if (IsInitialized)
				value();
			else
				s_on_initialized += value;
		}
		remove { s_on_initialized -= value; }
	}

	public static bool IsInitialized { get; private set; }

	/// <summary>
	/// The events kept on this device, oldest first.
	/// </summary>
	public static List<MetricEventData> LocalEvents { get { return s_local_events; } }

	/// <summary>
	/// Called once the advertiser id is known; runs the initialized listeners.
	/// </summary>
	public static void initialize(string advertiser_id, bool is_first_session, bool is_debug_build)
	{
		if (IsInitialized)
			return;

		IsInitialized = true;

		Action listeners = s_on_initialized;
		s_on_initialized = null;
		if (listeners != null)
			listeners();
	}

	/// <summary>
	/// Sets a value added to every event; a later call with the same key replaces it.
	/// </summary>
	public static void add_global_event_data(string key, string value)
	{
		s_global_event_data[key] = value;
	}

	public static void track_event(MetricEventData data, MetricsLevel level = DEFAULT_LEVEL)
	{
		bool is_vital = (level & MetricsLevel.Vital) != 0;
		if (!is_vital && !ABTestManager.Instance.is_event_enabled(data.EventName))
			return;

		// The event's own values win over global ones of the same key.
		foreach (KeyValuePair<string, string> pair in s_global_event_data)
		{
			if (!data.AdditionalData.ContainsKey(pair.Key))
				data.AdditionalData[pair.Key] = pair.Value;
		}

		if (is_vital)
			level |= ALL_SERVICES;

		string name = full_event_name(data);
		if ((level & MetricsLevel.LOCAL) != 0)
			s_local_events.Add(data);
		if ((level & MetricsLevel.FLURRY) != 0)
			Flurry.log_event(name, data.AdditionalData);
		if ((level & MetricsLevel.FIREBASE) != 0)
			FirebaseAnalytics.log_event(name, data.AdditionalData);
		if ((level & MetricsLevel.APPSFLYER) != 0)
			AppsFlyer.track_event(name);
	}

	/// <summary>
	/// JSON text of the value, indented, each line after the first starting with indent.
	/// </summary>
	public static string object_to_formatted_json_string(object value, string indent)
	{
		string json = JsonConvert.SerializeObject(value, Formatting.Indented);
		return json.Replace("\n", "\n" + indent);
	}

	/// <summary>
	/// The types and the name joined with '|', e.g. "UI|Dialogs|Pressed".
	/// </summary>
	private static string full_event_name(MetricEventData data)
	{
		List<string> parts = new List<string>(4);
		if (!string.IsNullOrEmpty(data.PrimaryType)) parts.Add(data.PrimaryType);
		if (!string.IsNullOrEmpty(data.SecondaryType)) parts.Add(data.SecondaryType);
		if (!string.IsNullOrEmpty(data.TertiaryType)) parts.Add(data.TertiaryType);
		parts.Add(data.EventName);
		return string.Join("|", parts.ToArray());
	}
}
