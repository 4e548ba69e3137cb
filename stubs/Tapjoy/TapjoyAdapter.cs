// Stands in for the Tapjoy plug-in's adapter: connected at once, its offer view never shows here, and completed actions are kept.
using System.Collections.Generic;

public static class TapjoyAdapter
{
	public enum Method
	{
		SYNCHRONOUS,
		ASYNC_IMMEDIATE,
		ASYNC_DELAYED,
	}

	// The actions reported complete, for tests to read.
	public static readonly List<string> CompletedActions = new List<string>();

	public static bool IsInitialized
	{
		get { return true; }
	}

	public static bool IsViewShowing
	{
		get { return false; }
	}

	public static Method RewardMethod { get; set; }

	public static void action_complete(string action_id)
	{
		CompletedActions.Add(action_id);
	}
}
