/*
 * A serializable definition entry tying a lineage and maturation visual effect to a maturation
 * threshold, with read-only accessors for each.
 */
using System;

using UnityEngine;

[Serializable]
public class VisualEffectMaturationResourceID : DefinitionResourceID
{
    [SerializeField] private double m_maturation_threshold = 0;
    [SerializeField] private LineageType m_lineage_type = LineageType.Invalid;
    [SerializeField] private VisualEffectMaturationType m_visual_effect_type = VisualEffectMaturationType.Invalid;

    public VisualEffectMaturationType VisualEffectType { get { return m_visual_effect_type; } }
    public LineageType LineageType { get { return m_lineage_type; } }
    public double MaturationThreshold { get { return m_maturation_threshold; } }

    public override void editor_validate()
    {
        // Builds the inspector label, shown as "[lineage] effect : threshold" with three decimals;
        // for example, a threshold of 0.5 shows as 0.500.
        m_editor_display_name = string.Format("[{0}] {1} : {2}", m_lineage_type, m_visual_effect_type, m_maturation_threshold.ToString("N3"));
    }
}
