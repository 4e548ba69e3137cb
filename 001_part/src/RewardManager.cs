/*
 * Singleton that owns the serialized list of reward tier definitions and hands out built rewards
 * from it. get_reward picks a random reward from the tier that matches a TierType; when a debug
 * resource override is set, it first tries the fixed reward for that resource. The exchange
 * methods swap an already drawn resource reward for another. A forced sequence, read from an AB
 * variable in setup, is indexed by the saved exchange count; otherwise a random reward of the same
 * tier is drawn with the original resource blacklisted. setup must run before any exchange,
 * because it creates the forced list.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

public class RewardManager : MonoBehaviourSingletonTycoon<RewardManager>
{
	private const string SAVE_KEY_NUM_REWARDS_EXCHANGED = "RewardManager::NumRewardsExchanged";
	/// <summary>
	/// Statistics.NumRewardCrates must exceed this value: 7 blocks the exchange and 8 allows it.
	/// </summary>
	private const int MIN_INCENT_NUM = 7;
	
	public static readonly PlayerResourceType[] PRESET_REWARDS = new PlayerResourceType[]
	{
		PlayerResourceType.TokenGachaBronze,
		PlayerResourceType.CurrencyPremium,
		PlayerResourceType.TokenProfitBoost,
		PlayerResourceType.CurrencySoftA,
		PlayerResourceType.CurrencyPremium,
		PlayerResourceType.TokenProfitBoost,
		PlayerResourceType.TokenGachaBronze
	};
	
	[SerializeField] private List<RewardTierDefinition> m_reward_tiers;

	/// <summary>
	/// Ordered resource types for forced exchanges, indexed by NumRewardsExchanged; the list stays
	/// null until setup runs.
	/// </summary>
	private static List<PlayerResourceType> s_forced_exchanges = null;

	public static PlayerResourceType DebugPlayerResourceType
	{
		get;
		private set;
	}

	public static bool DebugIsAdvisor
	{
		get;
		private set;
	}

	public static bool IsIncentAvailable
	{
		get
		{
			if (!ABVariables.VIDEO_REWARD_CRATE_AVAILABLE.Value)
			{
				return false;
			}

			if (Statistics.NumRewardCrates <= MIN_INCENT_NUM)
			{
				return false;
			}

			if (PlayerManager.Level < ABVariables.VIDEO_REWARD_CRATE_REQUIRED_LEVEL.Value)
			{
				return false;
			}

			// The cooldown counts from the latest of the last purchase, offer wall and video
			// times. For example, with a cooldown of 300 and a latest time of 1000, the exchange
			// stays hidden until CurrentTime passes 1300.
			if (Main.CurrentTime - Math.Max(ProductManager.LastPurchaseTime, Math.Max(IncentivizeManager.TimeOfferWall, IncentivizeManager.TimeVideo))
				<= ABVariables.VIDEO_REWARD_CRATE_COOLDOWN.Value)
			{
				return false;
			}

			if (!IncentivizeManager.IsVideoAvailable)
			{
				return false;
			}

			return true;
		}
	}

	public static int NumRewardsExchanged
	{
		// Persisted through SaveSystem, so the position in the forced sequence carries across
		// sessions.
		get { return SaveSystem.get_int(SAVE_KEY_NUM_REWARDS_EXCHANGED); }
		set { SaveSystem.set_int(SAVE_KEY_NUM_REWARDS_EXCHANGED, value); }
	}

	public static void setup()
	{
		DebugPlayerResourceType = PlayerResourceType.Invalid;
		DebugIsAdvisor = false;

		s_forced_exchanges = new List<PlayerResourceType>(3);

		// The AB value is a '|'-separated list of type tokens, and unrecognised tokens are
		// dropped; for example, three tokens with one unknown yield two entries.
		string[] str_types = ABVariables.VIDEO_REWARD_CRATE_FORCED_EXCHANGES.Value.Split(new char[] { '|' });
		for (int i = 0; i < str_types.Length; i += 1)
		{
			PlayerResourceType player_resource_type = PlayerResourceManager.get_player_resource_type(str_types[i]);
			if (player_resource_type != PlayerResourceType.Invalid)
			{
				s_forced_exchanges.Add(player_resource_type);
			}
		}
	}

	public static RewardBase fetch_exchange_reward(RewardPlayerResource reward, RewardSource source)
	{
		// While the saved exchange count still indexes into the forced list, the forced type
		// decides the result; once the count passes the end, only the random path below runs.
		if (s_forced_exchanges.is_index_valid(NumRewardsExchanged))
		{
			// Exchanging a reward for its own resource type is refused with null.
			if (s_forced_exchanges[NumRewardsExchanged] == reward.PlayerResourceType)
			{
				return null;
			}

			List<RewardTierDefinition> reward_tiers = Data.m_reward_tiers;
			// The tier's numeric value is used as a list index, and the search walks upward from
			// the reward's own tier. The forced type therefore comes from the first tier at or
			// above it that defines it; if none does, execution falls through to the random draw.
			for (int i = (int)reward.TierType; i < reward_tiers.Count; i += 1)
			{
				RewardPlayerResource temp_reward = reward_tiers[i].get_reward(s_forced_exchanges[NumRewardsExchanged]);
				if (temp_reward != null)
				{
					return temp_reward.build(source);
				}
			}
		}

		// Blacklisting the original type keeps the random draw from returning the same kind of
		// resource.
		List<PlayerResourceType> blacklist = new List<PlayerResourceType>()
		{
			reward.PlayerResourceType
		};

		return get_reward(reward.TierType, source, blacklist);
	}

	public static RewardBase fetch_incent_exchange_reward(RewardPlayerResource reward, RewardSource source)
	{
		if (!IsIncentAvailable)
		{
			return null;
		}

		// VIP rewards are never exchanged, and only crate key, daily gift and quest crate rewards
		// reach the exchange logic.
		switch (reward.PlayerResourceType)
		{
		case PlayerResourceType.VIP:
		case PlayerResourceType.VIPTime:
			return null;
		}

		switch (reward.Source)
		{
		case RewardSource.CrateKey:
		case RewardSource.DailyGift:
		case RewardSource.QuestCrate:
			return fetch_exchange_reward(reward, source);

		default:
			return null;
		}
	}

	public static string get_probability_info(TierType tier_type, bool hide_zero_weights = true)
	{
		if (!ABVariables.FEATURE_INFO_PROBABILITY.Value)
		{
			return string.Empty;
		}

		RewardTierDefinition reward_tier = Data.m_reward_tiers.Find(x => x.TierType == tier_type);
		if (reward_tier == null)
		{
			return string.Empty;
		}

		return reward_tier.get_probability_info(hide_zero_weights);
	}
	
	public static RewardBase get_reward(TierType tier_type, RewardSource source, List<PlayerResourceType> blacklist = null)
	{
		RewardBase reward = null;
		
		// With a debug resource override, the fixed reward for that resource in this tier is tried
		// first; if the tier has none, normal random selection continues.
		if (DebugPlayerResourceType != PlayerResourceType.Invalid)
		{
			reward = get_reward(tier_type, DebugPlayerResourceType, source);
		}
		
		if (reward != null)
		{
			return reward.build(source);
		}
		
		RewardTierDefinition reward_tier = Data.m_reward_tiers.Find(x => x.TierType == tier_type);
		if (reward_tier == null)
		{
			return null;
		}
		
		// DebugIsAdvisor is passed through to the tier's random pick.
		reward = reward_tier.get_random_reward(blacklist, DebugIsAdvisor);
		if (reward == null)
		{
			return null;
		}
		
		return reward.build(source);
	}
	
	public static RewardPlayerResource get_reward(TierType tier_type, PlayerResourceType player_resource_type, RewardSource source)
	{
		// Unlike the Find lookups above, this overload indexes m_reward_tiers by the tier's
		// numeric value, so it depends on the list order matching TierType.
		int index = (int)tier_type;
		List<RewardTierDefinition> reward_tiers = Data.m_reward_tiers;
		
		if (!reward_tiers.is_index_valid(index) || reward_tiers[index] == null)
		{
			return null;
		}
		
		RewardPlayerResource reward = reward_tiers[index].get_reward(player_resource_type);
		if (reward == null)
		{
			return null;
		}
		
		return reward.build(source) as RewardPlayerResource;
	}

	public static RewardPlayerResource get_reward(PlayerResourceType player_resource_type, RewardSource source)
	{
		List<RewardTierDefinition> reward_tiers = Data.m_reward_tiers;
		
		// Tiers are tried in list order, so the first listed tier that defines the type wins.
		for (int i = 0; i < reward_tiers.Count; i++)
		{
			RewardTierDefinition reward_tier = reward_tiers[i];
			
			RewardPlayerResource reward = get_reward(reward_tier.TierType, player_resource_type, source);
			if (reward != null)
			{
				return reward;
			}
		}
		
		return null;
	}
	
	public static bool is_quest(RewardBase reward)
	{
		if (reward == null)
		{
			return false;
		}

		return is_quest(reward.Source);
	}
	
	public static bool is_quest(RewardSource source)
	{
		switch (source)
		{
		case RewardSource.Quest:
		case RewardSource.QuestCrate:
		case RewardSource.QuestDaily: return true;
		default: return false;
		}
	}

	public override void editor_validate()
	{
		GameHelperTycoon.editor_validate(m_reward_tiers);
	}

	[Conditional("UNITY_EDITOR"), Conditional("DEBUG")]
	public static void debug_clear_overrides()
	{
		DebugPlayerResourceType = PlayerResourceType.Invalid;
		DebugIsAdvisor = false;
	}

	[Conditional("UNITY_EDITOR"), Conditional("DEBUG")]
	public static void debug_cycle_player_resource_type()
	{
		PlayerResourceType start_resource_type = DebugPlayerResourceType;

		DebugPlayerResourceType = PlayerResourceType.Invalid;
		DebugIsAdvisor = false;
		
		// The scan continues from the current override; if the start type is not in the list,
		// IndexOf returns -1 and the scan begins at index 0.
		int index = Array.IndexOf(EnumList.PLAYER_RESOURCE_TYPE, start_resource_type);

		for (int i = index + 1; i < EnumList.PLAYER_RESOURCE_TYPE.Length; i += 1)
		{
			PlayerResourceType current_resource_type = EnumList.PLAYER_RESOURCE_TYPE[i];
			
			// These checks skip the rest of the group the start type belongs to (festival,
			// prestige, soft or income-multiplier), so each group is visited once per cycle.
			// Festival currencies are also skipped when no festival currency is active.
			if (PlayerResourceManager.is_currency_festival(start_resource_type) &&
				PlayerResourceManager.is_currency_festival(current_resource_type))
			{
				continue;
			}
			
			if (PlayerResourceManager.is_currency_prestige(start_resource_type) &&
				PlayerResourceManager.is_currency_prestige(current_resource_type))
			{
				continue;
			}
			
			if (PlayerResourceManager.is_currency_soft(start_resource_type) &&
				PlayerResourceManager.is_currency_soft(current_resource_type))
			{
				continue;
			}
			
			if (PlayerResourceManager.is_income_multiplier(start_resource_type) &&
				PlayerResourceManager.is_income_multiplier(current_resource_type))
			{
				continue;
			}
			
			if (PlayerResourceManager.is_currency_festival(current_resource_type) &&
			    FestivalManager.ActiveCurrencyFestival == PlayerResourceType.Invalid)
			{
				continue;
			}
			
			// If the scan reaches the end with no candidate, the override stays Invalid, which
			// ends the cycle.
			DebugPlayerResourceType = current_resource_type;
			break;
		}

		// A picked group member is replaced by that group's active type; for example, any soft
		// currency becomes KingdomManager.ActiveCurrencySoft.
		if (PlayerResourceManager.is_currency_festival(DebugPlayerResourceType))
		{
			DebugPlayerResourceType = FestivalManager.ActiveCurrencyFestival;
		}
		else if (PlayerResourceManager.is_currency_prestige(DebugPlayerResourceType))
		{
			DebugPlayerResourceType = KingdomManager.ActiveCurrencyPrestige;
		}
		else if (PlayerResourceManager.is_currency_soft(DebugPlayerResourceType))
		{
			DebugPlayerResourceType = KingdomManager.ActiveCurrencySoft;
		}
		else if (PlayerResourceManager.is_income_multiplier(DebugPlayerResourceType))
		{
			DebugPlayerResourceType = KingdomManager.ActiveIncomeMultipler;
		}
	}

	[Conditional("UNITY_EDITOR"), Conditional("DEBUG")]
	public static void debug_toggle_advisor_override()
	{
		DebugPlayerResourceType = PlayerResourceType.Invalid;
		// The resource override is cleared because get_reward checks it first and would otherwise
		// win over the advisor toggle.
		DebugIsAdvisor = !DebugIsAdvisor;
	}
}
