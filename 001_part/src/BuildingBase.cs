/*
 * Keeps a building's level in the save system and prices the purchase of one or more levels.
 * get_upgrade_info fills one reused UpgradeInfo with the level count, the rounded-up cost,
 * milestone flags and whether the player can afford it. upgrade copies that quote, removes the
 * cost through PlayerResourceManager, raises Level and fires the static events. Advisor and perk
 * listeners only set dirty flags, and the next tick rebuilds the affecting-advisor list and the
 * cost coefficients. Setting the cached Cost to null forces the next get_upgrade_info(UpgradeMode)
 * to recompute. The events are static, so every instance's listeners hear purchases and rebuilds
 * of any building.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UnityEngine;


public abstract class BuildingBase
{
	/// <summary>
	/// A quote for buying a batch of levels. The building keeps one instance and rewrites it in
	/// place, so a caller holding the reference sees it change on the next quote.
	/// </summary>
	public class UpgradeInfo
	{
		public UpgradeMode UpgradeMode { get; set; }
		public PlayerResourceDelta Cost { get; set; }
		public int Count { get; set; }
		public bool IsMilestone { get; set; }
		public bool IsMegaMilestone { get; set; }
		public bool IsValid { get; set; }

		/// <summary>
		/// A null argument leaves this info unchanged. When this info has no Cost, a new delta is
		/// built from the other's type and amount; otherwise the other's Cost is copied into the
		/// existing object.
		/// </summary>
		public void copy(UpgradeInfo other)
		{
			if (other == null)
			{
				return;
			}

			UpgradeMode = other.UpgradeMode;
			Count = other.Count;
			IsMilestone = other.IsMilestone;
			IsMegaMilestone = other.IsMegaMilestone;
			IsValid = other.IsValid;

			if (other.Cost == null)
			{
				Cost = null;
			}
			else if (Cost == null)
			{
				Cost = new PlayerResourceDelta(other.Cost.PlayerResourceType, other.Cost.Amount);
			}
			else
			{
				Cost.copy(other.Cost);
			}
		}

		/// <summary>
		/// Returns false whenever either Cost is null, so two infos that both lack a cost never
		/// compare equal.
		/// </summary>
		public bool is_equal(UpgradeInfo other)
		{
			return other != null && Cost != null && other.Cost != null &&
					UpgradeMode == other.UpgradeMode &&
					Cost.PlayerResourceType == other.Cost.PlayerResourceType && Cost.Amount == other.Cost.Amount &&
					Count == other.Count && IsMilestone == other.IsMilestone &&
					IsMegaMilestone == other.IsMegaMilestone && IsValid == other.IsValid;
		}

		/// <summary>
		/// Marks the info as an invalid single-level quote with amount -1.0, reusing the existing
		/// Cost object when there is one.
		/// </summary>
		public void reset(PlayerResourceType player_resource_type)
		{
			UpgradeMode = UpgradeMode.One;
			Count = 0;
			IsMilestone = false;
			IsMegaMilestone = false;
			IsValid = false;

			if (Cost == null)
			{
				Cost = new PlayerResourceDelta(player_resource_type, -1.0);
			}
			else
			{
				Cost.set(player_resource_type, -1.0);
			}
		}
	}

	/// <summary>
	/// Each event is shared by all buildings; add_listeners subscribes every instance to the
	/// purchase and rebuild events.
	/// </summary>
	public static event System.Action<BuildingBase> on_building_maxed_event = null;
	public static event System.Action<BuildingBase, UpgradeInfo> on_building_purchase_event = null;
	public static event System.Action<BuildingBase> on_building_rebuild_event = null;
	public static event System.Action<BuildingBase, UpgradeInfo> on_building_upgraded_event = null;
	public static event System.Action<BuildingBase> on_building_advisors_changed_event = null;
	public static event System.Action<BuildingBase> on_building_clear_event = null;

	/// <summary>
	/// Returned by reference as the Cost of every maxed building's quote: a value near the largest
	/// double with an Invalid resource type.
	/// </summary>
	private static PlayerResourceDelta s_max_player_resource_delta = new PlayerResourceDelta(PlayerResourceType.Invalid, 1e+308);

	protected const string SAVE_KEY_BUILDING_PREFIX = "Building";
	private const string SAVE_KEY_LEVEL = "Level";

	/// <summary>
	/// The cached quote; a null Cost marks it stale, and several paths below clear Cost to force a
	/// recompute.
	/// </summary>
	private UpgradeInfo m_upgrade_info = new UpgradeInfo();
	private BuildingDefinitionBase m_definition_base = null;

	//(23.09.30) Cache for computationally heavy property IsUnlocked
	//  True if the building is uncovered because the player bought it already or one of its predecessors
	private bool? m_is_unlocked = null;

	//(22.07.07) Frequently change variables (P2)
	protected double m_upgrade_cost_coefficient = 1.0;
	/// <summary>
	/// Applied only to levels that leave the end of a tier (see get_upgrade_cost_amount).
	/// </summary>
	private double m_milestone_cost_coefficient = 1.0;
	/// <summary>
	/// Both flags start true so the first tick builds the advisor list and the coefficients.
	/// </summary>
	private bool m_is_advisor_dirty = true;
	private bool m_is_coefficient_dirty = true;

	//================================================================================

	public BuildingBase(BuildingDefinitionBase definition, int save_index)
	{
		// Runs before m_definition_base is assigned; the listeners read LineageType only when they
		// fire later. Example keys: save_index 4 gives "Building4" and "Building4Level".
		add_listeners();
		cache_save_keys(save_index);
		m_definition_base = definition;
		// Must follow the assignment above, because LineageType reads the definition.
		CurrencySoftType = LineageType != LineageType.Invalid ? KingdomManager.CURRENCY_SOFT[LineageType] : PlayerResourceType.Invalid;
		// Capacity 3 matches the three advisor slots scanned in update_affecting_advisors.
		AffectingAdvisors = new List<AdvisorBase>(3);
	}

	//================================================================================
	//Extra properties

	//(23.08.21) Frequently changed properties (P2)
	public List<AdvisorBase> AffectingAdvisors { get; protected set; }
	public PlayerResourceType CurrencySoftType { get; private set; }
	public bool IsAffectedByAdvisorMilestone { get; private set; }
	public bool IsAffectedByAdvisorUpgrade { get; private set; }

	//(23.08.21) Save keys
	public string SaveKeyBase { get; private set; }
	public string SaveKeyLevel { get; private set; }

	//(23.08.21) Building definitions and attributes
	public BuildingDefinitionBase DefinitionBase { get { return m_definition_base; } }
	public abstract PlayerResourceSource UpgradeSource { get; }
	public abstract BuildingType BuildingType { get; }
	public abstract ResourceID WorldObjectID { get; }
	public abstract string DisplayName { get; }
	public abstract bool IsAffectedByLuckyEvent { get; protected set; }
	public virtual bool IsMaxed { get { return false; } }
	public virtual bool IsPurchased { get { return Level > 0; } }

	/// <summary>
	/// Cached after the first read; clear, rebuild, debug_set_level and any building's purchase or
	/// rebuild event reset it to null.
	/// </summary>
	public virtual bool IsUnlocked
	{
		get
		{
			if (m_is_unlocked == null)
			{
				m_is_unlocked = IsPurchased || KingdomManager.is_kingdom_unlocked(KingdomType);
			}

			return (bool)m_is_unlocked;
		}
	}

	public KingdomType KingdomType { get { return m_definition_base.KingdomType; } }

	/// <summary>
	/// Not held in a field: every read and write goes through SaveSystem under SaveKeyLevel.
	/// </summary>
	public int Level
	{
		get { return SaveSystem.get_int(SaveKeyLevel); }
		protected set { SaveSystem.set_int(SaveKeyLevel, value); }
	}

	public LineageType LineageType { get { return m_definition_base.LineageType; } }
	/// <summary>
	/// Recomputed from Level on each access.
	/// </summary>
	public int Tier { get { return m_definition_base.get_tier(Level); } }
	public int VisualTier { get { return m_definition_base.get_visual_tier(Level); } }

	//================================================================================

	public virtual void clear()
	{
		// The quote and the unlock cache are reset even when the building was never bought.
		m_upgrade_info.Cost = null;
		m_upgrade_info.IsValid = false;
		m_is_unlocked = null;

		// An unpurchased building returns here, without writing Level or firing the clear event.
		if (!IsPurchased) return;
		
		Level = 0;
		on_building_clear_event?.Invoke(this);
	}

	//================================================================================

	public virtual void set_dirty()
	{
	}

	//================================================================================

	public virtual double tick(double time)
	{
		// Deferred work from the listeners; advisors are refreshed before coefficients. The base
		// class always returns 0.0.
		if (m_is_advisor_dirty)
		{
			update_affecting_advisors();
		}

		if (m_is_coefficient_dirty)
		{
			update_cost_coefficients();
		}

		return 0.0;
	}

	//================================================================================

	public static int get_count(UpgradeMode upgrade_mode)
	{
		// Max maps to 999 as an upper bound; the loop in get_upgrade_info stops earlier when funds
		// run out. Any other mode gives 0, which yields a quote with Count 0.
		switch (upgrade_mode)
		{
			case UpgradeMode.One:
				return 1;
			case UpgradeMode.Max:
				return 999;
		}

		return 0;
	}

	//================================================================================

	public float get_tier_progress()
	{
		// Fraction of the way from the current tier's level to the next tier's. Example: current
		// tier at level 10, next at 25, Level 16 gives (16-10)/15 = 0.4. With no next tier it
		// returns 1.
		if (Tier < 0)
		{
			return 0.0f;
		}

		BuildingDefinitionBase.TierBase tier = null;

		if (m_definition_base.TiersBase.is_index_valid(Tier + 1))
		{
			tier = m_definition_base.TiersBase[Tier + 1];
		}

		if (tier == null)
		{
			return 1.0f;
		}

		BuildingDefinitionBase.TierBase prev_tier = m_definition_base.TiersBase[Tier];

		if (prev_tier == null)
		{
			return 1.0f;
		}

		//(22.03.29)
		return (Level - prev_tier.Level) / (float)(tier.Level - prev_tier.Level);
	}

	//================================================================================

	public UpgradeInfo get_upgrade_info()
	{
		return get_upgrade_info(UpgradeMode.One);
	}

	public UpgradeInfo get_upgrade_info(UpgradeMode upgrade_mode)
	{
		// The cached quote is reused only when it still has a Cost and was made for the same mode.
		if (m_upgrade_info.Cost != null && m_upgrade_info.UpgradeMode == upgrade_mode)
		{
			return m_upgrade_info;
		}

		return get_upgrade_info(get_count(upgrade_mode));
	}

	/// <summary>
	/// Always recomputes and overwrites the shared m_upgrade_info. UpgradeMode is One only for a
	/// count of 1; any other count is treated as Max.
	/// </summary>
	public UpgradeInfo get_upgrade_info(int count_desired, bool ignore_cost = false)
	{
		if (m_upgrade_info == null)
		{
			m_upgrade_info = new UpgradeInfo();
		}

		double total_cost = 0.0;
		m_upgrade_info.Count = 0;
		m_upgrade_info.IsMilestone = false;
		m_upgrade_info.IsMegaMilestone = false;
		m_upgrade_info.IsValid = false;

		// A maxed building gets Count 0 and IsValid false, and UpgradeMode is left as it was.
		if (IsMaxed)
		{
			m_upgrade_info.Cost = s_max_player_resource_delta;
			return m_upgrade_info;
		}

		// Without a base cost, the quote stays at Count 0, invalid, with Cost unchanged.
		if (m_definition_base.CostBase == null)
		{
			return m_upgrade_info;
		}

		double player_amount = PlayerResourceManager.get_amount(m_definition_base.CostBase.PlayerResourceType);

		m_upgrade_info.UpgradeMode = count_desired == 1 ? UpgradeMode.One : UpgradeMode.Max;

		// Each step prices the next level, Level + Count, and adds it to the running total.
		for (int i = 0; i < count_desired; i++)
		{
			++m_upgrade_info.Count;
			double upgrade_cost_amount = ignore_cost ? 0.0 : get_upgrade_cost_amount(Level + m_upgrade_info.Count);
			total_cost += upgrade_cost_amount;

			// In Max mode the loop backs out the first level that exceeds funds but always keeps
			// at least one, so an unaffordable Max quote is one level with IsValid false. Example:
			// funds 100 and level costs 40, 50, 60 give 90 after two levels; the third makes 150,
			// so it is undone and Count stays 2. In One mode the loop runs once.
			if (total_cost > player_amount && m_upgrade_info.UpgradeMode == UpgradeMode.Max && m_upgrade_info.Count > 1)
			{
				total_cost -= upgrade_cost_amount;
				--m_upgrade_info.Count;
				break;
			}

			//(15.02.22) Can be mega milestone, only set once
			if (m_upgrade_info.IsMegaMilestone)
				continue;

			//(21.09.20) Can be just a milestone, only set once
			if (!m_upgrade_info.IsMilestone)
			{
				// Level + i is the level being left on this step, matching the
				// is_end_of_tier(target_level - 1) check used when pricing.
				m_upgrade_info.IsMilestone = m_definition_base.is_end_of_tier(Level + i);
			}

			if (!m_upgrade_info.IsMilestone) continue;
			// The mega flag comes from the tier reached after this step.
			int tier = m_definition_base.get_tier(Level + m_upgrade_info.Count);
			m_upgrade_info.IsMegaMilestone = m_definition_base.TiersBase.is_index_valid(tier) &&
											  m_definition_base.TiersBase[tier].IsMegaMilestone;
		}

		// The cost is rounded up, while IsValid compares the unrounded total with the player's
		// amount.
		m_upgrade_info.Cost = new PlayerResourceDelta(m_definition_base.CostBase.PlayerResourceType, System.Math.Ceiling(total_cost));
		m_upgrade_info.IsValid = total_cost <= player_amount;

		return m_upgrade_info;
	}

	//================================================================================

	public virtual bool is_affected_by_advisor_perk(AdvisorPerk perk)
	{
		// A perk counts when its kingdom matches this building or is Invalid, and its type is
		// UpgradeCost or MilestoneCost.
		if (perk == null)
		{
			return false;
		}

		if (perk.KingdomType != KingdomType.Invalid && perk.KingdomType != KingdomType)
		{
			return false;
		}

		switch (perk.PerkType)
		{
			case PerkType.MilestoneCost:
			case PerkType.UpgradeCost:
				return true;
			default:
				return false;
		}
	}

	public virtual bool is_relevant(AdvisorPerk perk)
	{
		if (!is_affected_by_advisor_perk(perk))
		{
			return false;
		}

		return perk.is_relevant(KingdomType);
	}

	public void rebuild(int target_level)
	{
		// Non-positive targets and targets below the current level are ignored; a target equal to
		// Level still resets the caches and fires events. A building with recorded purchases fires
		// the rebuild event, otherwise the purchase event fires with a null quote.
		if (target_level <= 0 || target_level < Level) return;

		Level = target_level;
		m_upgrade_info.Cost = null;
		m_upgrade_info.IsValid = false;
		m_is_unlocked = null;
		update_affecting_advisors();
		set_level_based_values();

		var num_purchases = Statistics.get_num_purchases(this);
		if (num_purchases > 0)
		{
			on_building_rebuild_event?.Invoke(this);
		}

		if (num_purchases == 0)
		{
			on_building_purchase_event?.Invoke(this, null);
		}
	}

	//================================================================================
	
	public bool upgrade(UpgradeInfo upgrade_info)
	{
		// Validation rechecks affordability. The copy gives the events and the return value a
		// fixed quote while m_upgrade_info is cleared below. Returns whether the batch hit a
		// milestone.
		if (!validate_upgrade(upgrade_info)) return false;
		UpgradeInfo upgrade_copy = new UpgradeInfo();
		upgrade_copy.copy(upgrade_info);
		PlayerResourceManager.remove_amount(upgrade_copy.Cost, UpgradeSource);
		int prev_level = Level;
		// Writes the new level straight to the save system.
		Level += upgrade_copy.Count;
		m_upgrade_info.IsValid = false; //must re-validate, because cost has changed
		m_upgrade_info.Cost = null; //must re-calculate cost, because level has changed
		set_level_based_values();

		// Trigger events
		if (prev_level == 0)
		{
			on_building_purchase_event?.Invoke(this, upgrade_copy);
		}

		if (IsMaxed) on_building_maxed_event?.Invoke(this);
		on_building_upgraded_event?.Invoke(this, upgrade_copy);

		return upgrade_copy.IsMilestone;
	}

	//================================================================================


	//================================================================================

	[Conditional("UNITY_EDITOR")]
	[Conditional("DEBUG")]
	public void debug_set_level(int level)
	{
		// Negative levels are clamped to 0; then the same cache resets as rebuild, without events.
		Level = Mathf.Max(0, level);
		m_upgrade_info.Cost = null;
		m_upgrade_info.IsValid = false;
		m_is_unlocked = null;
		update_affecting_advisors();
		set_level_based_values();
	}

	[Conditional("DEBUG")]
	[Conditional("UNITY_EDITOR")]
	public void debug_set_max_affecting_advisors_count(int value)
	{
		update_affecting_advisors();

		// Deactivates the affecting advisors from index value upward, then rescans the slots.
		if (value < AffectingAdvisors.Count)
		{
			for (int i = value; i < AffectingAdvisors.Count; i++)
			{
				AdvisorManager.deactivate_advisor(AffectingAdvisors[i]);
			}

			update_affecting_advisors();
		}
		else
		{
			List<AdvisorBase> advisors = AdvisorManager.get_advisors(LineageType, true);

			for (int i = 0; i < advisors.Count && AffectingAdvisors.Count < value; i++)
			{
				AdvisorBase advisor = advisors[i];

				if (!advisor.Perks.Any(x => is_affected_by_advisor_perk(x)))
					continue;

				update_affecting_advisors();
			}
		}
	}

	//================================================================================

	protected virtual void add_listeners()
	{
		//advisor
		AdvisorManager.on_advisor_activated_event += on_advisor_activated_listener;
		// The handlers only set dirty flags, except the currency handler, which updates IsValid
		// directly.
		AdvisorManager.on_advisor_preset_activated_event += on_advisor_preset_activated_listener;
		AdvisorBase.on_advisor_count_changed_event += on_advisor_count_changed_listener;

		//building event
		on_building_purchase_event += on_building_purchase_listener;
		on_building_rebuild_event += on_building_rebuild_listener;

		//faerie
		PerkPrestige.on_perk_activated_event += on_perk_activated_listener;
		
		//player resource
		PlayerResource.on_currency_soft_changed_event += on_currency_soft_changed_listener;

	}

	protected virtual void cache_save_keys(int save_index)
	{
		// The level key is derived from the base key, so a subclass that overrides this must set
		// both.
		SaveKeyBase = SAVE_KEY_BUILDING_PREFIX + save_index;
		SaveKeyLevel = SaveKeyBase + SAVE_KEY_LEVEL;
	}

	protected virtual bool validate_upgrade(UpgradeInfo upgrade_info)
	{
		// Rejects null, empty or invalid quotes, then checks the player still holds the cost.
		if (upgrade_info == null || upgrade_info.Count <= 0 || !upgrade_info.IsValid)
		{
			return false;
		}

		return PlayerResourceManager.has_amount(upgrade_info.Cost);
	}

	protected virtual void set_level_based_values()
	{
	}

	//================================================================================

	//(23.08.21) From class AdvisorBase/AdvisorGroup AND class KingdomManager

	protected virtual void on_advisor_activated_listener(LineageType lineage_type, int slot, AdvisorBase new_advisor, AdvisorBase old_advisor)
	{
		// Only activations for this building's lineage mark it dirty; the work waits for the next
		// tick.
		if (lineage_type != LineageType) return;
		m_is_advisor_dirty = true;
		m_is_coefficient_dirty = true;
	}

	protected virtual void on_advisor_count_changed_listener(AdvisorBase advisor, bool is_new_level, bool is_new_unlock, AdvisorSource source)
	{
		// Any advisor's level change marks every building dirty, whatever its lineage.
		if (!is_new_level) return;
		m_is_advisor_dirty = true;
		m_is_coefficient_dirty = true;
	}

	protected virtual void on_advisor_preset_activated_listener(LineageType lineage_type)
	{
		if (lineage_type != LineageType) return;
		m_is_advisor_dirty = true;
		m_is_coefficient_dirty = true;
	}

	//================================================================================

	protected virtual void update_cost_coefficients()
	{
		// Clearing Cost makes the next quote use the new multipliers.
		m_is_coefficient_dirty = false;
		m_upgrade_info.Cost = null;
		m_upgrade_info.IsValid = false;
		
		m_upgrade_cost_coefficient = 1.0;
		m_milestone_cost_coefficient = 1.0;
		double perk_value = 0.0;
		double advisor_value = 0.0;
		KingdomType kingdom_type = KingdomType;
		BuildingDefinitionFranchise building = DefinitionBase as BuildingDefinitionFranchise;

		//reduction for upgrade costs
		perk_value = PerkManager.get_total_value(PerkType.UpgradeCost, LineageType, kingdom_type, building);

		// Only values strictly between 0 and 1 are applied; anything else leaves the multiplier
		// unchanged. Example: perk 0.8 and advisor 0.5 give an upgrade coefficient of 0.4.
		if (perk_value > 0.0 && perk_value < 1.0)
		{
			m_upgrade_cost_coefficient *= perk_value;
		}

		advisor_value = AdvisorManager.get_total_value(PerkType.UpgradeCost, LineageType, kingdom_type, building);

		if (advisor_value > 0.0 && advisor_value < 1.0)
		{
			m_upgrade_cost_coefficient *= advisor_value;
		}

		//reduction for milestone costs
		perk_value = PerkManager.get_total_value(PerkType.MilestoneCost, LineageType, kingdom_type, building);

		if (perk_value > 0.0 && perk_value < 1.0)
		{
			m_milestone_cost_coefficient *= perk_value;
		}

		advisor_value = AdvisorManager.get_total_value(PerkType.MilestoneCost, LineageType, kingdom_type, building);

		if (advisor_value > 0.0 && advisor_value < 1.0)
		{
			m_milestone_cost_coefficient *= advisor_value;
		}
	}

	protected virtual void update_advisor_properties()
	{
		// The milestone flag accepts UpgradeCost or MilestoneCost perks, while the upgrade flag
		// accepts only UpgradeCost.
		IsAffectedByAdvisorMilestone = is_affected_by_advisor_upgrade(true);
		IsAffectedByAdvisorUpgrade = is_affected_by_advisor_upgrade(false);
	}

	protected void update_affecting_advisors()
	{
		// Rebuilds the list from the three active slots of this lineage, keeping only advisors
		// with at least one matching perk, then fires the changed event.
		m_is_advisor_dirty = false;
		AffectingAdvisors.Clear();

		for (int i = 0; i < 3; ++i)
		{
			AdvisorBase advisor = AdvisorManager.get_active_advisor(LineageType, i);

			if (advisor == null || !advisor.Perks.Any(x => is_affected_by_advisor_perk(x)))
			{
				continue;
			}

			AffectingAdvisors.Add(advisor);
		}

		update_advisor_properties();
		on_building_advisors_changed_event?.Invoke(this);
	}

	//================================================================================

	private bool is_affected_by_advisor_upgrade(bool is_milestone)
	{
		for (int i = 0; i < AffectingAdvisors.Count; i++)
		{
			if (AffectingAdvisors[i] == null)
			{
				continue;
			}

			for (int j = 0; j < AffectingAdvisors[i].Perks.Length; j++)
			{
				AdvisorPerk perk = AffectingAdvisors[i].Perks[j];

				if (!is_affected_by_advisor_perk(perk))
				{
					continue;
				}

				if (perk.PerkType == PerkType.UpgradeCost ||
						(is_milestone && perk.PerkType == PerkType.MilestoneCost))
				{
					return true;
				}
			}
		}

		return false;
	}

	//================================================================================

	private double get_upgrade_cost_amount(int target_level)
	{
		// Cost grows geometrically from the base cost. Example: base 10, coefficient 1.1, target
		// level 3 gives 10 * 1.1^2 = 12.1. If level 2 ends a tier, the milestone coefficient and
		// the milestone reduction are applied, then the upgrade reduction.
		double amount = m_definition_base.CostBase.Amount * System.Math.Pow(
							m_definition_base.UpgradeCoefficient,
							target_level - 1);

		if (m_definition_base.is_end_of_tier(target_level - 1))
		{
			amount *= m_definition_base.get_milestone_coefficient(target_level) * m_milestone_cost_coefficient;
		}

		//Reductions (Faeries and Advisors)
		amount *= m_upgrade_cost_coefficient;
		return amount;
	}

	//================================================================================
	// building
	//================================================================================

	private void on_building_purchase_listener(BuildingBase building, UpgradeInfo upgrade_info)
	{
		// The event is static, so a purchase of any building clears this building's unlock cache.
		m_is_unlocked = null;
	}

	//--------------------------------------------------------------------------------

	private void on_building_rebuild_listener(BuildingBase building)
	{
		m_is_unlocked = null;
	}

	//================================================================================
	// currency
	//================================================================================

	private void on_currency_soft_changed_listener(PlayerResource player_resource, double delta, PlayerResourceSource source)
	{
		// Keeps IsValid current as soft currency changes, without repricing; other resource types
		// and stale quotes are ignored.
		if (m_upgrade_info.Cost == null || player_resource.PlayerResourceType != CurrencySoftType)
		{
			return;
		}

		m_upgrade_info.IsValid = player_resource.Amount >= m_upgrade_info.Cost.Amount && !IsMaxed;
	}

	//================================================================================
	// perk
	//================================================================================

	private void on_perk_activated_listener(PerkPrestige perk)
	{
		// Only cost-related perks mark the coefficients dirty; the recompute happens on the next
		// tick.
		if (perk.PerkType != PerkType.UpgradeCost && perk.PerkType != PerkType.MilestoneCost)
		{
			return;
		}

		m_is_coefficient_dirty = true;
	}
}
