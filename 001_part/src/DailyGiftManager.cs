/*
 * Manages the daily gift through one saved timestamp, TimeAvailable, which is compared with the
 * current time. The gift day and its tier come from how many daily-gift crates the player has
 * collected, shaped by the total-days and reset variables. get_reward checks IsAvailable and then
 * resolves a reward through a chain of fallbacks. update_reward_data then pushes the next
 * availability to midnight and notifies listeners.
 */
using System;
using System.Diagnostics;

public static class DailyGiftManager
{
	private const string SAVE_KEY_TIME_AVAILABLE = "DailyGiftManager::TimeAvailable";

	private const int MIN_SESSION = 2;

	public const int DAY_COUNT_3 = 3;
	public const int DAY_COUNT_5 = 5;
	public const int DAY_COUNT_7 = 7;

	public static event Action<RewardPlayerResource> on_daily_gift_collected_event;

	public static bool IsAvailable
	{
		get
		{
		    // The gift needs the feature flag on, at least the second session, at least one
		    // unlocked advisor and the wait elapsed.
		    if (ABVariables.DAILY_GIFT_AVAILABLE.Value && Main.Session >= MIN_SESSION && AdvisorManager.NumAdvisorsUnlocked > 0 && !(SecondsRemaining > 0.0))
		    {
		        // The gift is also refused when the clock is out of sync by a day (86400 seconds)
		        // or more.
		        return Main.SecondsOutOfSync < 86400.0;
		    }
		    return false;
		}
	}

	public static int CurrentDay => get_day(Statistics.NumRewardCratesDailyGift);

	public static TierType CurrentTierType => get_tier_type(Statistics.NumRewardCratesDailyGift);

	public static double SecondsRemaining
	{
		get
		{
			// For flagged time cheaters, the earlier of the device time and the current time is
			// used, and the result is clamped at 0. Otherwise the result goes negative once the
			// gift is due.
			if (Main.IsTimeCheater)
			{
				return Math.Max(0.0, TimeAvailable - Math.Min(Main.CurrentTimeDevice, Main.CurrentTime));
			}
			return TimeAvailable - Main.CurrentTime;
		}
	}

	public static double TimeAvailable
	{
		get
		{
			// Defaults to 0 when no value is saved, so the wait counts as already elapsed.
			return SaveSystem.get_double(SAVE_KEY_TIME_AVAILABLE, 0.0);
		}
		private set
		{
			SaveSystem.set_double(SAVE_KEY_TIME_AVAILABLE, value);
		}
	}

	public static RewardBase get_reward()
	{
		if (!IsAvailable)
		{
			return null;
		}
		RewardBase rewardBase = get_gift();
		if (rewardBase == null)
		{
			return null;
		}
		return rewardBase.build(RewardSource.DailyGift);
	}

	/// <summary>
	/// With reset on, the count wraps around: 7 days and 9 gifts give day 2. With reset off, it
	/// stays at the last day, so 9 gifts give day 6.
	/// </summary>
	public static int get_day(int num_gifts_collected)
	{
		int value = ABVariables.DAILY_GIFT_TOTAL_DAYS.Value;
		if (ABVariables.DAILY_GIFT_FINAL_DAY_RESET.Value)
		{
			return num_gifts_collected % value;
		}
		return UnityEngine.Mathf.Min(num_gifts_collected, value - 1);
	}

	public static TierType get_tier_type(int num_gifts_collected)
	{
		int day = get_day(num_gifts_collected);
		// Only 3, 5 or 7 total days have a tier table; any other count gives Invalid.
		switch (ABVariables.DAILY_GIFT_TOTAL_DAYS.Value)
		{
		default:
			return TierType.Invalid;
		case DAY_COUNT_3:
			return get_gift_tier_3_days(day);
		case DAY_COUNT_5:
			return get_gift_tier_5_days(day);
		case DAY_COUNT_7:
			return get_gift_tier_7_days(day);
		}
	}

	public static void update_reward_data(RewardPlayerResource reward)
	{
		TimeAvailable = Main.Midnight;
		if (DailyGiftManager.on_daily_gift_collected_event != null)
		{
			DailyGiftManager.on_daily_gift_collected_event(reward);
		}
	}

	[Conditional("UNITY_EDITOR")]
	[Conditional("DEBUG")]
	public static void debug_trigger_early(double seconds = 0.0)
	{
		TimeAvailable = Main.CurrentTime + seconds;
	}

	private static TierType get_gift_tier_3_days(int day)
	{
		switch (day)
		{
		default:
			return TierType.Invalid;
		case 0:
			return TierType.Bronze;
		case 1:
			return TierType.Silver;
		case 2:
			return TierType.Gold;
		}
	}

	private static TierType get_gift_tier_5_days(int day)
	{
		switch (day)
		{
		default:
			return TierType.Invalid;
		case 0:
			return TierType.Bronze;
		case 1:
			return TierType.Bronze;
		case 2:
			return TierType.Silver;
		case 3:
			return TierType.Silver;
		case 4:
			return TierType.Gold;
		}
	}

	private static TierType get_gift_tier_7_days(int day)
	{
		switch (day)
		{
		default:
			return TierType.Invalid;
		case 0:
			return TierType.Bronze;
		case 1:
			return TierType.Bronze;
		case 2:
			return TierType.Bronze;
		case 3:
			return TierType.Bronze;
		case 4:
			return TierType.Silver;
		case 5:
			return TierType.Silver;
		case 6:
			return TierType.Gold;
		}
	}

	/// <summary>
	/// Tries, in order: a preset resource for this collection count with the current tier, then
	/// that resource alone, then any reward of the tier, then Bronze. Returns null if all of them
	/// fail.
	/// </summary>
	private static RewardBase get_gift()
	{
		RewardBase rewardBase = null;
		TierType currentTierType = CurrentTierType;
		if (RewardManager.PRESET_REWARDS.is_index_valid(Statistics.NumRewardCratesDailyGift))
		{
			PlayerResourceType type = RewardManager.PRESET_REWARDS[Statistics.NumRewardCratesDailyGift];
			rewardBase = RewardManager.get_reward(currentTierType, type, RewardSource.DailyGift);
			if (rewardBase == null)
			{
				rewardBase = RewardManager.get_reward(type, RewardSource.DailyGift);
			}
		}
		if (rewardBase == null)
		{
			rewardBase = RewardManager.get_reward(currentTierType, RewardSource.DailyGift);
		}
		if (rewardBase == null && currentTierType != TierType.Bronze)
		{
			rewardBase = RewardManager.get_reward(TierType.Bronze, RewardSource.DailyGift);
		}
		return rewardBase;
	}
}
