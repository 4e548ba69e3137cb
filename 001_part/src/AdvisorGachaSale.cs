/*
 * Runs a timed discount on advisor gacha spins. setup subscribes to level-change and purchase
 * events and reads a configured end date. If the spin-purchase delay, the last-sale delay and the
 * session threshold have all run out, it replaces that date with an automatic sale lasting a
 * configured duration from now, then fires the start event if the sale is live. check_requirements
 * decides eligibility on level, install age and a spending bucket. The purchase session and the
 * purchase and last-sale times persist in SaveSystem.
 */
using UnityEngine;

using System;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

public static class AdvisorGachaSale
{
	public static event Action on_advisor_gacha_start_event;

	/// <summary>
	/// Unset saved times read back as Main.InstallTime and the unset session reads as 0, so a
	/// player with no history counts every delay from install.
	/// </summary>
	private static string SAVE_KEY_SESSION_ADVISOR_PURCHASE = "AdvisorGachaSale::SessionAdvisorPurchase";
	private static string SAVE_KEY_TIME_ADVISOR_PURCHASE = "AdvisorGachaSale::TimeAdvisorPurchase";
	private static string SAVE_KEY_TIME_LAST_SALE = "AdvisorGachaSale::TimeLastSale";

	/// <summary>
	/// Stays false until check_requirements runs, and SecondsRemaining reads zero while it is
	/// false.
	/// </summary>
	public static bool AreRequirementsMet { get; private set; }

	public static DateTime EndDate { get; private set; }

	/// <summary>
	/// EndDate expressed as seconds after Main.DEFAULT_DATE, the value SecondsRemaining subtracts
	/// Main.CurrentTime from.
	/// </summary>
	public static double EndTime { get; private set; }

	public static bool IsAvailable
	{
		get
		{
			return SecondsRemaining > 0.0d;
		}
	}

	/// <summary>
	/// Goes negative once the sale has ended, which IsAvailable treats the same as zero.
	/// </summary>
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
	/// Example: delay 86400, purchase at 1000 and now 50000 gives 86400 - 49000 = 37400. Once the
	/// delay has passed, the result is floored at zero.
	/// </summary>
	public static double SecondsRemainingAutoAdvisorPurchase
	{
		get
		{
            return Math.Max(ABVariables.ADVISOR_GACHA_SALE_AUTO_DELAY_SPIN.Value - (Main.CurrentTime - TimeAdvisorPurchase), 0.0d);
		}
	}

	public static double SecondsRemainingAutoLastSale
	{
		get
		{
            return Math.Max(ABVariables.ADVISOR_GACHA_SALE_AUTO_DELAY_SALE.Value - (Main.CurrentTime - TimeLastSale), 0.0d);
		}
	}

	/// <summary>
	/// Example: threshold 3, purchase in session 5, now session 6 gives 3 - 1 = 2 sessions left.
	/// </summary>
	public static int SessionsRemainingAuto
	{
		get
		{
            return Mathf.Max(ABVariables.ADVISOR_GACHA_SALE_AUTO_SESSION_THRESHOLD.Value - (Main.Session - SessionAdvisorPurchase), 0);
		}
	}

	public static int SessionAdvisorPurchase
	{
		get
		{
			return SaveSystem.get_int(SAVE_KEY_SESSION_ADVISOR_PURCHASE, 0);
		}
		private set
		{
			SaveSystem.set_int(SAVE_KEY_SESSION_ADVISOR_PURCHASE, value);
		}
	}

	public static double TimeAdvisorPurchase
	{
		get
		{
			return SaveSystem.get_double(SAVE_KEY_TIME_ADVISOR_PURCHASE, Main.InstallTime);
		}
		private set
		{
			SaveSystem.set_double(SAVE_KEY_TIME_ADVISOR_PURCHASE, value);
		}
	}

	public static double TimeLastSale
	{
		get
		{
			return SaveSystem.get_double(SAVE_KEY_TIME_LAST_SALE, Main.InstallTime);
		}
		private set
		{
			SaveSystem.set_double(SAVE_KEY_TIME_LAST_SALE, value);
		}
	}

	/// <summary>
	/// The Conditional attributes strip calls unless DEBUG or UNITY_EDITOR is defined. This moves
	/// the end to the given seconds from now and re-fires the start event.
	/// </summary>
	[Conditional("UNITY_EDITOR")]
	[Conditional("DEBUG")]
	public static void debug_end_early(double seconds)
	{
		EndDate = Main.Date.AddSeconds(seconds);
		EndTime = (EndDate - Main.DEFAULT_DATE).TotalSeconds;

		if (on_advisor_gacha_start_event != null)
		{
			on_advisor_gacha_start_event();
		}
	}

	[Conditional("DEBUG")]
	[Conditional("UNITY_EDITOR")]
	public static void debug_start_early()
	{
		EndDate = Main.Date.AddDays(1);
		EndTime = (EndDate - Main.DEFAULT_DATE).TotalSeconds;

		if (on_advisor_gacha_start_event != null)
		{
			on_advisor_gacha_start_event();
		}
	}

