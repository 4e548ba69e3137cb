/*
 * Holds what every building definition shares: its world object, its kingdom, a cost base and
 * upgrade coefficient that subclasses fill in, and a tier array that subclasses supply by
 * overriding TiersBase. get_tier turns a level into a tier index and caches the answer per level
 * in m_level_to_tier. is_end_of_tier and get_milestone_coefficient build on get_tier, while
 * get_visual_tier counts the mega-milestone tiers reached.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

[Serializable]
public abstract class BuildingDefinitionBase : DefintionLineageSpecific
{
	[Serializable]
	public class TierBase : DefinitionBase
	{
		[SerializeField]
		private int m_level;

		[SerializeField]
		private bool m_is_mega_milestone;

		[SerializeField]
		private double m_milestone_coefficient = 1.0;

		/// <summary>
		/// The level doubles as the sort key, and assigned values are discarded.
		/// </summary>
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

		public int Level => m_level;

		public bool IsMegaMilestone => m_is_mega_milestone;

		public double MilestoneCoefficient => m_milestone_coefficient;

		[Conditional("UNITY_EDITOR")]
		public void load(int level, double milestone_coefficient)
		{
			m_level = level;
			m_milestone_coefficient = milestone_coefficient;
		}

		[Conditional("UNITY_EDITOR")]
		public void editor_validate(int index)
		{
			// Builds a label such as "[M] Tier: 003 | Level: 25", with the index zero-padded to
			// three digits.
			m_editor_display_name = $"{(m_is_mega_milestone ? "[M] " : string.Empty)}Tier: {index.ToString("000")} | Level: {m_level}";
		}
	}

	[SerializeField]
	protected ResourceID m_world_object_id;

	[SerializeField]
	protected KingdomType m_kingdom_type = KingdomType.Invalid;

	private Dictionary<int, int> m_level_to_tier = new Dictionary<int, int>();

	public PlayerResourceDelta CostBase
	{
		get;
		protected set;
	}

	public double UpgradeCoefficient
	{
		get;
		protected set;
	}

	public KingdomType KingdomType => m_kingdom_type;

	public virtual BuildingType BuildingType => BuildingType.Invalid;

	public ResourceID WorldObjectID => m_world_object_id;

	public virtual TierBase[] TiersBase => null;

	public abstract string SpriteName
	{
		get;
	}

	/// <summary>
	/// Counts the tiers whose Level is at or below the level, minus one, and never returns less
	/// than 0. For example, with tiers at levels 1, 10 and 25, level 12 matches two tiers and gives
	/// tier 1. Levels of 0 or below return -1 and are not cached.
	/// </summary>
	public int get_tier(int level)
	{
		if (level <= 0)
		{
			return -1;
		}
		int value = 0;
		if (!m_level_to_tier.TryGetValue(level, out value))
		{
			value = Mathf.Max(0, Array.FindAll(TiersBase, (TierBase x) => level >= x.Level).Length - 1);
			m_level_to_tier[level] = value;
		}
		return value;
	}

	public bool is_end_of_tier(int level)
	{
		// Is true when the next level enters a higher tier. With tiers at 1 and 10, level 9 gives
		// 0 < 1, so it is true. Level 0 also returns true, because -1 < 0.
		return get_tier(level) < get_tier(level + 1);
	}

	public double get_milestone_coefficient(int level)
	{
		int num = get_tier(level);
		if (TiersBase.is_index_valid(num))
		{
			return TiersBase[num].MilestoneCoefficient;
		}
		return 0.0;
	}

	/// <summary>
	/// Tier 0 is skipped, and so are tiers that are not mega milestones. Counting stops at the
	/// first mega milestone whose Level is above the level.
	/// </summary>
	public int get_visual_tier(int level)
	{
		if (level == 0)
		{
			return 0;
		}
		int num = 0;
		for (int i = 1; i < TiersBase.Length; i++)
		{
			if (TiersBase[i].IsMegaMilestone)
			{
				if (level >= TiersBase[i].Level)
				{
					num++;
				}
				else
				{
					break;
				}
			}
		}
		return num;
	}
}
