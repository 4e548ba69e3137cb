/*
 * A serializable definition entry holding one visual effect type, exposed read-only.
 */
using System;

using UnityEngine;

[Serializable]
public class VisualEffectResourceID : DefinitionResourceID
{
    [SerializeField] private VisualEffectType m_visual_effect_type = VisualEffectType.Invalid;

    public VisualEffectType VisualEffectType { get { return m_visual_effect_type; } }

    public override void editor_validate()
    {
        // The inspector label is the enum name.
        m_editor_display_name = m_visual_effect_type.ToString();
    }
}
