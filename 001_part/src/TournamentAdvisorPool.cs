/*
 * Holds advisor pools keyed by percentile and picks a random advisor from the pool that matches a
 * requested percentile. Each nested Puddle pairs one Percentile with a weighted list of
 * RewardAdvisor entries. The outer lookup scans puddles in list order and hands off to the first
 * match, whose weighted draw yields the advisor. Editor validation runs from the pool down to each
 * puddle and each advisor entry.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Diagnostics;

[Serializable]
public class TournamentAdvisorPool
{
    [SerializeField] List<Puddle> m_puddles;

    [Serializable]
    class Puddle : DefinitionBase
    {
        [SerializeField] Percentile m_percentile = Percentile.Invalid;
        [SerializeField] List<RewardAdvisor> m_advisors;


        public override string DisplayName
        {
            get { return Localization.Get(StringDefinitions.KEYS_DISPLAY_NAME_PERCENTILE[m_percentile]); }
        }

        public override int SortWeight
        {
            // Uses the enum's integer value, so puddles order by percentile; the setter ignores
            // assignments.
            get { return (int)m_percentile; }
            set { }
        }

        public override string UniqueID
        {
            get { throw new NotImplementedException(); }
        }

        public Percentile Percentile
        {
            get { return m_percentile; }
        }


        public override void editor_validate()
        {
            m_advisors.ForEach(x => x.editor_validate());

            m_editor_display_name = DisplayName;

            AdvisorRarity rarity = m_advisors.Count > 0 ? m_advisors[0].editor_get_advisor().Rarity : AdvisorRarity.OneStar;
        }


        public AdvisorBase get_random_advisor()
        {
            var advisor = WeightedObjectHelper.get_random_weighted_entry(m_advisors);
            // Returns null when the weighted helper yields no entry, for example with an empty
            // advisor list.
            return advisor != null ? advisor.Advisor : null;
        }
    }

    [Conditional("UNITY_EDITOR")]
    public void editor_validate()
    {
        m_puddles.ForEach(x => x.editor_validate());
    }

    public AdvisorBase get_random_advisor(Percentile percentile)
    {
        for (int i = 0; i < m_puddles.Count; ++i)
        {
            var puddle = m_puddles[i];
            if (puddle.Percentile == percentile)
                return puddle.get_random_advisor();
        }

        return null;
    }
}
