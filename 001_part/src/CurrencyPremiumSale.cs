/*
 * Runs a timed premium-currency sale whose end date comes only from configuration. setup
 * subscribes to level changes, converts the end date to EndTime, checks eligibility and fires the
 * start event if the sale is live. Nothing is persisted, so EndDate and EndTime live only in
 * memory until setup runs again.
 */
using UnityEngine;

using System;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

public static class CurrencyPremiumSale
{
	public static event Action on_currency_premium_sale_start_event;

	public static bool AreRequirementsMet { get; private set; }

	public static DateTime EndDate { get; private set; }

	public static double EndTime { get; private set; }

	public static bool IsAvailable
	{
		get
		{
			return SecondsRemaining > 0.0d;
		}
	}

	public static double SecondsRemaining
	{
		get
		{
			if (!AreRequirementsMet)
				return 0.0d;
			return EndTime - Main.CurrentTime;
		}
	}

	/// <summary>
	/// Unlike debug_start_early, this shortens the sale without raising any event.
	/// </summary>
	[Conditional("UNITY_EDITOR")]
	[Conditional("DEBUG")]
	public static void debug_end_early(double seconds)
	{
		EndDate = Main.Date.AddSeconds(seconds);
		EndTime = (EndDate - Main.DEFAULT_DATE).TotalSeconds;
	}

	[Conditional("DEBUG")]
	[Conditional("UNITY_EDITOR")]
	public static void debug_start_early()
	{
		EndDate = Main.Date.AddDays(1);
		EndTime = (EndDate - Main.DEFAULT_DATE).TotalSeconds;

		// Eligibility is re-checked, but the start event fires even if requirements fail.
		check_requirements();

		if (CurrencyPremiumSale.on_currency_premium_sale_start_event != null)
		{
			CurrencyPremiumSale.on_currency_premium_sale_start_event();
		}
	}

	public static void setup()
	{
        add_listeners();

        EndDate = GameHelperTycoon.get_date(ABVariables.CURRENCY_PREMIUM_SALE_END_DATE);

		EndTime = (EndDate - Main.DEFAULT_DATE).TotalSeconds;

		check_requirements();

		if (IsAvailable)
		{
			if (CurrencyPremiumSale.on_currency_premium_sale_start_event != null)
			{
				CurrencyPremiumSale.on_currency_premium_sale_start_event();
			}
		}
	}

	/// <summary>
	/// Eligible only with the required level and after the new-user restriction period since
	/// install. A level change re-runs this check but leaves the end date alone.
	/// </summary>
	public static void check_requirements()
	{
		AreRequirementsMet = false;

        if (PlayerManager.Level < ABVariables.CURRENCY_PREMIUM_SALE_REQUIRED_LEVEL.Value)
        {
            return;
        }

        if (Main.SecondsSinceInstall < ABVariables.CURRENCY_PREMIUM_SALE_NEW_USER_RESTRICTION_TIME.Value)
        {
            return;
        }

        AreRequirementsMet = true;
	}

	private static void add_listeners()
	{
		remove_listeners();

		PlayerManager.on_player_level_changed_event += on_player_level_changed_listener;
	}

	private static void remove_listeners()
	{
		PlayerManager.on_player_level_changed_event -= on_player_level_changed_listener;
	}

	private static void on_player_level_changed_listener()
	{
		check_requirements();
	}
}
