/*
 * Holds serializable kingdom definitions keyed by a KingdomType value, plus a container listing
 * them. Display name, unique ID and sort weight are not stored; each is read from a lookup table
 * or the enum value on every access. Editor validation rebuilds the sprite name from the kingdom
 * type.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class KingdomDefinition : DefintionLineageSpecific
{
	public const int NUM_BUILDINGS = 5;

	public const int INDEX_HOUSE = 0;
	
	#region Columns
	[SerializeField] bool m_debug_only = false;

	public bool IsDebugOnly
	{
		get
		{
			return m_debug_only;
		}
	}

	
	[SerializeField] string m_sprite_name;
	#endregion

	#region Property Accessors
	public override string DisplayName
	{
		get
		{
			// The enum value indexes the table directly, so a definition left at the Invalid
			// default looks up the Invalid entry.
			return StringDefinitions.DISPLAY_NAMES_KINGDOM[m_kingdom_type];
		}
	}

	public override int SortWeight
	{
		get
		{
			// Weight follows the enum's numeric order, and the setter discards assigned values, so
			// sorting always tracks the kingdom type.
			return (int)m_kingdom_type;
		}

		set
		{}
	}

	public override string UniqueID
	{
		get
		{
			return EnumCache.KINGDOM_TYPE[m_kingdom_type];
		}
	}

	[SerializeField] KingdomType m_kingdom_type = KingdomType.Invalid;

	public KingdomType KingdomType
	{
		get
		{
			return m_kingdom_type;
		}
	}

	public string SpriteName
	{
		get
		{
			return m_sprite_name;
		}
	}
	#endregion

	#region Logic
	public override void editor_validate()
	{
		// Overwrites any serialized sprite name, so after validation it always matches the kingdom
		// type's cached name.
		m_sprite_name = "IconKingdom_" + EnumCache.KINGDOM_TYPE[m_kingdom_type];
	}
	#endregion
}

[System.Serializable]
public class KingdomDefinitionLineage : DefintionLineageSpecific
{
	#region Columns
	[SerializeField] List<KingdomDefinition> m_definitions;
	public List<KingdomDefinition> Definitions
	{
		get
		{
			return m_definitions;
		}
	}
	#endregion

	#region Logic
	public override void editor_validate()
	{
		m_definitions.ForEach(
			x =>
			{}
		);
	}
	#endregion
}
