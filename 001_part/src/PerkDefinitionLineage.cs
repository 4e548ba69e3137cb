/*
 * Holds one lineage's prestige perks and passes editor validation, with that lineage, and save-key
 * patching to each perk.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

[Serializable]
public class PerkDefinitionLineage : DefintionLineageSpecific
{
    [SerializeField]
    List<PerkPrestige> m_perks;

    public List<PerkPrestige> Perks
    {
        get { return m_perks; }
    }

    public override void editor_validate()
    {
        m_perks.ForEach(x => x.editor_validate(LineageType));
    }

    public void patch()
    {
        for (int i = 0; i < m_perks.Count; ++i)
            m_perks[i].patch();
    }
}
