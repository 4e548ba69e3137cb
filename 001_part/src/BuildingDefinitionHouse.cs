/*
 * Defines a house building keyed by kingdom type, which sets its name, ID and sort weight. Its
 * tiers add an income bonus. editor_validate derives the lineage from the kingdom, and setup
 * prices the house at a flat cost in that lineage's soft currency.
 */
using System;
using UnityEngine;

[Serializable]
public class BuildingDefinitionHouse : BuildingDefinitionBase
{
	[Serializable]
	public class TierHouse : TierBase
	{
		[SerializeField]
		private double m_income_bonus;

		public double IncomeBonus => m_income_bonus;
	}

	[SerializeField]
	private TierHouse[] m_tiers;

	public override BuildingType BuildingType => BuildingType.House;

	public override string DisplayName => StringDefinitions.DISPLAY_NAMES_KINGDOM[m_kingdom_type];

	public override string UniqueID => EnumCache.KINGDOM_TYPE[m_kingdom_type];

	public override string SpriteName => "IconHouse";

	public override int SortWeight
	{
		get
		{
			return (int)m_kingdom_type;
		}
		set
		{
		}
	}

	public TierHouse[] Tiers => m_tiers;

	public override TierBase[] TiersBase => m_tiers;

	public override void editor_validate()
	{
		m_lineage_type = KingdomManager.get_lineage_type(m_kingdom_type);
		m_editor_display_name = $"[{m_kingdom_type}] {m_editor_display_name}";
		string text = WorldObjectHouse.get_file_name(m_kingdom_type);
	}

	public void setup(double cost)
	{
		// The currency comes from m_lineage_type, so the lineage must already be set.
		CostBase = new PlayerResourceDelta(KingdomManager.CURRENCY_SOFT[m_lineage_type], cost);
	}
}
