/*
 * Describes one league: a tier and sub-tier, a half-open income range, and a list of rewards keyed
 * by percentile. UniqueID and SortWeight are computed lazily and cached in non-serialized fields.
 * editor_validate clears both caches so they rebuild from edited values.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[Serializable]
public class TournamentLeauge : DefinitionBase
{
    [SerializeField] TierType m_tier_type = TierType.Invalid;
    [SerializeField] SubTier  m_sub_tier = SubTier.Invalid;
    [SerializeField] double   m_income_min;
    [SerializeField] double   m_income_max;
    [SerializeField] List<TournamentReward> m_tournament_rewards;

    string m_unique_id;
    int m_sort_weight;
    

    #region DefinitionBase Implementation
    public override string DisplayName
    {
        get { return base.DisplayName; }
    }

    public override int SortWeight
    {
        get
        {
            // Caches the exponent of IncomeMax; a result of zero or below is recomputed on every
            // read.
            if (m_sort_weight <= 0)
                m_sort_weight = GameHelperTycoon.get_exponent(m_income_max);
            return m_sort_weight;
        }

        set { }
    }
    
    public override string UniqueID
    {
        get 
        {
            if (string.IsNullOrEmpty(m_unique_id))
                m_unique_id = string.Format("{0}_{1}", EnumCache.TIER_TYPE[m_tier_type], EnumCache.SUB_TIER[m_sub_tier]);
            return m_unique_id;
        }
    }
    #endregion


    public double IncomeMax { get { return m_income_max; } }
    public double IncomeMin { get { return m_income_min; } }

    /// <summary>
    /// Determines whether the league values are real and non-default
    /// </summary>
    public bool IsValid
    {
        // This is valid only for tiers from Bronze to Platinum, relying on the enum order,
        // with a set sub-tier.
        get { return TierType >= TierType.Bronze && TierType <= TierType.Platinum && SubTier >= SubTier.One; }
    }

    public TierType TierType { get { return m_tier_type; } }
    public SubTier SubTier { get { return m_sub_tier; } }
    
    public List<TournamentReward> TournamentRewards { get { return m_tournament_rewards; } }


    public override void editor_validate()
    {
        // Cleared first so the lazy getters rebuild from the edited tier, sub-tier and income
        // values.
        m_unique_id = null;
        m_sort_weight = 0;

        m_tournament_rewards.ForEach(x => x.editor_validate());
		m_tournament_rewards.sort(SortType.Weight, true);

        m_editor_display_name = StringDefinitions.build_string(this);
    }


	public void build_rewards() 
	{
		for (int i=0; i<m_tournament_rewards.Count; ++i)
			m_tournament_rewards[i].build();
	}
	

	public bool contains_income(double income_per_second)
	{
		// The minimum is inclusive and the maximum exclusive, so adjacent leagues that share a
		// bound never both claim an income.
		return income_per_second >= m_income_min && income_per_second < m_income_max;
	}

	public TournamentReward get_reward(Percentile percentile)
	{
		for (int i=0; i<m_tournament_rewards.Count; ++i)
		{
			TournamentReward reward = m_tournament_rewards[i];
			// Returns the first reward in list order with this percentile, or null when none
			// matches.
			if (reward.Percentile == percentile)
				return reward;
		}
		return null;
	}
}
