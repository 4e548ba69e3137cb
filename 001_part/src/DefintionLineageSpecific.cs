using System;
using UnityEngine;

/// <summary>
/// Keys a definition by lineage type: the lineage sets its ID and sort weight, and it is named
/// "Global" when the lineage is Invalid.
/// </summary>
[Serializable]
public abstract class DefintionLineageSpecific : DefinitionBase
{
	[SerializeField]
	protected LineageType m_lineage_type = LineageType.Invalid;

	public override string UniqueID => EnumCache.LINEAGE_TYPE[m_lineage_type];

	public override int SortWeight
	{
		get
		{
			return (int)m_lineage_type;
		}
		set
		{
		}
	}

	public override string DisplayName
	{
		get
		{
			if (m_lineage_type != LineageType.Invalid)
			{
				return UniqueID;
			}
			return "Global";
		}
	}

	public LineageType LineageType => m_lineage_type;
}
