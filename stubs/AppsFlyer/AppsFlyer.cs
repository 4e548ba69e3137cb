// Stands in for the AppsFlyer attribution SDK: events and purchases are kept, not sent.
using System.Collections.Generic;

public class AppsFlyer
{
	// What the game tracked, for tests to read.
	public static readonly List<string> Events = new List<string>();
	public static readonly List<string> Purchases = new List<string>();

	public static void track_event(string event_id)
	{
		Events.Add(event_id);
	}

	public static void track_purchase(string usd_price)
	{
		Purchases.Add(usd_price);
	}
}
