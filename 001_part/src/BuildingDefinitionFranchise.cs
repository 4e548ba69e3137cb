/*
 * Defines a franchise building that has two tier ladders: the regular tiers, which shape
 * maturation time, and gold-empire tiers, which give upgrade cost milestones. setup must run once
 * the definition is loaded, because it fills CostBase, UpgradeCoefficient and IncomeBase from
 * serialized values, game-balance variables and the franchise's index in its lineage.
 * get_gilded_tier maps a gilded level to a TierType and caches the result in
 * m_gilded_level_to_tier. is_end_of_gilded_tier, get_gilded_milestone_coefficient and
 * get_gilded_upgrade_cost all build on that lookup.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

[Serializable]
public class BuildingDefinitionFranchise : BuildingDefinitionBase
{
	[Serializable]
	public class TierFranchise : TierBase
	{
		[SerializeField]
		private double m_maturation_coefficient = 1.0;

		public double MaturationCoefficient => m_maturation_coefficient;

		[Conditional("UNITY_EDITOR")]
		public void load(int level, double milestone_coefficient, double maturation_coefficient)
		{
			load(level, milestone_coefficient);
			m_maturation_coefficient = maturation_coefficient;
		}
	}

	[Serializable]
	public class TierGoldEmpire : DefinitionBase
	{
		[SerializeField]
		private int m_level;

		[SerializeField]
		private TierType m_tier_type = TierType.Invalid;

		[SerializeField]
		private double m_milestone_coefficient = 1.0;

		public override int SortWeight
		{
			get
			{
				return m_level;
			}
			set
			{
			}
		}

		public override string UniqueID
		{
			get
			{
				throw new NotSupportedException();
			}
		}

		public TierType TierType => m_tier_type;

		public int Level => m_level;

		public double MilestoneCoefficient => m_milestone_coefficient;

		public override void editor_validate()
		{
			// Any tier type other than Gold, Platinum or None is reset to None.
			switch (m_tier_type)
			{
			default:
				m_tier_type = TierType.None;
				break;
			case TierType.Gold:
			case TierType.Platinum:
			case TierType.None:
				break;
			}
			m_editor_display_name = EnumCache.TIER_TYPE[m_tier_type];
		}
	}

	/// <summary>
	/// Lower bound for maturation, so the result never reaches zero.
	/// </summary>
	public const double MIN_MATURATION = 1E-308;

	[SerializeField]
	private double m_cost_base;

	[SerializeField]
	private double m_cost_coefficient;

	[SerializeField]
	private double m_income_base;

	[SerializeField]
	private double m_gilded_cost_base;

	[SerializeField]
	private double m_maturation_base;

	[SerializeField]
	private double m_upgrade_coefficient_base;

	[SerializeField]
	private double m_upgrade_coefficient_decay;

	[SerializeField]
	private string m_sprite_name;

	[SerializeField]
	private FranchiseType m_franchise_type = FranchiseType.Invalid;

	[SerializeField]
	private FranchiseCategory m_franchise_category = FranchiseCategory.Invalid;

	[SerializeField]
	private TierFranchise[] m_tiers;

	[SerializeField]
	private double m_gilded_cost_coefficient = 1.0;

	[SerializeField]
	private TierGoldEmpire[] m_tiers_gold_empire;

	/// <summary>
	/// Cache from gilded level to tier type, filled on each first lookup.
	/// </summary>
	private Dictionary<int, TierType> m_gilded_level_to_tier = new Dictionary<int, TierType>();

	public double IncomeBase
	{
		get;
		private set;
	}

	public int IndexInLineage
	{
		get;
		private set;
	}

	public override BuildingType BuildingType => BuildingType.Franchise;

	public override string DisplayName => StringDefinitions.DISPLAY_NAMES_FRANCHISE[FranchiseType];

	public override string SpriteName => m_sprite_name;

	public override int SortWeight
	{
		get
		{
			return (int)m_franchise_type;
		}
		set
		{
		}
	}

	public override string UniqueID => EnumCache.FRANCHISE_TYPE[m_franchise_type];

	public FranchiseType FranchiseType => m_franchise_type;

	public FranchiseCategory FranchiseCategory => m_franchise_category;

	public TierFranchise[] Tiers => m_tiers;

	public double MaturationBase => m_maturation_base;

	public int MaxGildedLevel
	{
		// Takes the Level of the last entry, so the entries are expected in ascending order. With
		// no entries the result is 0.
		get
		{
			if (m_tiers_gold_empire.Length != 0)
			{
				return m_tiers_gold_empire.last().Level;
			}
			return 0;
		}
	}

	public override TierBase[] TiersBase => m_tiers;

	public TierGoldEmpire[] TiersGoldEmpire => m_tiers_gold_empire;

	/// <summary>
	/// Numbers the regular tiers in order for their labels, derives lineage and kingdom from the
	/// franchise type, and builds the sprite name from the franchise type.
	/// </summary>
	public override void editor_validate()
	{
		int index = 0;
		Array.ForEach(m_tiers, delegate(TierFranchise x)
		{
			x.editor_validate(index++);
		});
		Array.ForEach(m_tiers_gold_empire, delegate(TierGoldEmpire x)
		{
			x.editor_validate();
		});
		m_lineage_type = KingdomManager.get_lineage_type(m_franchise_type);
		m_kingdom_type = KingdomManager.get_kingdom_type(m_franchise_type);
		m_editor_display_name = $"[{m_kingdom_type}] {m_editor_display_name}";
		m_sprite_name = "IconFranchise_" + EnumCache.FRANCHISE_TYPE[m_franchise_type];
		string text = WorldObjectFranchise.get_file_name(m_franchise_type);
	}

	/// <summary>
	/// Starts from MaturationBase and divides by the coefficient of each tier from 0 up to the
	/// current tier, skipping coefficients that are not positive. A positive Maturation perk total
	/// then divides the result again. Example: base 60 and coefficients 1, 2, 2 in tier 2 give 15,
	/// and a perk of 1.5 gives 10. A level of 0 or below skips the loop. The result is floored at
	/// MIN_MATURATION.
	/// </summary>
	public double get_maturation(int level, KingdomType kingdom_type)
	{
		double num = MaturationBase;
		for (int i = 0; i <= get_tier(level); i++)
		{
			if (Tiers.is_index_valid(i))
			{
				double maturationCoefficient = Tiers[i].MaturationCoefficient;
				if (maturationCoefficient > 0.0)
				{
					num /= maturationCoefficient;
				}
				// Returns early once the floor is reached, so the loop and the perk lookup are
				// skipped.
				if (num <= 1E-308)
				{
					return 1E-308;
				}
			}
		}
		double totalValue = PerkManager.get_total_value(PerkType.Maturation, m_lineage_type, kingdom_type, this);
		if (totalValue > 0.0)
		{
			num /= totalValue;
		}
		return Math.Max(1E-308, num);
	}

	/// <summary>
	/// The cost grows geometrically: base × coefficient^(target−1). For example, base 100,
	/// coefficient 2 and target 3 give 400. A discount multiplier collects advisor perk totals, and
	/// only values strictly between 0 and 1 count. Crossing into a new gilded tier also multiplies
	/// by that tier's milestone coefficient and applies the milestone perk. The result is rounded
	/// up.
	/// </summary>
	public double get_gilded_upgrade_cost(int target_level)
	{
		if (target_level <= 0)
		{
			return 0.0;
		}
		double num = m_gilded_cost_base * Math.Pow(m_gilded_cost_coefficient, target_level - 1);
		double num2 = 1.0;
		double totalValue = 0.0;
		totalValue = AdvisorManager.get_total_value(PerkType.GoldEmpireUpgradeCost, base.LineageType, base.KingdomType, this);
		if (totalValue > 0.0 && totalValue < 1.0)
		{
			num2 *= totalValue;
		}
		// The target level starts a new gilded tier exactly when the level before it ends one.
		if (is_end_of_gilded_tier(target_level - 1))
		{
			num *= get_gilded_milestone_coefficient(target_level);
			totalValue = AdvisorManager.get_total_value(PerkType.GoldEmpireMilestoneCost, base.LineageType, base.KingdomType, this);
			if (totalValue > 0.0 && totalValue < 1.0)
			{
				num2 *= totalValue;
			}
		}
		if (num2 > 0.0 && num2 < 1.0)
		{
			num *= num2;
		}
		return Math.Ceiling(num);
	}

	/// <summary>
	/// Picks the entry whose Level is at or below gilded_level and below the next entry's Level. A
	/// missing next entry gives an upper bound of int.MaxValue. With None@0, Gold@10 and
	/// Platinum@20, level 15 gives Gold and level 25 gives Platinum. Levels below the first entry
	/// give None.
	/// </summary>
	public TierType get_gilded_tier(int gilded_level)
	{
		TierType value = TierType.None;
		if (!m_gilded_level_to_tier.TryGetValue(gilded_level, out value))
		{
			for (int i = 0; i < m_tiers_gold_empire.Length; i++)
			{
				TierGoldEmpire tierGoldEmpire = m_tiers_gold_empire.value_or_default(i);
				TierGoldEmpire tierGoldEmpire2 = m_tiers_gold_empire.value_or_default(i + 1);
				if (gilded_level >= tierGoldEmpire.Level && gilded_level < (tierGoldEmpire2?.Level ?? int.MaxValue))
				{
					value = tierGoldEmpire.TierType;
					break;
				}
			}
			m_gilded_level_to_tier[gilded_level] = value;
		}
		return value;
	}

	/// <summary>
	/// Returns the Level of the first entry with that type, or 0 if no entry has it.
	/// </summary>
	public int get_gilded_level(TierType tier_type)
	{
		for (int i = 0; i < m_tiers_gold_empire.Length; i++)
		{
			if (tier_type == m_tiers_gold_empire[i].TierType)
			{
				return m_tiers_gold_empire[i].Level;
			}
		}
		return 0;
	}

	public bool is_end_of_gilded_tier(int gold_level)
	{
		// Example: with Gold starting at 10, level 9 returns true.
		return get_gilded_tier(gold_level) != get_gilded_tier(gold_level + 1);
	}

	/// <summary>
	/// Returns the coefficient of the first entry whose type matches the level's tier. It returns 0
	/// for levels of 0 or below, or when no entry matches.
	/// </summary>
	public double get_gilded_milestone_coefficient(int gilded_level)
	{
		if (gilded_level <= 0)
		{
			return 0.0;
		}
		TierType gilded_tier = get_gilded_tier(gilded_level);
		for (int i = 0; i < m_tiers_gold_empire.Length; i++)
		{
			TierGoldEmpire tierGoldEmpire = m_tiers_gold_empire[i];
			if (tierGoldEmpire.TierType == gilded_tier)
			{
				return tierGoldEmpire.MilestoneCoefficient;
			}
		}
		return 0.0;
	}

	[Conditional("UNITY_EDITOR")]
	public void set_tiers(TierFranchise[] tiers)
	{
		m_tiers = tiers;
	}

	/// <summary>
	/// The cost base and the coefficients each take the larger of the serialized value and the
	/// lineage's balance variable. CostBase is base × coefficient^index in the lineage's soft
	/// currency. For example, 1000 × 1.5² = 2250 at index 2. UpgradeCoefficient falls linearly with
	/// the index: 1.1 − 0.01 × 3 = 1.07. IncomeBase is the larger of the serialized income and the
	/// argument.
	/// </summary>
	public void setup(int index_in_lineage, double income_base)
	{
		PlayerResourceType playerResourceType = KingdomManager.CURRENCY_SOFT[m_lineage_type];
		double cost_base = Math.Max(m_cost_base, GameHelperTycoon.get_float(ABVariables.GAME_BALANCE_FRANCHISE_COST_BASE, m_lineage_type));
		double cost_coefficient = Math.Max(m_cost_coefficient, GameHelperTycoon.get_float(ABVariables.GAME_BALANCE_FRANCHISE_COST_COEFFICIENT, m_lineage_type));
		CostBase = new PlayerResourceDelta(playerResourceType, cost_base * Math.Pow(cost_coefficient, index_in_lineage));
		double upgrade_coefficient_base = Math.Max(m_upgrade_coefficient_base, GameHelperTycoon.get_float(ABVariables.GAME_BALANCE_FRANCHISE_UPGRADE_COEFFICIENT_BASE, m_lineage_type));
		double upgrade_coefficient_decay = Math.Max(m_upgrade_coefficient_decay, GameHelperTycoon.get_float(ABVariables.GAME_BALANCE_FRANCHISE_UPGRADE_COEFFICIENT_DECAY, m_lineage_type));
		UpgradeCoefficient = upgrade_coefficient_base - upgrade_coefficient_decay * (double)index_in_lineage;
		IncomeBase = Math.Max(m_income_base, income_base);
		IndexInLineage = index_in_lineage;
	}
}
