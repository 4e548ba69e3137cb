/*
 * Holds one metric event for the tracking code. Every shorter constructor forwards to the
 * six-argument one, which leaves any type that was not given as null. Missing additional data
 * becomes an empty dictionary. The value is kept as an object, so HasEventValue and ValueToString
 * can tell an absent value from a zero.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// One metric event: its name, up to three category types, extra key/value data and an optional
/// value.
/// </summary>
public class MetricEventData
{
	/// <summary>
	/// Null means the event carries no value; a boxed 0 still counts as one.
	/// </summary>
	private object m_value;

	public string EventName { get; private set; }
	public string PrimaryType { get; private set; }
	public string SecondaryType { get; private set; }
	public string TertiaryType { get; private set; }

	/// <summary>
	/// Never null, so callers can add to it.
	/// </summary>
	public Dictionary<string, string> AdditionalData { get; private set; }

	public bool HasEventValue { get { return m_value != null; } }

	/// <summary>
	/// Invariant culture writes 1.5 as "1.5" whatever the device locale is; a null value gives an
	/// empty string.
	/// </summary>
	public string ValueToString { get { return Convert.ToString(m_value, CultureInfo.InvariantCulture); } }

	public MetricEventData(string event_name, string primary_type, Dictionary<string, string> additional_data)
		: this(event_name, primary_type, null, null, additional_data, null)
	{
	}

	public MetricEventData(string event_name, string primary_type, string secondary_type, Dictionary<string, string> additional_data)
		: this(event_name, primary_type, secondary_type, null, additional_data, null)
	{
	}

	public MetricEventData(string event_name, string primary_type, string secondary_type, string tertiary_type, Dictionary<string, string> additional_data)
		: this(event_name, primary_type, secondary_type, tertiary_type, additional_data, null)
	{
	}

	/// <summary>
	/// Unlike the other short overloads, this one takes a value but has no tertiary type.
	/// </summary>
	public MetricEventData(string event_name, string primary_type, string secondary_type, Dictionary<string, string> additional_data, object value)
		: this(event_name, primary_type, secondary_type, null, additional_data, value)
	{
	}

	public MetricEventData(string event_name, string primary_type, string secondary_type, string tertiary_type, Dictionary<string, string> additional_data, object value)
	{
		EventName = event_name;
		PrimaryType = primary_type;
		SecondaryType = secondary_type;
		TertiaryType = tertiary_type;
		AdditionalData = additional_data ?? new Dictionary<string, string>();
		m_value = value;
	}
}
