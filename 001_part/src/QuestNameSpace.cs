/*
 * Holds serialized quest data as a tree: each category has lineage groups, each group has quests,
 * and the category also carries reward tiers and quest points. A category's runtime Weight comes
 * from cache_weight, which copies the serialized weight but zeroes a rare tier that is not next in
 * line. The count of completed rare quests decides this, so only one rare tier is open at a time,
 * in bronze, silver, gold, platinum order. Editor validation walks down the tree, passing the
 * category and then the lineage to each quest.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

//*************************** Definition Structure ***************************
[Serializable]
public class QuestDefinitionCategory : DefinitionBase, IWeightedObject
{
    [SerializeField]    int m_quest_points = 0;

    //Weighting
    [SerializeField]    int m_weight = 0;
    /// <summary>
    /// This is kept apart from the serialized m_weight and stays at its default 0 until
    /// cache_weight runs.
    /// </summary>
    public int Weight { get; private set; }

    [SerializeField]    List<QuestDefinitionLineage> m_definitions_lineage = null;
    public override string DisplayName { get { return UniqueID; } }
    public List<QuestDefinitionLineage> DefinitionsLineage { get { return m_definitions_lineage; } }

    [SerializeField]    QuestCategory m_quest_category = QuestCategory.Invalid;
    public QuestCategory QuestCategory { get { return m_quest_category; } }

    public int QuestPoints { get { return m_quest_points; } }

    [SerializeField]    List<RewardTierDefinition> m_rewards = null;
    public List<RewardTierDefinition> Rewards { get { return m_rewards; } }

    //SORT
    public override int SortWeight
    {
        // Sorting follows the category enum's value, and the setter ignores any assignment.
        get { return (int)m_quest_category; }
        set { }
    }

    public override string UniqueID
    {
        get { return EnumCache.QUEST_CATEGORY[m_quest_category]; }
    }

    //Caching
    public void cache_weight()
    {
        Weight = m_weight;

        int num_rares = Statistics.get_num_quest_complete_rare();
        // Once four or more rare quests are complete, every category keeps its serialized weight.
        if (num_rares >= 4)
        {
            return;  //completed all rare quests
        }

        //Only the next rare quest in order stays unlocked
        switch (m_quest_category)
        {
            case QuestCategory.RareBronze:
                // For example, with two rares complete, only RareGold keeps its weight; the
                // bronze, silver and platinum tiers fall to 0.
                if (num_rares == 0) return;  //Unlocked
                break;

            case QuestCategory.RareSilver:
                if (num_rares == 1) return;  //Unlocked
                break;

            case QuestCategory.RareGold:
                if (num_rares == 2) return;  //Unlocked
                break;

            case QuestCategory.RarePlatinum:
                if (num_rares == 3) return;  //Unlocked
                break;

            default:
                return;  //Not a rare category
        }
        
        // Reached only by a rare tier that is out of turn.
        Weight = 0;  //Locked
    }

    //************************ Editor ***********************
    public override void editor_validate()
    {
        m_definitions_lineage.ForEach(x => x.editor_validate(m_quest_category));
        GameHelperTycoon.editor_validate(m_rewards);
    }
}

//*************************** Definition Structure ***************************
[Serializable]
public class QuestDefinitionLineage : DefintionLineageSpecific
{
    [SerializeField]    List<QuestDefinition> m_quests = null;
    public List<QuestDefinition> Quests { get { return m_quests; } }

    public void editor_validate(QuestCategory m_quest_category)
    {
        m_quests.ForEach(x => x.editor_validate(m_quest_category, m_lineage_type));


        //SORT
        SortingHelper.sort(m_quests, SortType.Weight, true);



        //INCREMENT SORT WEIGHT
        for (int i = 0; i < m_quests.Count - 1; ++i)
        {
            QuestDefinition def = m_quests[i];
            QuestDefinition def1 = m_quests[i + 1];
            // Each tie bumps the second quest and every quest after it, which keeps the sorted
            // order while separating equal weights. Later pairs are compared again after the bump,
            // so a run of several equal weights is spread out step by step.
            if (def.SortWeight == def1.SortWeight)
            {
                //increment all the weights past here
                for (int j = (i + 1); j < m_quests.Count; ++j)
                {
                    m_quests[j].editor_increment_sort_weight();
                }
            }
        }
    }
}
