/*
 * Runs a twelve-slot prize wheel paid for with wheel tokens. fetch_rewards fills a static list
 * from one of three serialized tables, chosen by an A/B variable, and fetch_reward_won draws a
 * weighted reward from that list. The list is shared with is_jackpot and get_probability_info, so
 * fetch_rewards must run before a spin can succeed. A saved jackpot cooldown counts down on each
 * non-jackpot spin and resets after a jackpot. Daily video watches grant extra tokens up to a
 * limit, with the counter reset lazily at midnight. The rest are unit tests and editor
 * normalization of reward types.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

///////////////////////////////////////////////////////////////////////////////
/// FortuneWheelManager
///////////////////////////////////////////////////////////////////////////////
public class FortuneWheelManager : MonoBehaviourSingletonTycoon<FortuneWheelManager>
{
	public const int NUM_REWARDS = 12;

	const string SAVE_KEY_JACKPOT_COOLDOWN = "FortuneWheelManager::JackpotCooldown";
	const string SAVE_KEY_NUM_VIDEOS = "FortuneWheelManager::NumVideos";
	const string SAVE_KEY_TIME_VIDEO_RESET = "FortuneWheelManager::TimeVideoReset";

	/// <summary>
	/// Slots 0 and 6 of the wheel are the jackpots; is_jackpot and the spin filter both rely on
	/// these positions.
	/// </summary>
	readonly static int[] JACKPOT_INDICES = { 0, 6 };

	//  Requirements to unlock the wheel
	const int MIN_SESSION = 2;

	[SerializeField] List<RewardPlayerResource> m_rewards_00;
	[SerializeField] List<RewardPlayerResource> m_rewards_01;
	[SerializeField] List<RewardPlayerResource> m_rewards_02;
	[SerializeField] int m_jackpot_cooldown;

	/// <summary>
	/// Shared static wheel contents; empty until fetch_rewards runs.
	/// </summary>
	static List<RewardPlayerResource> s_rewards = new List<RewardPlayerResource>(NUM_REWARDS);
	/// <summary>
	/// The cost of one spin: one wheel token.
	/// </summary>
	static PlayerResourceDelta s_token_fortune_wheel = new PlayerResourceDelta(
		PlayerResourceType.TokenFortuneWheel, 1);

	///////////////////////////////////////////////////////////////////////////
	/// Properties
	///////////////////////////////////////////////////////////////////////////
	public static int IndexOfReward { get; private set; }

	public static string DescriptionUnavailable
	{
		get
		{
			// Checks only session and advisor count; the clock condition in IsAvailable has no
			// message here.
			if (Main.Session < MIN_SESSION)
			{
				return Localization.Get("DESCRIPTION_LOCKED_KEEP_PLAYING");
			}
			if (AdvisorManager.NumAdvisorsUnlocked == 0)
			{
				return Localization.Get("DESCRIPTION_LOCKED_ADVISOR");
			}

			return string.Empty;
		}
	}

	public static bool IsAvailable
	{
		get { return Main.Session >= MIN_SESSION &&
				AdvisorManager.NumAdvisorsUnlocked > 0 &&
				Main.SecondsOutOfSync < 86400d; }
	}

	public static bool IsIncentAvailable
	{
		get
		{
			// This getter writes saved state. Once the stored reset time has passed (it starts at
			// 0), reading it zeroes the count and sets the next reset to midnight.
			if (TimeVideoReset < Main.CurrentTime)
			{
				NumVideosWatched = 0;
				TimeVideoReset = Main.Midnight;
			}

			return NumVideosWatched < ABVariables.FORTUNE_WHEEL_NUM_DAILY_VIDEOS.Value &&
				   IncentivizeManager.IsVideoAvailable;
		}
	}

	public static int JackpotCooldown
	{
		// Falls back to the serialized m_jackpot_cooldown, read through Data, until a value is
		// saved.
		get { return SaveSystem.get_int(SAVE_KEY_JACKPOT_COOLDOWN,
			Data.m_jackpot_cooldown); }
		private set { SaveSystem.set_int(SAVE_KEY_JACKPOT_COOLDOWN, value); }
	}

	public static int NumVideosWatched
	{
		get { return SaveSystem.get_int(SAVE_KEY_NUM_VIDEOS); }
		private set { SaveSystem.set_int(SAVE_KEY_NUM_VIDEOS, value); }
	}

	public static double TimeVideoReset
	{
		get { return SaveSystem.get_double(SAVE_KEY_TIME_VIDEO_RESET); }
		private set { SaveSystem.set_double(SAVE_KEY_TIME_VIDEO_RESET, value); }
	}

	///////////////////////////////////////////////////////////////////////////
	/// Methods
	///////////////////////////////////////////////////////////////////////////
	public static RewardPlayerResource fetch_reward_won(PlayerResourceType player_resource_type
		= PlayerResourceType.Invalid)
	{
		// Cleared first so every early return leaves -1.
		IndexOfReward = -1;

		if (!PlayerResourceManager.has_amount(s_token_fortune_wheel))
		{
			return null;
		}

		// The number of tokens spent so far indexes the preset sequence. Example: with 2 spent and
		// a valid index 2, the type is forced to PRESET_REWARDS[2] and jackpots are filtered out.
		int num_tokens_spent = (int)Statistics.get_num_spent(PlayerResourceType.TokenFortuneWheel);
		bool is_index_valid = RewardManager.PRESET_REWARDS.is_index_valid(num_tokens_spent);
		if (is_index_valid)
		{
			player_resource_type = RewardManager.PRESET_REWARDS[num_tokens_spent];
		}
		// A debug type overrides both the argument and the preset.
		if (RewardManager.DebugPlayerResourceType != PlayerResourceType.Invalid)
		{
			player_resource_type = RewardManager.DebugPlayerResourceType;
		}

		RewardPlayerResource reward_chosen = null;

		//  Let's filter jackpots
		List<RewardPlayerResource> rewards_filtered = new
			List<RewardPlayerResource>(NUM_REWARDS);
		for (int i = 0; i < s_rewards.Count; i++)
		{
			bool is_jackpot = i == JACKPOT_INDICES[0] ||
				i == JACKPOT_INDICES[1];
			// Jackpots are excluded during a preset spin or while the cooldown is above 0.
			if (is_jackpot && (is_index_valid || JackpotCooldown > 0))
			{
				continue;
			}
			rewards_filtered.Add(s_rewards[i]);
		}

		//  Let's fetch the reward
		if (player_resource_type != PlayerResourceType.Invalid)
		{
			// Tries the requested type first; if none of the filtered slots match, the next step
			// draws from all filtered slots.
			reward_chosen = WeightedObjectHelper.get_random_weighted_entry(rewards_filtered.FindAll(x => x.PlayerResourceType ==
				player_resource_type));
		}

		if (reward_chosen == null)
		{
			reward_chosen = WeightedObjectHelper.get_random_weighted_entry(rewards_filtered);
		}
		if (reward_chosen == null)
		{
			return null;
		}

		//  Let's remove the token requirement
		if (!PlayerResourceManager.remove_amount(s_token_fortune_wheel,
			PlayerResourceSource.FortuneWheel))
		{
			return null;
		}

		// Tested on the s_rewards entry before build. A jackpot restarts the cooldown; any other
		// slot lowers it by one, with no lower bound.
		if (is_jackpot(reward_chosen))
		{
			JackpotCooldown = Data.m_jackpot_cooldown;
		}
		else
		{
			JackpotCooldown--;
		}

		IndexOfReward = s_rewards.IndexOf(reward_chosen);
		return reward_chosen.build(RewardSource.FortuneWheel, true) as RewardPlayerResource;
	}

	public static List<RewardPlayerResource> fetch_rewards()
	{
		s_rewards.Clear();

		List<RewardPlayerResource> rewards = Data.m_rewards_00;

		// Value 1 selects table 01 and 2 selects table 02; any other value keeps table 00.
		switch (ABVariables.FORTUNE_WHEEL_REWARD_TABLE_INDEX.Value)
		{
			case 1:
			{
				rewards = Data.m_rewards_01;
			}
			break;
			case 2:
			{
				rewards = Data.m_rewards_02;
			}
			break;
		}

		if (rewards == null)
		{
			return s_rewards;
		}

		// Reads exactly NUM_REWARDS entries, so the chosen table must hold at least 12.
		for (int i = 0; i < NUM_REWARDS; i++)
		{
			RewardPlayerResource next_reward = rewards[i];

			//  Note: Need to make a copy
			s_rewards.Add(new RewardPlayerResource(next_reward, RewardSource.FortuneWheel, TierType.Bronze, false, true));
		}

		return s_rewards;
	}

	public static string get_probability_info(bool hide_zero_weights = true)
	{
		if (!ABVariables.FEATURE_INFO_PROBABILITY.Value)
		{
			return string.Empty;
		}

		// Copied into a RewardBase list because List<T> is not covariant.
		List<RewardBase> rewards = new List<RewardBase>(s_rewards.Count);
		for (int i = 0; i < s_rewards.Count; i++)
		{
			rewards.Add(s_rewards[i]);
		}

		return GameHelperTycoon.get_probability_info(rewards, hide_zero_weights);
	}

	public static RewardPlayerResource incent_video_successful()
	{
		// Counts toward the daily limit checked by IsIncentAvailable.
		NumVideosWatched++;

		return new RewardPlayerResource(PlayerResourceType.TokenFortuneWheel, 1, RewardSource.VideoFortuneWheel, TierType.Bronze, false);
	}

	public static bool is_jackpot(RewardPlayerResource reward)
	{
		if (reward == null || s_rewards.is_null_or_empty())
		{
			return false;
		}

		int index = s_rewards.IndexOf(reward);

		// Identity is by position in s_rewards, so only an entry of the current list can match.
		return index == JACKPOT_INDICES[0] || index == JACKPOT_INDICES[1];
	}

	public override void editor_validate()
	{
		editor_validate(m_rewards_00);
		editor_validate(m_rewards_01);
		editor_validate(m_rewards_02);
	}

	void editor_validate(List<RewardPlayerResource> rewards)
	{
		for (int i = 0; i < rewards.Count; i++)
		{
			RewardPlayerResource next_reward = rewards[i];

			PlayerResourceType player_resource_type = next_reward.PlayerResourceType;

			if (PlayerResourceManager.is_currency_festival(player_resource_type))
			{
				// Each reward is moved onto one representative type per category through
				// editor_set: festival currencies to the festival default, prestige currencies to
				// A, soft currencies to A, and income multipliers to A.
				next_reward.editor_set(PlayerResource.DEFAULT_PLAYER_RESOURCE_TYPE_FESTIVAL);
			}
			else if (PlayerResourceManager.is_currency_prestige(player_resource_type))
			{
				next_reward.editor_set(PlayerResourceType.CurrencyPrestigeA);
			}
			else if (PlayerResourceManager.is_currency_soft(player_resource_type))
			{
				next_reward.editor_set(PlayerResourceType.CurrencySoftA);
			}
			else if (PlayerResourceManager.is_income_multiplier(player_resource_type))
			{
				next_reward.editor_set(PlayerResourceType.IncomeMultiplierA);
			}
		}
	}

	///////////////////////////////////////////////////////////////////////////
	/// UnitTest Methods
	///////////////////////////////////////////////////////////////////////////
	[System.Diagnostics.Conditional("DEBUG"), System.Diagnostics.Conditional("UNITY_EDITOR")]
	static void debug_make_system_available()
	{
		PlayerResourceManager.add_amount(PlayerResourceType.TokenFortuneWheel, 1000,
			PlayerResourceSource.UnitTest);

		fetch_rewards();
	}

	static bool unit_test_DescriptionUnavailable()
	{
		Unit.test(IsAvailable == string.IsNullOrEmpty(DescriptionUnavailable));

		Unit.test(DescriptionUnavailable == Localization.Get("DESCRIPTION_LOCKED_KEEP_PLAYING"));

		Unit.test(DescriptionUnavailable == Localization.Get("DESCRIPTION_LOCKED_ADVISOR"));

		Unit.test(string.IsNullOrEmpty(DescriptionUnavailable));

		return true;
	}

	static bool unit_test_IsAvailable()
	{
		Unit.test(!IsAvailable);

		Unit.test(!IsAvailable);

		Unit.test(IsAvailable);

		return true;
	}

	static bool unit_test_IsIncentAvailable()
	{
		if (!NetworkStateManager.isConnected)
		{
			Unit.test(!IsIncentAvailable);
		}

		Unit.test(IncentivizeManager.IsVideoAvailable);

		Unit.test(!MathHelper.approximately(TimeVideoReset, Main.Midnight, 1));

		Unit.test(NumVideosWatched == 0);

		Unit.test(IsIncentAvailable);

		NumVideosWatched = ABVariables.FORTUNE_WHEEL_NUM_DAILY_VIDEOS.Value;

		Unit.test(!IsIncentAvailable);

		return true;
	}

	static bool unit_test_JackpotCooldown()
	{
		Unit.test(JackpotCooldown == Data.m_jackpot_cooldown);

		JackpotCooldown = 1;

		Unit.test(JackpotCooldown == 1);

		return true;
	}

	static bool unit_test_NumVideosWatched()
	{
		Unit.test(NumVideosWatched == 0);

		NumVideosWatched = 1;

		Unit.test(NumVideosWatched == 1);

		return true;
	}

	static bool unit_test_TimeVideoReset()
	{
		Unit.test(TimeVideoReset == 0);

		TimeVideoReset = 100;

		Unit.test(TimeVideoReset == 100);

		return true;
	}

	static bool unit_test_fetch_reward_won()
	{
		PlayerResourceType player_resource_type = PlayerResourceType.Invalid;

		s_rewards.Clear();

		// They don't have any tokens
		RewardPlayerResource reward_chosen = fetch_reward_won();
		Unit.test(reward_chosen == null);

		// No rewards have been fetched yet
		PlayerResourceManager.add_amount(s_token_fortune_wheel, PlayerResourceSource.UnitTest);
		// One token but an empty s_rewards; the test expects null here.
		reward_chosen = fetch_reward_won();
		Unit.test(reward_chosen == null);

		// We should be able to get all the preset rewards consecutively
		PlayerResourceManager.add_amount(PlayerResourceType.TokenFortuneWheel, 1000, PlayerResourceSource.UnitTest);
		List<RewardPlayerResource> rewards = fetch_rewards();
		// One spin per preset entry, each taken from the 1000 tokens just added.
		for (int i = 0; i < RewardManager.PRESET_REWARDS.Length; i++)
		{
			reward_chosen = fetch_reward_won();
			Unit.test(reward_chosen != null);
		}

		//  Every reward type should be available
		for (int i = 1; i < EnumList.PLAYER_RESOURCE_TYPE.Length; i++)
		{
			player_resource_type = EnumList.PLAYER_RESOURCE_TYPE[i];

			if (PlayerResourceManager.is_currency_festival(player_resource_type))
			{
				continue;
			}

			PlayerResourceManager.add_amount(player_resource_type, 1, PlayerResourceSource.Debug);

			reward_chosen = fetch_reward_won(player_resource_type);
			if (reward_chosen != null && reward_chosen.PlayerResourceType == player_resource_type)
			{
				continue;
			}
			if (reward_chosen == null)
			{
				Unit.test(rewards.Find(x => x.PlayerResourceType == player_resource_type) == null);
			}
			if (reward_chosen != null)
			{
				Unit.test(reward_chosen.Weight > 0);
			}
		}

		// Let's run through the jackpot flow
		for (int i = 0; i < JackpotCooldown * 2; i++)
		{
			int prev_jackpot_cooldown = JackpotCooldown;

			reward_chosen = fetch_reward_won();
			if (is_jackpot(reward_chosen))
			{
				// A jackpot may appear only when the cooldown was exactly 0, and afterward the
				// cooldown must be back at the serialized value.
				Unit.test(prev_jackpot_cooldown == 0);

				Unit.test(JackpotCooldown == Data.m_jackpot_cooldown);
			}
		}

		return true;
	}

	static bool unit_test_fetch_rewards()
	{
		s_rewards.Clear();

		fetch_rewards();
		Unit.test(s_rewards.Count == NUM_REWARDS);

		for (int i = 0; i < NUM_REWARDS; i++)
		{
			RewardPlayerResource reward = s_rewards[i];
			Unit.test(reward != null);

			reward = reward.build(RewardSource.FortuneWheel, true) as RewardPlayerResource;
			Unit.test(reward != null);
			Unit.test(reward.PlayerResourceDelta.PlayerResourceType ==
				reward.PlayerResourceDelta.PlayerResourceType);
			Unit.test(reward.PlayerResourceDelta.Amount ==
				reward.PlayerResourceDelta.Amount);
		}

		return true;
	}

	static bool unit_test_get_probability_info()
	{
		fetch_rewards();

		Unit.test(!string.IsNullOrEmpty(get_probability_info()));

		return true;
	}

	static bool unit_test_incent_video_successful()
	{
		RewardPlayerResource reward = incent_video_successful();
		Unit.test(NumVideosWatched == 1);
		Unit.test(reward != null);
		Unit.test(reward.PlayerResourceDelta.PlayerResourceType == s_token_fortune_wheel.PlayerResourceType);
		Unit.test(reward.PlayerResourceDelta.Amount == s_token_fortune_wheel.Amount);
		Unit.test(PlayerResourceManager.get_amount(s_token_fortune_wheel.PlayerResourceType) == 1);

		return true;
	}

	static bool unit_test_is_jackpot()
	{
		RewardPlayerResource reward = null;

		Unit.test(!is_jackpot(reward));

		// Set this here to reduce randomness of the unit test
		JackpotCooldown = 10;

		reward = fetch_reward_won();
		int index = s_rewards.IndexOf(reward);
		Unit.test(index != JACKPOT_INDICES[0] && index != JACKPOT_INDICES[1]);
		Unit.test(!is_jackpot(reward));

		//	Has to be a jackpot...
		reward = s_rewards[JACKPOT_INDICES[0]];
		Unit.test(is_jackpot(reward));

		return true;
	}

	static void unit_test_add_listener()
	{
		// Removing first keeps repeated calls from stacking the handler.
		UnitTestManager.on_unit_test_start_event -= on_unit_test_start_listener;
		UnitTestManager.on_unit_test_start_event += on_unit_test_start_listener;
	}

	static void unit_test_clear_ab_variables() { }

	static void unit_test_set_ab_variables() { }

	///////////////////////////////////////////////////////////////////////////
	/// Callbacks
	///////////////////////////////////////////////////////////////////////////
	static void on_unit_test_start_listener()
	{
		// Stops the manager's coroutines when a unit test run starts.
		stop_all_coroutines();
	}
}
