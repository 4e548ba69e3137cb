/*
 * Represents one collectible advisor: its serialized definition (rarity, unlock type, perks,
 * portrait) plus per-player state kept in SaveSystem under keys that setup builds from the unique
 * ID. increment_count adds copies, recomputes the level through AdvisorManager, refreshes the
 * level thresholds and raises on_advisor_count_changed_event. on_activate and on_deactivate track
 * when the advisor is in use and accumulate its active seconds. get_total_value folds the perks
 * into one additive or multiplicative modifier, static compare methods give list orderings, and
 * the editor methods keep numeric IDs distinct. setup must run before any save-backed property is
 * read.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UnityEngine;

[Serializable]
public class AdvisorBase : DefintionLineageSpecific, IWeightedObject
{
	private const string SAVE_KEY_PREFIX = "Advisor::";

	[SerializeField]
	[HideInInspector]
	private string m_display_name_simplified;

	[HideInInspector]
	[SerializeField]
	private string m_numeric_id;

	[SerializeField]
	private AdvisorRarity m_rarity;

	[SerializeField]
	private string m_unique_id;

	[SerializeField]
	private string m_display_name;

	[SerializeField]
	private string m_flavor_text;

	[SerializeField]
	private AdvisorUnlockType m_unlock_type = AdvisorUnlockType.Invalid;

	[SerializeField]
	private int m_sort_weight;

	[SerializeField]
	private int m_weight;

	[SerializeField]
	private bool m_debug_only;

	[SerializeField]
	private ResourceID m_portrait_id;

	[SerializeField]
	private AdvisorPerk[] m_perks;

	private string m_display_name_lower;

	private string m_perk_description;

	private string m_perk_description_lower;

	private string m_save_key_time_activated;

	private string m_save_key_time_deactivated;

	private string m_save_key_time_unlocked;

	private string m_save_key_seconds_activated;

	/// <summary>
	/// Lowest candidate numeric ID that editor_validate tries when renumbering a duplicate; it only
	/// grows until editor_clear_id_lookup resets it to 0.
	/// </summary>
	private static int s_unused_id = 0;

	/// <summary>
	/// Editor-only map from numeric ID to the advisor that owns it; it stays null until
	/// editor_clear_id_lookup creates it.
	/// </summary>
	private static Dictionary<string, AdvisorBase> s_unique_ids = null;

	/// <summary>
	/// ComingSoon serves as the "not computed yet" marker for the lazy cache in MinAffectedKingdom.
	/// </summary>
	private KingdomType m_min_affected_kingdom = KingdomType.ComingSoon;

	public const int WEIGHT_MAX = 100000;

	public LineageType ActiveLineage
	{
		get;
		private set;
	}

	/// <summary>
	/// All save keys stay null until setup builds them from the unique ID.
	/// </summary>
	public string SaveKeyCount
	{
		get;
		private set;
	}

	public string SaveKeyCountGacha
	{
		get;
		private set;
	}

	public string SaveKeyCountShop
	{
		get;
		private set;
	}

	public string SaveKeyLevel
	{
		get;
		private set;
	}

	public string SaveKeyLevelGacha
	{
		get;
		private set;
	}

	public string SaveKeyLevelShop
	{
		get;
		private set;
	}

	/// <summary>
	/// Count thresholds for the current, next and previous level, refreshed by update_requirements
	/// after setup and after each count change.
	/// </summary>
	public int LevelRequirementCurrent
	{
		get;
		private set;
	}

	public int LevelRequirementNext
	{
		get;
		private set;
	}

	public int LevelRequirementPrevious
	{
		get;
		private set;
	}

	public int Weight
	{
		get;
		private set;
	}

	public override string UniqueID
	{
		get
		{
			return this.m_unique_id;
		}
	}

	public override string DisplayName
	{
		get
		{
			return this.m_display_name;
		}
	}

	/// <summary>
	/// Total copies owned from every source; the gacha and shop counts below only grow for their
	/// own sources, so they are subsets of this total.
	/// </summary>
	public int CurrentCount
	{
		get
		{
			return SaveSystem.get_int(this.SaveKeyCount, 0);
		}
		private set
		{
			SaveSystem.set_int(this.SaveKeyCount, value);
		}
	}

	public int CurrentCountGacha
	{
		get
		{
			return SaveSystem.get_int(this.SaveKeyCountGacha, 0);
		}
		private set
		{
			SaveSystem.set_int(this.SaveKeyCountGacha, value);
		}
	}

	public int CurrentCountShop
	{
		get
		{
			return SaveSystem.get_int(this.SaveKeyCountShop, 0);
		}
		private set
		{
			SaveSystem.set_int(this.SaveKeyCountShop, value);
		}
	}

	public string DescriptionUnavailable
	{
		get
		{
			// num is the kingdom the player must reach before this advisor becomes available: the
			// first affected kingdom minus the configured offset. It is only used when positive.
			int num = (int)(this.MinAffectedKingdom - ABVariables.ADVISOR_CITIES_PAST_ADVISOR_AVAILABLE.Value);
			// Checks run in priority order: special unlock types first, then the advisor's own
			// locked lineage, then the kingdom still to be reached, and finally a generic message.
			if (this.UnlockType == AdvisorUnlockType.GoldEmpire)
			{
				return Localization.Get("DESCRIPTION_LOCKED_GOLD_EMPIRE");
			}
			if (this.UnlockType == AdvisorUnlockType.Tournament)
			{
				return Localization.Get("DESCRIPTION_LOCKED_TOURNAMENT");
			}
			if (this.LineageType != LineageType.Invalid && !KingdomManager.is_lineage_unlocked(this.LineageType))
			{
				return Localization.Format("DESCRIPTION_LOCKED_LINEAGE", new object[]
				{
				StringDefinitions.DISPLAY_NAMES_LINEAGE[this.LineageType]
				});
			}
			if (num > 0)
			{
				// Example: with a first affected kingdom of value 5 and an offset of 2, the player
				// needs kingdom 3. If that kingdom's lineage is still locked, the lineage message
				// is shown instead of the house message.
				KingdomType kingdomType = (KingdomType)num;
				LineageType lineage_type = KingdomManager.get_lineage_type(kingdomType);
				if (lineage_type != LineageType.Invalid && !KingdomManager.is_lineage_unlocked(lineage_type))
				{
					return Localization.Format("DESCRIPTION_LOCKED_LINEAGE", new object[]
					{
					StringDefinitions.DISPLAY_NAMES_LINEAGE[lineage_type]
					});
				}
				return Localization.Format("DESCRIPTION_LOCKED_HOUSE", new object[]
				{
				StringDefinitions.DISPLAY_NAMES_KINGDOM[kingdomType]
				});
			}
			return Localization.Get("DESCRIPTION_LOCKED_KEEP_PLAYING");
		}
	}

	public string DisplayNameLower
	{
		get
		{
			if (string.IsNullOrEmpty(this.m_display_name_lower))
			{
				// Cached once and never cleared here, unlike the perk description caches.
				this.m_display_name_lower = this.DisplayName.ToLower();
			}
			return this.m_display_name_lower;
		}
	}

	public string DisplayNameSimplified
	{
		get
		{
			return this.m_display_name_simplified;
		}
	}

	public FestivalType FestivalType
	{
		get
		{
			switch (this.m_unlock_type)
			{
			case AdvisorUnlockType.FestivalCapitalistHill:
			case AdvisorUnlockType.FestivalCapitalistHillGacha:
				return FestivalType.CapitalistHill;
			case AdvisorUnlockType.FestivalChristmas:
			case AdvisorUnlockType.FestivalChristmasGacha:
				return FestivalType.Christmas;
			case AdvisorUnlockType.FestivalEaster:
			case AdvisorUnlockType.FestivalEasterGacha:
				return FestivalType.Easter;
			case AdvisorUnlockType.FestivalFathersDay:
			case AdvisorUnlockType.FestivalFathersDayGacha:
				return FestivalType.FathersDay;
			case AdvisorUnlockType.FestivalHalloween:
			case AdvisorUnlockType.FestivalHalloweenGacha:
				return FestivalType.Halloween;
			case AdvisorUnlockType.FestivalIndependenceDay:
			case AdvisorUnlockType.FestivalIndependenceDayGacha:
				return FestivalType.IndependenceDay;
			case AdvisorUnlockType.FestivalLaborDay:
			case AdvisorUnlockType.FestivalLaborDayGacha:
				return FestivalType.LaborDay;
			case AdvisorUnlockType.FestivalMotoCity:
			case AdvisorUnlockType.FestivalMotoCityGacha:
				return FestivalType.MotoCity;
			case AdvisorUnlockType.FestivalSpring:
			case AdvisorUnlockType.FestivalSpringGacha:
				return FestivalType.Spring;
			case AdvisorUnlockType.FestivalStPatricks:
			case AdvisorUnlockType.FestivalStPatricksGacha:
				return FestivalType.StPatricks;
			case AdvisorUnlockType.FestivalSummer:
			case AdvisorUnlockType.FestivalSummerGacha:
				return FestivalType.Summer;
			case AdvisorUnlockType.FestivalSuperBowl:
			case AdvisorUnlockType.FestivalSuperBowlGacha:
				return FestivalType.SuperBowl;
			case AdvisorUnlockType.FestivalThanksgiving:
			case AdvisorUnlockType.FestivalThanksgivingGacha:
				return FestivalType.Thanksgiving;
			case AdvisorUnlockType.FestivalValentines:
			case AdvisorUnlockType.FestivalValentinesGacha:
				return FestivalType.Valentines;
			}
			return FestivalType.Invalid;
		}
	}

	public string FlavorText
	{
		get
		{
			return this.m_flavor_text;
		}
	}

	public bool IsAvailable
	{
		get
		{
			// Owned advisors are always available. Others need their lineage unlocked, or no
			// lineage, and their first affected kingdom within the offset past the furthest
			// unlocked kingdom. For example, with furthest kingdom 4 and offset 1, advisors whose
			// first kingdom is up to 5 qualify.
			return this.IsUnlocked || ((this.LineageType == LineageType.Invalid || KingdomManager.is_lineage_unlocked(this.LineageType)) && this.MinAffectedKingdom <= KingdomManager.get_max_kingdom_unlocked(this.LineageType) + ABVariables.ADVISOR_CITIES_PAST_ADVISOR_AVAILABLE.Value);
		}
	}

	public bool IsDebugOnly
	{
		get
		{
			return this.m_debug_only;
		}
	}

	public bool IsGacha
	{
		get
		{
			switch (this.m_unlock_type)
			{
			case AdvisorUnlockType.FestivalEasterGacha:
			case AdvisorUnlockType.FestivalSummerGacha:
			case AdvisorUnlockType.FestivalHalloweenGacha:
			case AdvisorUnlockType.FestivalThanksgivingGacha:
			case AdvisorUnlockType.FestivalChristmasGacha:
			case AdvisorUnlockType.FestivalSuperBowlGacha:
			case AdvisorUnlockType.FestivalValentinesGacha:
			case AdvisorUnlockType.FestivalStPatricksGacha:
			case AdvisorUnlockType.FestivalSpringGacha:
			case AdvisorUnlockType.FestivalFathersDayGacha:
			case AdvisorUnlockType.FestivalIndependenceDayGacha:
			case AdvisorUnlockType.FestivalLaborDayGacha:
			case AdvisorUnlockType.FestivalMotoCityGacha:
			case AdvisorUnlockType.FestivalCapitalistHillGacha:
			case AdvisorUnlockType.Gacha:
				return true;
			default:
				return false;
			}
		}
	}

	public bool IsMaxLevel
	{
		get
		{
			return this.Level >= AdvisorManager.AdvisorMaxLevel;
		}
	}

	public bool IsUnlocked
	{
		get
		{
			// Ownership comes only from the saved count, so a count of 0 means locked.
			return this.CurrentCount > 0;
		}
	}

	public bool IsTournament
	{
		get
		{
			return this.m_unlock_type == AdvisorUnlockType.Tournament;
		}
	}

	public bool IsTutorial
	{
		get
		{
			return this.m_unlock_type == AdvisorUnlockType.Tutorial;
		}
	}

	public int Level
	{
		get
		{
			return SaveSystem.get_int(this.SaveKeyLevel, 0);
		}
		private set
		{
			SaveSystem.set_int(this.SaveKeyLevel, value);
		}
	}

	public int LevelGacha
	{
		get
		{
			return SaveSystem.get_int(this.SaveKeyLevelGacha, 0);
		}
		private set
		{
			SaveSystem.set_int(this.SaveKeyLevelGacha, value);
		}
	}

	public int LevelShop
	{
		get
		{
			return SaveSystem.get_int(this.SaveKeyLevelShop, 0);
		}
		private set
		{
			SaveSystem.set_int(this.SaveKeyLevelShop, value);
		}
	}

	public float LevelProgress
	{
		get
		{
			// An unowned advisor (level 0) and one at max level both report 0. Otherwise the
			// count's position between thresholds is returned: count 7 with thresholds 5 and 10
			// gives (7 - 5) / (10 - 5) = 0.4.
			if (this.Level == 0 || this.IsMaxLevel)
			{
				return 0f;
			}
			return (float)(this.CurrentCount - this.LevelRequirementCurrent) / (float)(this.LevelRequirementNext - this.LevelRequirementCurrent);
		}
	}

	public KingdomType MinAffectedKingdom
	{
		get
		{
			// Computed lazily as the smallest kingdom any perk touches. Franchise perks map
			// through their franchise's kingdom, and a franchise that BuildingManager cannot find
			// contributes nothing.
			if (this.m_min_affected_kingdom != KingdomType.ComingSoon)
			{
				return this.m_min_affected_kingdom;
			}
			for (int i = 0; i < this.m_perks.Length; i++)
			{
				KingdomType kingdomType = KingdomType.ComingSoon;
				if (this.m_perks[i].FranchiseType != FranchiseType.Invalid)
				{
					BuildingFranchise franchise = BuildingManager.get_franchise(this.m_perks[i].FranchiseType);
					if (franchise != null)
					{
						kingdomType = franchise.KingdomType;
					}
				}
				else
				{
					kingdomType = this.m_perks[i].KingdomType;
				}
				// If no perk names a kingdom below ComingSoon, the field keeps the marker value,
				// so the scan repeats on every read.
				if (kingdomType < this.m_min_affected_kingdom)
				{
					this.m_min_affected_kingdom = kingdomType;
				}
			}
			// A kingdom from an earlier lineage is raised to the first kingdom of the advisor's
			// own lineage.
			if (this.LineageType != LineageType.Invalid && KingdomManager.get_lineage_type(this.m_min_affected_kingdom) < this.LineageType)
			{
				this.m_min_affected_kingdom = KingdomManager.KINGDOMS[this.LineageType].first<KingdomType>();
			}
			return this.m_min_affected_kingdom;
		}
	}

	public string NumericID
	{
		get
		{
			if (string.IsNullOrEmpty(this.m_numeric_id))
			{
				// Strips both prefixes, so "proto_advisor_007" becomes "007"; the result is cached
				// in a serialized field.
				this.m_numeric_id = this.m_unique_id.Replace("proto_", string.Empty).Replace("advisor_", string.Empty);
			}
			return this.m_numeric_id;
		}
	}

	public string PerkDescription
	{
		get
		{
			if (string.IsNullOrEmpty(this.m_perk_description))
			{
				// Built from every perk at the current level and cached; increment_count and
				// localize_strings clear the cache so it is rebuilt after a level-up or a language
				// change.
				this.m_perk_description = string.Join("\n", this.Perks.Select((AdvisorPerk x) => x.get_description(this.Level)).ToArray<string>());
			}
			return this.m_perk_description;
		}
	}

	public string PerkDescriptionLower
	{
		get
		{
			if (string.IsNullOrEmpty(this.m_perk_description_lower))
			{
				this.m_perk_description_lower = this.PerkDescription.ToLower();
			}
			return this.m_perk_description_lower;
		}
	}

	public AdvisorPerk[] Perks
	{
		get
		{
			return this.m_perks;
		}
	}

	public ResourceID PortraitID
	{
		get
		{
			return this.m_portrait_id;
		}
	}

	public AdvisorRarity Rarity
	{
		get
		{
			return this.m_rarity;
		}
	}

	public override int SortWeight
	{
		get
		{
			// Packs several keys into one integer: active advisors (0) come before inactive ones
			// (2), owned (+0) before locked (+1), then rarity, then m_sort_weight. Example:
			// inactive, locked, rarity 3, weight 10 gives ((2 + 1) * 5 + 3) * 100001 + 10 =
			// 1800028, while an active owned advisor of rarity 0 and weight 10 gives 10. The bands
			// stay apart while rarity is below 5 and m_sort_weight below 100001.
			int num = (!AdvisorManager.is_active(this)) ? 2 : 0;
			num += ((!this.IsUnlocked) ? 1 : 0);
			num *= 5;
			num += (int)this.m_rarity;
			num *= 100001;
			return num + this.m_sort_weight;
		}
		set
		{
		}
	}

	public double SecondsActivated
	{
		get
		{
			// While active, the running session is added to the stored total; Math.Max stops a
			// clock that moved backwards from subtracting time.
			double seconds_activated = SaveSystem.get_double(this.m_save_key_seconds_activated, 0.0);
			if (AdvisorManager.is_active(this))
			{
				seconds_activated += Math.Max(0.0, Main.CurrentTime - this.TimeActivated);
			}
			return seconds_activated;
		}
	}

	public double TimeUnlocked
	{
		get
		{
			// -1 is the "never set" value shared by the three time properties.
			return SaveSystem.get_double(this.m_save_key_time_unlocked, -1.0);
		}
		private set
		{
			SaveSystem.set_double(this.m_save_key_time_unlocked, value);
		}
	}

	public double TimeActivated
	{
		get
		{
			return SaveSystem.get_double(this.m_save_key_time_activated, -1.0);
		}
		private set
		{
			SaveSystem.set_double(this.m_save_key_time_activated, value);
		}
	}

	public double TimeDeactivated
	{
		get
		{
			return SaveSystem.get_double(this.m_save_key_time_deactivated, -1.0);
		}
		private set
		{
			SaveSystem.set_double(this.m_save_key_time_deactivated, value);
		}
	}

	public AdvisorUnlockType UnlockType
	{
		get
		{
			return this.m_unlock_type;
		}
	}

	/// <summary>
	/// Only Shop and Pack have an advisor counterpart; any other product source maps to Invalid.
	/// </summary>
	public static AdvisorSource transpose_source(ProductSource product_source)
	{
		switch (product_source)
		{
		case ProductSource.Shop:
			return AdvisorSource.Shop;
		case ProductSource.Pack:
			return AdvisorSource.Pack;
		default:
			return AdvisorSource.Invalid;
		}
	}

	/// <summary>
	/// Advisors holding perk_type always come first and are ordered ascending among themselves; the
	/// ascending flag only reverses the order of the rest.
	/// </summary>
	public static int compare(AdvisorBase a, AdvisorBase b, AdvisorSortType sort_type, PerkType perk_type, bool ascending)
	{
		bool a_has_perk = a.has_perk_type(perk_type);
		bool b_has_perk = b.has_perk_type(perk_type);
		if (a_has_perk && b_has_perk)
		{
			return AdvisorBase.compare(a, b, sort_type);
		}
		if (a_has_perk)
		{
			return -1;
		}
		if (b_has_perk)
		{
			return 1;
		}
		return (!ascending) ? AdvisorBase.compare(b, a, sort_type) : AdvisorBase.compare(a, b, sort_type);
	}

	/// <summary>
	/// Each sort type breaks ties by falling through to Rarity and then DisplayName. If either
	/// display name is null, the result is 0.
	/// </summary>
	public static int compare(AdvisorBase a, AdvisorBase b, AdvisorSortType sort_type)
	{
		if (a.Equals(b))
		{
			return 0;
		}
		int num = 0;
		switch (sort_type)
		{
		case AdvisorSortType.ActivationDate:
		{
			num = AdvisorBase.compare_by_activation_date(a, b);
			if (num != 0)
			{
				return num;
			}
			return AdvisorBase.compare(a, b, AdvisorSortType.Rarity);
		}
		case AdvisorSortType.Owned:
			if (a.IsUnlocked != b.IsUnlocked)
			{
				return (!a.IsUnlocked) ? 1 : -1;
			}
			return AdvisorBase.compare(a, b, AdvisorSortType.Rarity);
		case AdvisorSortType.Perk:
		{
			// The arguments are swapped so advisors with more perks, or higher-ranked perks, come
			// first.
			num = AdvisorBase.compare_by_perk(b, a);
			if (num != 0)
			{
				return num;
			}
			return AdvisorBase.compare(a, b, AdvisorSortType.Rarity);
		}
		case AdvisorSortType.Rarity:
		{
			// Also swapped, so higher rarity sorts first.
			num = b.Rarity.CompareTo(a.Rarity);
			if (num != 0)
			{
				return num;
			}
			return AdvisorBase.compare(a, b, AdvisorSortType.DisplayName);
		}
		case AdvisorSortType.DisplayName:
			if (a.DisplayName != null && b.DisplayName != null)
			{
				return a.DisplayName.CompareTo(b.DisplayName);
			}
			break;
		}
		return num;
	}

	/// <summary>
	/// Example: "Duke of the North's" becomes "Duke Of The North's", then "DukeOfTheNorths" once
	/// spaces and punctuation are stripped, and finally diacritics are removed.
	/// </summary>
	public static string get_display_name_simplified(string display_name)
	{
		display_name = display_name.Replace(" the ", " The ").Replace(" of ", " Of ");
		display_name = display_name.Replace(" ", string.Empty).Replace("'", string.Empty).Replace(".", string.Empty).Replace("-", string.Empty).Replace(",", string.Empty).Replace("\"", string.Empty);
		display_name = GameHelperTycoon.remove_diacritics(display_name);
		return display_name;
	}

	/// <summary>
	/// Calls compile away outside the editor; this must run before editor_cache_id_lookup, which
	/// uses the dictionary created here.
	/// </summary>
	[Conditional("UNITY_EDITOR")]
	public static void editor_clear_id_lookup()
	{
		if (AdvisorBase.s_unique_ids == null)
		{
			AdvisorBase.s_unique_ids = new Dictionary<string, AdvisorBase>();
		}
		AdvisorBase.s_unique_ids.Clear();
		AdvisorBase.s_unused_id = 0;
	}

	[Conditional("UNITY_EDITOR")]
	public static void editor_cache_id_lookup(List<AdvisorBase> advisors)
	{
		for (int i = 0; i < advisors.Count; i++)
		{
			AdvisorBase advisorBase = advisors[i];
			// The first advisor registered for a numeric ID keeps it, so a later duplicate is
			// renumbered by editor_validate.
			if (!AdvisorBase.s_unique_ids.ContainsKey(advisorBase.NumericID))
			{
				AdvisorBase.s_unique_ids[advisorBase.NumericID] = advisorBase;
			}
		}
	}

	/// <summary>
	/// Builds every save key from "Advisor::" plus the unique ID, so the count key becomes
	/// "Advisor::proto_advisor_007Count". The count, level and time properties read these keys, so
	/// this must run first. It also copies the advisor's lineage into each perk and loads the level
	/// thresholds.
	/// </summary>
	public void setup()
	{
		this.ActiveLineage = LineageType.Invalid;
		string text = SAVE_KEY_PREFIX + this.m_unique_id;
		this.SaveKeyCount = text + "Count";
		this.SaveKeyCountGacha = text + "CountGacha";
		this.SaveKeyCountShop = text + "CountShop";
		this.SaveKeyLevel = text + "Level";
		this.SaveKeyLevelGacha = text + "LevelGacha";
		this.SaveKeyLevelShop = text + "LevelShop";
		this.m_save_key_time_activated = text + "DateActivated";
		this.m_save_key_time_deactivated = text + "DateDeactivated";
		this.m_save_key_time_unlocked = text + "DateUnlocked";
		this.m_save_key_seconds_activated = text + "SecondsActivated";
		for (int i = 0; i < this.m_perks.Length; i++)
		{
			this.m_perks[i].LineageType = this.LineageType;
		}
		this.update_requirements();
	}

	public void cache_weight()
	{
		this.Weight = this.m_weight;
	}

	public bool has_any_perk_type(PerkType[] perk_types)
	{
		if (perk_types.is_null_or_empty())
		{
			return false;
		}
		for (int i = 0; i < perk_types.Length; i++)
		{
			if (this.has_perk_type(perk_types[i]))
			{
				return true;
			}
		}
		return false;
	}

	public bool has_perk_type(PerkType perk_type)
	{
		for (int i = 0; i < this.m_perks.Length; i++)
		{
			if (this.m_perks[i].PerkType == perk_type)
			{
				return true;
			}
		}
		return false;
	}

	public double get_total_value(PerkType perk_type, LineageType lineage_type, KingdomType kingdom_type = KingdomType.Invalid, BuildingDefinitionFranchise franchise_definition = null, TierType tier_type = TierType.Invalid)
	{
		if (perk_type == PerkType.Invalid)
		{
			return 0.0;
		}
		bool is_additive = PerkBase.is_additive(perk_type);
		// Additive perks sum from 0 and multiplicative ones multiply from 1, so a mismatched
		// lineage or no relevant perk returns the neutral value.
		double total = (!is_additive) ? 1.0 : 0.0;
		if (this.LineageType != LineageType.Invalid && lineage_type != this.LineageType)
		{
			return total;
		}
		for (int i = 0; i < this.m_perks.Length; i++)
		{
			AdvisorPerk advisorPerk = this.m_perks[i];
			if (advisorPerk.is_relevant(perk_type, kingdom_type, franchise_definition, tier_type))
			{
				double value = advisorPerk.get_value(this.Level);
				if (advisorPerk.IsReduction)
				{
					// Reductions become their complement. For example, a multiplicative perk of
					// 1.5 and a 0.2 reduction give 1 * 1.5 * 0.8 = 1.2.
					value = 1.0 - value;
				}
				if (is_additive)
				{
					total += value;
				}
				else
				{
					total *= value;
				}
			}
		}
		return total;
	}

	public void on_activate(LineageType lineage_type)
	{
		// Advisors tied to another lineage ignore activation there.
		if (this.LineageType != LineageType.Invalid && this.LineageType != lineage_type)
		{
			return;
		}
		// An existing start time is kept, so activating again does not restart the session clock.
		if (this.TimeActivated == -1.0)
		{
			this.TimeActivated = Main.CurrentTime;
		}
		this.ActiveLineage = lineage_type;
	}

	public void on_deactivate(bool update_times)
	{
		this.ActiveLineage = LineageType.Invalid;
		if (!update_times)
		{
			return;
		}
		double seconds_saved = SaveSystem.get_double(this.m_save_key_seconds_activated, 0.0);
		// Folds the finished session into the stored total, then resets the start time to -1 so
		// the next on_activate begins a new session.
		double value = seconds_saved + Math.Max(0.0, Main.CurrentTime - this.TimeActivated);
		SaveSystem.set_double(this.m_save_key_seconds_activated, value);
		this.TimeActivated = -1.0;
		this.TimeDeactivated = Main.CurrentTime;
	}

	public void increment_count(int delta, AdvisorSource source)
	{
		// Zero or negative deltas are ignored, so counts never decrease here.
		if (delta <= 0)
		{
			return;
		}
		// The previous level is kept to measure the level gain and to detect a first unlock for
		// the event.
		int level = this.Level;
		this.CurrentCount += delta;
		// Relies on the gacha sources being contiguous in AdvisorSource between GachaBronze and GachaGold.
		if (source >= AdvisorSource.GachaBronze && source <= AdvisorSource.GachaGold)
		{
			this.CurrentCountGacha += delta;
		}
		else if (source == AdvisorSource.Shop)
		{
			this.CurrentCountShop += delta;
		}
		// The level comes from the total count, not from the per-source counts.
		this.Level = AdvisorManager.get_level(this.UnlockType, this.CurrentCount);
		this.update_requirements();
		// A count equal to delta means it was 0 before this call, so this is the first copy.
		if (this.CurrentCount == delta)
		{
			this.TimeUnlocked = Main.CurrentTime;
		}
		// num is the number of levels gained, credited to the gacha or shop level counter by
		// source. For example, going from level 2 to 4 through the shop adds 2 to LevelShop.
		int num = this.Level - level;
		if (num > 0)
		{
			this.m_perk_description = null;
			this.m_perk_description_lower = null;
			if (source >= AdvisorSource.GachaBronze && source <= AdvisorSource.GachaGold)
			{
				this.LevelGacha += num;
			}
			else if (source == AdvisorSource.Shop)
			{
				this.LevelShop += num;
			}
		}
		if (AdvisorBase.on_advisor_count_changed_event != null)
		{
			// Arguments are the advisor, whether an already levelled advisor gained a level,
			// whether its previous level was 0, and the source.
			AdvisorBase.on_advisor_count_changed_event(this, level > 0 && num > 0, level == 0, source);
		}
	}

	public static event Action<AdvisorBase, bool, bool, AdvisorSource> on_advisor_count_changed_event;

	/// <summary>
	/// Clears the perk description caches so they are rebuilt in the current language on the next
	/// read.
	/// </summary>
	public void localize_strings()
	{
		this.m_perk_description = null;
		this.m_perk_description_lower = null;
	}

	public void update_requirements()
	{
		this.LevelRequirementCurrent = AdvisorManager.get_level_requirement(this.Level);
		this.LevelRequirementNext = AdvisorManager.get_level_requirement(this.Level + 1);
		this.LevelRequirementPrevious = AdvisorManager.get_level_requirement(this.Level - 1);
	}

	[Conditional("UNITY_EDITOR"), Conditional("DEBUG")]
	public void debug_reset()
	{
		SaveSystem.delete_key(this.SaveKeyCount, SaveKeyType.Other);
		SaveSystem.delete_key(this.SaveKeyCountGacha, SaveKeyType.Other);
		SaveSystem.delete_key(this.SaveKeyCountShop, SaveKeyType.Other);
		SaveSystem.delete_key(this.m_save_key_time_activated, SaveKeyType.Other);
		SaveSystem.delete_key(this.m_save_key_time_deactivated, SaveKeyType.Other);
		SaveSystem.delete_key(this.m_save_key_time_unlocked, SaveKeyType.Other);
		SaveSystem.delete_key(this.m_save_key_seconds_activated, SaveKeyType.Other);
	}

	public override void editor_validate()
	{
		// Expects editor_cache_id_lookup to have registered this ID, since the indexer throws
		// KeyNotFoundException otherwise. When the ID belongs to another advisor, the first free
		// three-digit ID from s_unused_id upward is taken, such as "proto_advisor_012".
		if (AdvisorBase.s_unique_ids[this.NumericID] != this)
		{
			while (AdvisorBase.s_unique_ids.ContainsKey(AdvisorBase.s_unused_id.ToString("000")))
			{
				AdvisorBase.s_unused_id++;
			}
			this.m_unique_id = "proto_advisor_" + AdvisorBase.s_unused_id.ToString("000");
			// Clearing the cached numeric ID makes NumericID derive it again from the new unique
			// ID.
			this.m_numeric_id = null;
		}
		AdvisorBase.s_unique_ids[this.NumericID] = this;
		this.m_editor_display_name = string.Format("[{0}] {1}", this.NumericID, this.DisplayName);
		this.m_display_name_simplified = AdvisorBase.get_display_name_simplified(this.DisplayName);
		// The lineage comes from the last perk that names a franchise or a kingdom, since each
		// such perk overwrites it.
		for (int i = 0; i < this.m_perks.Length; i++)
		{
			AdvisorPerk advisorPerk = this.m_perks[i];
			if (advisorPerk.FranchiseType != FranchiseType.Invalid)
			{
				this.m_lineage_type = KingdomManager.get_lineage_type(advisorPerk.FranchiseType);
			}
			else if (advisorPerk.KingdomType != KingdomType.Invalid)
			{
				this.m_lineage_type = KingdomManager.get_lineage_type(advisorPerk.KingdomType);
			}
		}
	}

	/// <summary>
	/// Active advisors sort after inactive ones, with earlier activation first. Among inactive
	/// ones, those deactivated at some point sort after never-deactivated ones, with earlier
	/// deactivation first.
	/// </summary>
	private static int compare_by_activation_date(AdvisorBase a, AdvisorBase b)
	{
		bool a_is_active = AdvisorManager.is_active(a);
		bool b_is_active = AdvisorManager.is_active(b);
		if (a_is_active && b_is_active)
		{
			return a.TimeActivated.CompareTo(b.TimeActivated);
		}
		if (a_is_active)
		{
			return 1;
		}
		if (b_is_active)
		{
			return -1;
		}
		if (a.TimeDeactivated > 0.0 && b.TimeDeactivated > 0.0)
		{
			return a.TimeDeactivated.CompareTo(b.TimeDeactivated);
		}
		if (a.TimeDeactivated > 0.0)
		{
			return 1;
		}
		if (b.TimeDeactivated > 0.0)
		{
			return -1;
		}
		return 0;
	}

	/// <summary>
	/// Fewer perks sort first here. Single-perk advisors then compare by the perk type's position
	/// in SORT_ORDER_PERK_TYPE, where a missing type gets -1 and sorts first. Multi-perk advisors
	/// compare their top-ranked perks instead.
	/// </summary>
	private static int compare_by_perk(AdvisorBase a, AdvisorBase b)
	{
		int num = a.Perks.Length.CompareTo(b.Perks.Length);
		if (num != 0)
		{
			return num;
		}
		if (a.Perks.Length == 0)
		{
			return 0;
		}
		AdvisorPerk advisorPerk = a.Perks[0];
		AdvisorPerk advisorPerk2 = b.Perks[0];
		if (a.Perks.Length == 1)
		{
			// Equal positions fall through to compare_by_target on the two first perks.
			num = Array.IndexOf<PerkType>(AdvisorPerk.SORT_ORDER_PERK_TYPE, advisorPerk.PerkType).CompareTo(Array.IndexOf<PerkType>(AdvisorPerk.SORT_ORDER_PERK_TYPE, advisorPerk2.PerkType));
			if (num != 0)
			{
				return num;
			}
		}
		else
		{
			advisorPerk = a.get_max_affecting_perk();
			advisorPerk2 = b.get_max_affecting_perk();
		}
		return AdvisorPerk.compare_by_target(advisorPerk, advisorPerk2);
	}

	/// <summary>
	/// Returns the perk that compare_by_target ranks highest, keeping the earlier one on ties, or
	/// null when there are no perks.
	/// </summary>
	private AdvisorPerk get_max_affecting_perk()
	{
		AdvisorPerk advisorPerk = null;
		for (int i = 0; i < this.Perks.Length; i++)
		{
			if (advisorPerk == null || AdvisorPerk.compare_by_target(this.Perks[i], advisorPerk) > 0)
			{
				advisorPerk = this.Perks[i];
			}
		}
		return advisorPerk;
	}
}