	public static void setup()
	{
		// add_listeners removes the handlers before adding them, so calling setup again does not
		// double-subscribe.
		add_listeners();

        EndDate = GameHelperTycoon.get_date(ABVariables.ADVISOR_GACHA_SALE_END_DATE);

        // An automatic sale starts only when all three counters are zero; otherwise the configured
        // end date stands.
        if (SecondsRemainingAutoAdvisorPurchase == 0 && SecondsRemainingAutoLastSale == 0 && SessionsRemainingAuto == 0)
        {
            EndDate = Main.Date.AddSeconds(ABVariables.ADVISOR_GACHA_SALE_AUTO_DURATION.Value);
        }

		EndTime = (EndDate - Main.DEFAULT_DATE).TotalSeconds;

		// Must run after EndTime is set, because the IsAvailable test inside check_requirements
		// reads EndTime.
		check_requirements();

		if (IsAvailable)
		{
			if (on_advisor_gacha_start_event != null)
			{
				on_advisor_gacha_start_event();
			}
		}
	}

	public static void check_requirements()
	{
		// Reset first so that any early return leaves the sale unavailable.
		AreRequirementsMet = false;

        if (PlayerManager.Level < ABVariables.ADVISOR_GACHA_SALE_REQUIRED_LEVEL.Value)
        {
            return;
        }

        if (Main.SecondsSinceInstall < ABVariables.ADVISOR_GACHA_SALE_NEW_USER_RESTRICTION_TIME.Value)
        {
            return;
        }

        // Spin count below the bottom cutoff uses the none flag, below the top cutoff the medium
        // flag, and anything else the heavy flag; each flag is a configured bool.
        if (Statistics.NumCurrencyPremiumGacha < ABVariables.ADVISOR_GACHA_SALE_TARGETING_CUTOFF_BOTTOM.Value)
        {
            AreRequirementsMet = ABVariables.ADVISOR_GACHA_SALE_TARGETING_SPIN_NONE.Value;
        }
        else if (Statistics.NumCurrencyPremiumGacha < ABVariables.ADVISOR_GACHA_SALE_TARGETING_CUTOFF_TOP.Value)
        {
            AreRequirementsMet = ABVariables.ADVISOR_GACHA_SALE_TARGETING_SPIN_MEDIUM.Value;
        }
        else
        {
            AreRequirementsMet = ABVariables.ADVISOR_GACHA_SALE_TARGETING_SPIN_HEAVY.Value;
        }

        // A check that passes while a sale is running restarts the last-sale delay, including
        // checks fired by level-ups.
        if (IsAvailable)
        {
            TimeLastSale = Main.CurrentTime;
        }
	}

	public static double get_max_percent_off()
	{
		return Math.Max(get_percent_off(TierType.Silver), get_percent_off(TierType.Gold));
	}

	/// <summary>
	/// Example: base 100 and sale price 75 gives 1 - 0.75 = 0.25. Tiers other than Silver and Gold
	/// leave base_price at zero and return 0, as does an unavailable sale.
	/// </summary>
	public static double get_percent_off(TierType tier_type)
	{
		if (!IsAvailable || tier_type == TierType.None)
			return 0.0d;

		double base_price = 0.0d;
		double sale_price = 0.0d;

		switch (tier_type) {
		case TierType.Silver:
            base_price = ABVariables.ADVISOR_SPIN_PRICE_SILVER.Value;
            sale_price = ABVariables.ADVISOR_GACHA_SALE_SPIN_PRICE_SILVER.Value;
			break;
		case TierType.Gold:
            base_price = ABVariables.ADVISOR_SPIN_PRICE_GOLD.Value;
            sale_price = ABVariables.ADVISOR_GACHA_SALE_SPIN_PRICE_GOLD.Value;
			break;
		}

		if (base_price == 0.0d)
			return 0.0d;
		return 1.0d - sale_price / base_price;
	}

	/// <summary>
	/// Returns the undiscounted configured price whether or not a sale is running; any other tier
	/// gives 0.
	/// </summary>
	public static double get_default_price(TierType tier_type)
	{
        switch (tier_type)
        {
        case TierType.Silver:
            return ABVariables.ADVISOR_SPIN_PRICE_SILVER.Value;
        case TierType.Gold:
            return ABVariables.ADVISOR_SPIN_PRICE_GOLD.Value;
        }

		return 0.0d;
	}

	private static void add_listeners()
	{
		remove_listeners();

		PlayerManager.on_player_level_changed_event += on_player_level_changed_listener;
		ProductBase.on_product_purchased_event += on_product_purchased_listener;
	}

	private static void remove_listeners()
	{
		PlayerManager.on_player_level_changed_event -= on_player_level_changed_listener;
		ProductBase.on_product_purchased_event -= on_product_purchased_listener;
	}

	private static void on_player_level_changed_listener()
	{
		check_requirements();
	}

	private static void on_product_purchased_listener(ProductBase product, ProductSource source)
	{
		// Only advisor spin purchases are recorded. They restart the session and time delays and
		// then re-evaluate eligibility.
		if (!(product is ProductAdvisorGachaSpin))
			return;

		SessionAdvisorPurchase = Main.Session;
		TimeAdvisorPurchase = Main.CurrentTime;

		check_requirements();
	}
}
