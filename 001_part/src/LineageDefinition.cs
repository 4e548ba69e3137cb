/*
 * Serialized definition of one lineage holding its sprite, texture, type and music. It derives its
 * display name, sort order and unique ID from the lineage type through lookup tables.
 */
using System;

using UnityEngine;

[Serializable]
public class LineageDefinition : DefinitionBase
{
    [SerializeField] private string m_sprite_name;
    [SerializeField] private string m_texture_name;
    [SerializeField] private LineageType m_lineage_type = LineageType.Invalid;
    [SerializeField] private SoundType m_music = SoundType.Invalid;

    public override string DisplayName
    {
        get { return StringDefinitions.DISPLAY_NAMES_LINEAGE[m_lineage_type]; }
    }

    public override int SortWeight
    {
        get { return (int)m_lineage_type; }
        // The setter discards its value, so the sort order always follows the lineage type's enum
        // value.
        set { }
    }

    public override string UniqueID
    {
        get { return EnumCache.LINEAGE_TYPE[m_lineage_type]; }
    }

    public LineageType LineageType { get { return m_lineage_type; } }
    public SoundType Music { get { return m_music; } }
    public string SpriteName { get { return m_sprite_name; } }
    public string TextureName { get { return m_texture_name; } }
}
