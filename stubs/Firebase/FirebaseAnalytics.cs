// Stands in for the Firebase analytics SDK: events are kept, not sent.
using System.Collections.Generic;

public class FirebaseAnalytics
{
	// The events logged with their parameters, for tests to read.
	public static readonly List<KeyValuePair<string, Dictionary<string, string>>> Events = new List<KeyValuePair<string, Dictionary<string, string>>>();

	public static void log_event(string event_name, Dictionary<string, string> parameters)
	{
		Events.Add(new KeyValuePair<string, Dictionary<string, string>>(event_name, parameters));
	}
}
