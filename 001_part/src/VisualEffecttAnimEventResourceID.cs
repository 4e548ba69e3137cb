/*
 * A serializable definition entry whose exposed VisualEffectType is a copy of the anim event type
 * set in the inspector.
 */
using System;

using UnityEngine;

[Serializable]
public class VisualEffecttAnimEventResourceID : DefinitionResourceID
{
    [SerializeField] private VisualEffectAnimEventType m_anim_event_type = VisualEffectAnimEventType.Invalid;
    [SerializeField] private VisualEffectAnimEventType m_visual_effect_type = VisualEffectAnimEventType.Invalid;

    public VisualEffectAnimEventType VisualEffectType { get { return m_visual_effect_type; } }

    public override void editor_validate()
    {
        // Each inspector update copies m_anim_event_type into m_visual_effect_type, so the
        // accessor and label always follow m_anim_event_type.
        m_visual_effect_type = m_anim_event_type;
        m_editor_display_name = m_visual_effect_type.ToString();
    }
}
