/*
 * Defines one serializable reward tier holding advisor rewards and player-resource rewards,
 * identified, named and sorted by its tier enum. Callers draw a random reward by weight, look one
 * up by resource type or unique id, or request probability text. The probability text uses a
 * combined list that is built on first use and then reused.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class RewardTierDefinition : DefinitionBase
{
    [SerializeField] List<RewardAdvisor> m_advisors;
    [SerializeField] List<RewardPlayerResource> m_rewards;
    [SerializeField] TierType m_tier_type = TierType.Invalid;
    /// <summary>
    /// Not serialized; filled lazily in get_probability_info with advisors first, then resources,
    /// and rebuilt whenever it is empty.
    /// </summary>
    List<RewardBase> m_all_rewards;

    public override string DisplayName
    {
        get
        {
            return EnumCache.TIER_TYPE[m_tier_type];
        }
    }

    public override int SortWeight
    {
        get
        {
            return (int)m_tier_type;
        }
        // Assignments are ignored, so the sort order always follows the tier enum value.
        set { }
    }

    public TierType TierType
    {
        get
        {
            return m_tier_type;
        }
    }

    public override string UniqueID
    {
        get
        {
            return m_tier_type.ToString();
        }
    }

    // Probability of rewards
    public string get_probability_info(bool hide_zero_weights = true)
    {
        // With the feature off, the combined list is never built.
        if (!ABVariables.FEATURE_INFO_PROBABILITY.Value)
        {
            return String.Empty;
        }

        if (m_all_rewards.is_null_or_empty())
        {
            m_all_rewards = new List<RewardBase>(m_advisors.Count + m_rewards.Count);
            for (int i = 0; i < m_advisors.Count; i++)
            {
                m_all_rewards.Add(m_advisors[i]);
            }
            for (int i = 0; i < m_rewards.Count; i++)
            {
                m_all_rewards.Add(m_rewards[i]);
            }
        }

        return GameHelperTycoon.get_probability_info(m_all_rewards, hide_zero_weights);
    }

    public RewardBase get_random_reward()
    {
        return get_random_reward(null, false);
    }

    public RewardBase get_random_reward(bool is_advisor)
    {
        return get_random_reward(null, is_advisor);
    }

    public RewardBase get_random_reward(List<PlayerResourceType> blacklist, bool is_advisor)
    {
        if (is_advisor)
        {
            // If this draw yields null, the method falls through to the mixed draw below instead
            // of returning null.
            RewardAdvisor advisor = WeightedObjectHelper.get_random_weighted_entry(m_advisors);
            if (advisor != null)
            {
                return advisor;
            }
        }

        // A null or empty blacklist reuses the serialized list; otherwise FindAll builds a
        // filtered copy.
        List<RewardPlayerResource> rewards = (blacklist == null || blacklist.Count == 0) ? m_rewards : m_rewards.FindAll(x => blacklist.IndexOf(x.PlayerResourceType) < 0);

        // Two-stage draw: one winner from each list, then a weighted pick between those two
        // winners, so each list's chance depends on its winner's weight rather than on the list's
        // total weight.
        List<RewardBase> all_rewards = new List<RewardBase>()
        {
            WeightedObjectHelper.get_random_weighted_entry(rewards),
            WeightedObjectHelper.get_random_weighted_entry(m_advisors)
        };

        return WeightedObjectHelper.get_random_weighted_entry(all_rewards);
    }

    public RewardPlayerResource get_reward(PlayerResourceType player_resource_type)
    {
        // Don't get token profit boost if no kingdom has been unlocked
        if (player_resource_type == PlayerResourceType.TokenProfitBoost && KingdomManager.get_max_kingdom_unlocked(LineageType.Earth) == 0)
        {
            // Falls back to CurrencySoftA while no Earth kingdom is unlocked.
            player_resource_type = PlayerResourceType.CurrencySoftA;
        }

        // Weights are cached first so the Weight check below skips zero-weight entries.
        WeightedObjectHelper.cache_weights(m_rewards);
        return m_rewards.Find(x => x.PlayerResourceType == player_resource_type && x.Weight != 0);
    }

    public RewardBase get_reward(string unique_id)
    {
        if (String.IsNullOrEmpty(unique_id))
        {
            return null;
        }

        RewardBase reward = null;
        // Advisors are searched before resources, so an id present in both lists returns the
        // advisor.
        reward = m_advisors.Find(x => x.UniqueID == unique_id);
        if (reward != null)
        {
            return reward;
        }

        return m_rewards.Find(x => x.UniqueID == unique_id);
    }

    public override void editor_validate()
    {
        m_advisors.ForEach(x => x.editor_validate(m_tier_type));
        m_rewards.ForEach(x => x.editor_validate(m_tier_type));
    }
}
