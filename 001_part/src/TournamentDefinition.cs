/*
 * Ties a tournament's advisor pool to its list of leagues and answers lookups by income or by tier
 * and sub-tier. Reward queries first resolve a league by TierType and SubTier and then read that
 * league's rewards. A league object passed in therefore only supplies its two keys. Editor
 * validation validates each league before sorting the list by weight.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[Serializable]
public class TournamentDefinition : DefintionLineageSpecific
{
    [SerializeField] TournamentAdvisorPool m_tournament_advisors;
    [SerializeField] List<TournamentLeauge> m_tournament_leagues;


    public override void editor_validate()
    {        
        m_tournament_leagues.ForEach(x => x.editor_validate());
        m_tournament_leagues.sort(SortType.Weight, true);
    }


	public void build_rewards() 
	{
		for (int i=0; i<m_tournament_leagues.Count; ++i)
			m_tournament_leagues[i].build_rewards();
	}


    /// <summary>
    /// Returns the first league in list order whose half-open [IncomeMin, IncomeMax) range holds
    /// the income, or null when none does.
    /// </summary>
    public TournamentLeauge get_league(double income_per_second)
    {
        for (int i = 0; i < m_tournament_leagues.Count; ++i)
        {
            var league = m_tournament_leagues[i];
            if (league.contains_income(income_per_second))
                return league;
        }

        return null;
    }


    public TournamentLeauge get_league(TierType tier_type, SubTier sub_tier)
    {
        for (int i = 0; i < m_tournament_leagues.Count; ++i)
        {
            var league = m_tournament_leagues[i];
            if (league.TierType == tier_type && league.SubTier == sub_tier)
                return league;
        }

        return null;
    }


    /// <summary>
    /// Null when no puddle has this percentile.
    /// </summary>
    public AdvisorBase get_random_advisor(Percentile percentile)
    {
        return m_tournament_advisors.get_random_advisor(percentile);
    }


    public TournamentReward get_reward(TournamentLeauge league, Percentile percentile)
    {
        if (league == null)
            return null;

        return get_reward(league.TierType, league.SubTier, percentile);
    }


    public TournamentReward get_reward(TierType tier_type, SubTier sub_tier, Percentile percentile)
    {
        var league = get_league(tier_type, sub_tier);
        if (league == null)
            return null;

        return league.get_reward(percentile);
    }


    public List<TournamentReward> get_rewards(TournamentLeauge league)
    {
        if (league == null)
            return null;

        return get_rewards(league.TierType, league.SubTier);
    }


    public List<TournamentReward> get_rewards(TierType tier_type, SubTier sub_tier)
    {
        var league = get_league(tier_type, sub_tier);
        if (league == null)
            return null;

        // Hands back the league's own list, so changes made by the caller alter the league's data.
        return league.TournamentRewards;
    }
}
