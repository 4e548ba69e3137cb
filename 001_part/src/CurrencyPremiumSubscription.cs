/*
 * Tracks a 30-day premium-currency subscription that pays out once per day. start either opens a
 * new period or extends one still running. collect pays when CollectTime has been reached and
 * EndTime not passed, then schedules the next payout at Main.Midnight or, with no full day left,
 * resets both times to zero and fires the end event. All times and counters persist in SaveSystem
 * and default to 0.
 */
using UnityEngine;

using System;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

public static class CurrencyPremiumSubscription
{
	public static event Action on_currency_premium_subscription_start_event;
	public static event Action on_currency_premium_subscription_end_event;

	/// <summary>
	/// PriceTier.Hundred marks the configured maximum as not yet resolved; IsAvailable resolves it
	/// on first use.
	/// </summary>
	private static PriceTier s_price_tier_max = PriceTier.Hundred;

	private const int NUM_DAYS = 30;

	private const string SAVE_KEY_COLLECTED_AMOUNT = "CurrencyPremiumSubscription::CollectedAmount";
	private const string SAVE_KEY_COLLECTED_DAYS = "CurrencyPremiumSubscription::CollectedDays";
	private const string SAVE_KEY_COLLECT_TIME = "CurrencyPremiumSubscription::CollectTime";
	private const string SAVE_KEY_TIME_END = "CurrencyPremiumSubscription::EndTime";

    public static bool IsAvailable
    {
        get
        {
            // Returns false if the feature is disabled or the level is too low. Players with no
            // IAP purchase qualify outright; payers qualify only if the tier for ProductTier.Zero
            // is below the configured maximum.
            if (!((ABVariable<bool>)ABVariables.CURRENCY_PREMIUM_SUBSCRIPTION_ENABLED).Value)
                return false;
            if (PlayerManager.Level < ((ABVariable<int>)ABVariables.CURRENCY_PREMIUM_SUBSCRIPTION_REQUIRED_LEVEL).Value)
                return false;
            if (!ProductManager.HasPurchasedProductIAP)
                return true;

            if (s_price_tier_max == PriceTier.Hundred)
            {
                s_price_tier_max = ProductManager.get_price_tier(((ABVariable<string>)ABVariables.CURRENCY_PREMIUM_SUBSCRIPTION_PRICE_TIER_MAX).Value);
            }

            return ProductManager.get_price_tier(ProductTier.Zero) < s_price_tier_max;
        }
    }

	public static double SecondsRemaining
	{
		get
		{
			return EndTime - Main.CurrentTime;
		}
	}

	public static double SecondsUntilCollect
	{
		get
		{
			return CollectTime - Main.CurrentTime;
		}
	}

	public static int DaysRemaining
	{
		get
		{
			// Counts whole days only: 1.5 days left gives 1, and a time after EndTime gives a
			// negative count.
			return (int)Math.Floor(SecondsRemaining / (double)Main.SECONDS_IN_DAY);
		}
	}

	public static double AmountPerDay
	{
		get
		{
            double amount = ((ABVariable<int>)ABVariables.CURRENCY_PREMIUM_SUBSCRIPTION_AMOUNT).Value;
			// Rounds up after applying the VIP coefficient: 100 with coefficient 0.155 gives
			// 115.5, which becomes 116.
			return Math.Ceiling(amount + amount * VIPManager.CoefficientCurrencyPremium);
		}
	}

	public static double AmountTotal
	{
		get
		{
			return AmountPerDay * 30;
		}
	}

	public static double AmountCollected {
		get {
			return SaveSystem.get_double (SAVE_KEY_COLLECTED_AMOUNT, 0);
		}
		private set {
			SaveSystem.set_double (SAVE_KEY_COLLECTED_AMOUNT, value);
		}
	}

	public static bool CanCollect
	{
		get
		{
			// Both bounds are inclusive, so a collection exactly at EndTime still counts.
			return Main.CurrentTime <= EndTime && Main.CurrentTime >= CollectTime;
		}
	}

	public static double CollectedDays
	{
		get
		{
			return SaveSystem.get_double(SAVE_KEY_COLLECTED_DAYS, 0);
		}
		private set
		{
			SaveSystem.set_double(SAVE_KEY_COLLECTED_DAYS, value);
		}
	}

	public static double CollectTime
	{
		get
		{
			return SaveSystem.get_double(SAVE_KEY_COLLECT_TIME, 0);
		}
		private set
		{
			SaveSystem.set_double(SAVE_KEY_COLLECT_TIME, value);
		}
	}

	public static double EndTime
	{
		get
		{
			return SaveSystem.get_double(SAVE_KEY_TIME_END, 0);
		}
		private set
		{
			SaveSystem.set_double(SAVE_KEY_TIME_END, value);
		}
	}

	[Conditional("DEBUG")]
	[Conditional("UNITY_EDITOR")]
	public static void debug_end_early(double seconds)
	{
		EndTime = Main.CurrentTime + seconds;

		if (on_currency_premium_subscription_end_event != null)
		{
			on_currency_premium_subscription_end_event();
		}
	}
		
	[Conditional("DEBUG")]
	[Conditional("UNITY_EDITOR")]
	public static void debug_start_early()
	{
		start();
	}

	public static void start()
	{
		// An expired subscription restarts with EndTime 29 days after Main.Midnight and
		// CollectTime now, so the first day can be collected at once. A running one gets 30 more
		// days added to its current end.
		if (EndTime < Main.CurrentTime)
		{
			EndTime = Main.Midnight + (Main.SECONDS_IN_DAY * 29);
			CollectTime = Main.CurrentTime;
		}
		else
		{
			EndTime += Main.SECONDS_IN_DAY * 30;
		}

		if (on_currency_premium_subscription_start_event != null)
		{
			on_currency_premium_subscription_start_event();
		}
	}

	public static void collect()
	{
		if (!CanCollect)
			return;

        // Records the configured base amount, not the VIP-adjusted AmountPerDay that is actually
        // granted below.
        AmountCollected += ((ABVariable<int>)ABVariables.CURRENCY_PREMIUM_SUBSCRIPTION_AMOUNT).Value;

		CollectedDays++;

		// Grants AmountPerDay of premium currency and the same amount of VIP.
		PlayerResourceManager.add_amount(PlayerResourceType.CurrencyPremium, AmountPerDay, PlayerResourceSource.IAPSubscription);
        PlayerResourceManager.add_amount(PlayerResourceType.VIP, AmountPerDay, PlayerResourceSource.IAPSubscription);

		// With at least one full day left, the next collection waits for Main.Midnight. Otherwise
		// both times are zeroed, which makes the next start open a fresh period.
		if (DaysRemaining > 0)
		{
			CollectTime = Main.Midnight;
		}
		else
		{
			CollectTime = EndTime = 0;

			if (on_currency_premium_subscription_end_event != null)
			{
				on_currency_premium_subscription_end_event();
			}
		}
	}
}
