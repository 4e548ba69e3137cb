/*
 * Fills an advisor panel from an AdvisorBase: perk descriptions at the advisor's level, the
 * display name, and a passive percentage taken from the level bonus.
 */
using UnityEngine;

/// <summary>
/// Specifies the ui representation of an advisor.
/// </summary>
public class WidgetAdvisorInfo : WidgetFeatureInfo 
{
    [SerializeField] private UILabel m_labels_advisor_name;
    [SerializeField] private UILabel m_labels_passive;
    [SerializeField] private UILabel[] m_labels_perk;

    public AdvisorBase Advisor { get; private set; }

    public void populate(AdvisorBase advisor)
    {
        Advisor = advisor;

        if (Advisor == null) { return; }

        // The loop walks the label slots, not the perks. With three slots and two perks, slots 0
        // and 1 get descriptions and slot 2 is hidden; perks beyond the slot count are not shown.
        for (int i = 0; i < m_labels_perk.Length; ++i)
        {
            if (i < Advisor.Perks.Length)
            {
                NGUITools.SetActive(m_labels_perk[i], true);
                UIHelper.set_value(m_labels_perk[i], Advisor.Perks[i].get_description_verbose(Advisor.Level));
            }
            else
            {
                NGUITools.SetActive(m_labels_perk[i], false);
            }
        }

        UIHelper.set_value(m_labels_advisor_name, advisor.DisplayName);
        UIHelper.set_percent(m_labels_passive, AdvisorManager.get_level_bonus(Advisor.Level), 1);
    }
}
