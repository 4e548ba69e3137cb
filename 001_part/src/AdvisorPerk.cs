/*
 * Describes a serializable advisor perk: a per-level value table, a cached identifier and a sort
 * order by target. It also builds localized descriptions. The description methods pass the literal
 * "{0}" through the chosen localization key so that the level's value can be inserted last. The
 * key and its extra arguments are picked in a fixed order: player resource, then franchise
 * category, then franchise type, then kingdom, then the tier and event rules in
 * get_description_aux. Where the perk has no lineage of its own, the active lineage from
 * KingdomManager is used.
 */
using UnityEngine;
using System;


/// <summary>
/// Plain holder pairing a lineage with two integer positions; nothing in this class reads it.
/// </summary>
public class PresetInfo
{
	public LineageType LineageType;
	public int Index;
	public int Slot;
}

[Serializable]
public class AdvisorPerk : PerkBase
{
	/// <summary>
	/// A perk type's rank is its position in this array.
	/// </summary>
	public static readonly PerkType[] SORT_ORDER_PERK_TYPE = new PerkType[]
	{
	    PerkType.Invalid,
	    PerkType.Income,
	    PerkType.Maturation,
	    PerkType.MilestoneCost,
	    PerkType.UpgradeCost,
	    PerkType.TapIncome,
	    PerkType.TapCritFrequency,
	    PerkType.TapCritPotency,
	    PerkType.TapPremiumFrequency,
	    PerkType.PrestigePotency,
	    PerkType.CurrencyPrestigePotency,
	    PerkType.AdvisorPassiveBonus,
	    PerkType.LuckyEventDuration,
	    PerkType.LuckyEventPotency,
	    PerkType.GoldEmpireProductPrice,
	    PerkType.GoldEmpireMilestoneCost,
	    PerkType.GoldEmpireUpgradeCost,
	    PerkType.GoldEmpireIncome,
	    PerkType.PerkCost,
	    PerkType.PerkRequirement,
	    PerkType.TapCrateKeyFrequency,
	    PerkType.TapGoldEmpireFrequency,
	    PerkType.TapFestivalFrequency,
	    PerkType.RewardCrateCurrencyFestival,
	    PerkType.RewardCrateCurrencyGoldEmpire,
	    PerkType.RewardCrateProductPrice,
	    PerkType.QuestCrateCurrencyGoldEmpire,
	    PerkType.QuestCrateCurrencySoft,
	    PerkType.SocialCrateCurrencySoft,
	    PerkType.GachaProductPrice,
	    PerkType.AdvisorProductPrice,
	    PerkType.TournamentCrateKey,
	    PerkType.TournamentCurrencyGoldEmpire,
	    PerkType.FacebookCrateKey,
	    PerkType.FacebookCurrencyGoldEmpire,
	    PerkType.LuckyEventCurrencySoft,
	    PerkType.LuckyEventIncome,
	    PerkType.LuckyEventTapCrit
	};

	/// <summary>
	/// compare_by_target ranks franchise categories by their position here, so Invalid (index 0)
	/// comes before Industrial.
	/// </summary>
	public static readonly FranchiseCategory[] SORT_ORDER_FRANCHISE_CATEGORY = new FranchiseCategory[]
	{
		FranchiseCategory.Invalid,
		FranchiseCategory.Industrial,
		FranchiseCategory.Commerce,
		FranchiseCategory.Shopping,
		FranchiseCategory.Food,
		FranchiseCategory.Public,
		FranchiseCategory.Entertainment
	};

	/// <summary>
	/// Values indexed by perk level; get_value falls back to the base Value when a level has no
	/// entry.
	/// </summary>
	[SerializeField] protected double[] m_level_values;

	/// <summary>
	/// Perk types listed here are rendered with build_percent in get_value_string, and all others
	/// with double_to_string.
	/// </summary>
	public bool IsPercent
	{
		get
		{
			switch (PerkType) {
			case PerkType.PrestigePotency:
			case PerkType.MilestoneCost:
			case PerkType.CurrencyPrestigePotency:
			case PerkType.AdvisorPassiveBonus:
			case PerkType.GoldEmpireMilestoneCost:
			case PerkType.GoldEmpireProductPrice:
			case PerkType.PerkCost:
			case PerkType.RewardCrateProductPrice:
			case PerkType.GachaProductPrice:
			case PerkType.PerkRequirement:
			case PerkType.GoldEmpireUpgradeCost:
			case PerkType.AdvisorProductPrice:
			case PerkType.UpgradeCost:
				return true;
			default:
				return false;
			}
		}
	}
	private LineageType m_lineage_type = LineageType.Invalid;
	private string m_unique_id;
	/// <summary>
	/// Built once on first read from the perk type's cached name, followed by the kingdom,
	/// franchise category and franchise type names in that order. Parts that are Invalid are
	/// skipped. While the cached string is non-empty, later changes to those fields are not
	/// reflected.
	/// </summary>
	public override string UniqueID
	{
		get
		{
			if (String.IsNullOrEmpty(m_unique_id)) {
				m_unique_id = EnumCache.PERK_TYPE [m_perk_type];
				if (m_kingdom_type != KingdomType.Invalid) {
					m_unique_id += EnumCache.KINGDOM_TYPE [m_kingdom_type];
				}

				if (m_franchise_category != FranchiseCategory.Invalid) {
					m_unique_id += EnumCache.FRANCHISE_CATEGORY [m_franchise_category];
				}

				if (m_franchise_type != FranchiseType.Invalid) {
					m_unique_id += EnumCache.FRANCHISE_TYPE [m_franchise_type];
				}
			}
			return m_unique_id;
		}
	}

	public override LineageType LineageType
	{
		get{ return m_lineage_type; }
		set{ m_lineage_type = value; }
	}

	/// <summary>
	/// Comparison for sorting. Perks with a kingdom sort before perks without one. Next comes the
	/// franchise category's position in SORT_ORDER_FRANCHISE_CATEGORY, ascending. Then the kingdom
	/// and the franchise type are compared in descending enum order, since cmp is negated.
	/// </summary>
	public static int compare_by_target(AdvisorPerk a, AdvisorPerk b)
	{
		int cmp = 0;
		if (a.KingdomType == KingdomType.Invalid && b.KingdomType != KingdomType.Invalid) {
			return 1;
		}
		if (a.KingdomType != KingdomType.Invalid && b.KingdomType == KingdomType.Invalid) {
			return -1;
		}

		cmp = Array.IndexOf(SORT_ORDER_FRANCHISE_CATEGORY, a.FranchiseCategory).CompareTo(
				  Array.IndexOf(SORT_ORDER_FRANCHISE_CATEGORY, b.FranchiseCategory));
		if (cmp != 0) {
			return cmp;
		}
		cmp = a.KingdomType.CompareTo(b.KingdomType);
		if (cmp != 0) {
			return -cmp;
		}
		cmp = a.FranchiseType.CompareTo(b.FranchiseType);
		if (cmp != 0) {
			return -cmp;
		}
		return cmp;
	}

	/// <summary>
	/// Example: with three level values, level 2 returns the third entry, while level 5 returns
	/// Value.
	/// </summary>
	public double get_value(int level)
	{
		if (m_level_values.is_index_valid(level)) {
			return m_level_values[level];
		} else {
			return Value;
		}
	}

	public string get_value_string(int level)
	{
		return IsPercent ? StringDefinitions.build_percent(get_value(level)) : StringDefinitions.double_to_string(get_value(level));
	}

	public string get_description(int level)
	{
		// The placeholder "{0}" is passed in as the value, so the localized text keeps "{0}" where
		// the number goes.
		string desc = get_description("{0}");
		string value_string = get_value_string(level);

		// The text is formatted only when it contains "{0}" and exactly one "}" (the search for a
		// second "}" after the first fails). Any other text is returned unformatted rather than
		// sent to string.Format.
		if (desc.IndexOf("{0}") != -1 && desc.IndexOf("}", desc.IndexOf("}") + 1) == -1) {
			return string.Format(desc, value_string);
		} else {
			return desc;
		}
	}

	public string get_description_verbose(int level)
	{
		string desc = get_description_verbose("{0}");
		string value_string = get_value_string(level);

		// Same single-closing-brace check as get_description(int).
		if (desc.IndexOf("{0}") != -1 && desc.IndexOf("}", desc.IndexOf("}") + 1) == -1) {
			return string.Format(desc, value_string);
		} else {
			return desc;
		}
	}

	/// <summary>
	/// The first matching rule returns. A non-empty player resource name wins outright; otherwise
	/// the franchise category, franchise type or kingdom key applies, and the tier name is added as
	/// an extra argument when TierType is set.
	/// </summary>
	public string get_description(string value_string = "{0}")
	{
		string key = StringDefinitions.KEYS_DISPLAY_NAME_ADVISOR_PERK [PerkType];
		string player_resource_string = get_player_resource_string();
		if (!string.IsNullOrEmpty(player_resource_string)) {
			return Localization.Format(key, value_string, player_resource_string);
		}
		string tier_string = string.Empty;
		if (TierType != TierType.Invalid) {
			tier_string = StringDefinitions.DISPLAY_NAMES_TIER_TYPE [TierType];
		}
		if (FranchiseCategory != FranchiseCategory.Invalid) {
			key = StringDefinitions.KEYS_DISPLAY_NAME_ADVISOR_PERK_FRANCHISE_CATEGORY [PerkType];
			if (!string.IsNullOrEmpty(tier_string)) {
				return Localization.Format(key, 
					value_string, tier_string, StringDefinitions.DISPLAY_NAMES_FRANCHISE_CATEGORY [FranchiseCategory]);
			} else {
				return Localization.Format(key, 
					value_string, StringDefinitions.DISPLAY_NAMES_FRANCHISE_CATEGORY [FranchiseCategory]);
			}
		} else if (FranchiseType != FranchiseType.Invalid) {
			key = StringDefinitions.KEYS_DISPLAY_NAME_ADVISOR_PERK_FRANCHISE_TYPE [PerkType];
			if (!string.IsNullOrEmpty(tier_string)) {
				return Localization.Format(key, 
					value_string, tier_string, StringDefinitions.DISPLAY_NAMES_FRANCHISE [FranchiseType]);
			} else {
				return Localization.Format(key, 
					value_string, StringDefinitions.DISPLAY_NAMES_FRANCHISE [FranchiseType]);
			}
		} else if (KingdomType != KingdomType.Invalid) {
			key = StringDefinitions.KEYS_DISPLAY_NAME_ADVISOR_PERK_KINGDOM [PerkType];
			if (!string.IsNullOrEmpty(tier_string)) {
				return Localization.Format(key, 
					value_string, tier_string, StringDefinitions.DISPLAY_NAMES_KINGDOM [KingdomType]);
			} else {
				return Localization.Format(key, 
					value_string, StringDefinitions.DISPLAY_NAMES_KINGDOM [KingdomType]);
			}
		} else {
			return get_description_aux(key, value_string);
		}
	}

	public string get_description_verbose(string value_string = "{0}")
	{
		string key = StringDefinitions.KEYS_DISPLAY_NAME_ADVISOR_PERK_VERBOSE [PerkType];
		// true asks get_player_resource_string for the plural name of the prestige-currency perk
		// types.
		string player_resource_string = get_player_resource_string(true);
		if (!string.IsNullOrEmpty(player_resource_string)) {
			return Localization.Format(key, value_string, player_resource_string);
		}

		string tier_string = string.Empty;
		if (TierType != TierType.Invalid) {
			tier_string = StringDefinitions.DISPLAY_NAMES_TIER_TYPE [TierType];
		}
		if (FranchiseCategory != FranchiseCategory.Invalid) {
			key = StringDefinitions.KEYS_DISPLAY_NAME_ADVISOR_PERK_FRANCHISE_CATEGORY_VERBOSE [PerkType];
			if (!string.IsNullOrEmpty(tier_string)) {
				// In the verbose keys with a tier, the value is passed both first and last.
				// Without a tier, the target name comes first and the value second.
				return Localization.Format(key, 
					value_string, tier_string, StringDefinitions.DISPLAY_NAMES_FRANCHISE_CATEGORY [FranchiseCategory], value_string);
			} else {
				return Localization.Format(key, 
					StringDefinitions.DISPLAY_NAMES_FRANCHISE_CATEGORY [FranchiseCategory], value_string);
			}
		} else if (FranchiseType != FranchiseType.Invalid) {
			key = StringDefinitions.KEYS_DISPLAY_NAME_ADVISOR_PERK_FRANCHISE_TYPE_VERBOSE [PerkType];
			if (!string.IsNullOrEmpty(tier_string)) {
				return Localization.Format(key, 
					value_string, tier_string, StringDefinitions.DISPLAY_NAMES_FRANCHISE [FranchiseType], value_string);
			} else {
				return Localization.Format(key, 
					StringDefinitions.DISPLAY_NAMES_FRANCHISE [FranchiseType], value_string);
			}
		} else if (KingdomType != KingdomType.Invalid) {
			key = StringDefinitions.KEYS_DISPLAY_NAME_ADVISOR_PERK_KINGDOM_VERBOSE [PerkType];
			if (!string.IsNullOrEmpty(tier_string)) {
				return Localization.Format(key, 
					value_string, tier_string, StringDefinitions.DISPLAY_NAMES_KINGDOM [KingdomType], value_string);
			} else {
				return Localization.Format(key, 
					StringDefinitions.DISPLAY_NAMES_KINGDOM [KingdomType], value_string);
			}
		} else {
			return get_description_aux(key, value_string);
		}
	}

	/// <summary>
	/// The fallback when the perk has no franchise or kingdom target. For AdvisorProductPrice,
	/// tiers Bronze through Platinum become the one- to four-star rarity names and Global becomes
	/// "LABEL_GLOBAL".
	/// </summary>
	private string get_description_aux(string key, string value_string)
	{
		string tier_string = string.Empty;
		if (TierType != TierType.Invalid) {
			tier_string = StringDefinitions.DISPLAY_NAMES_TIER_TYPE [TierType];
		}
		if (PerkType == PerkType.AdvisorProductPrice) {
			switch (TierType) {
			case TierType.Bronze:
				tier_string = StringDefinitions.DISPLAY_NAMES_ADVISOR_RARITY [AdvisorRarity.OneStar];
				break;
			case TierType.Silver:
				tier_string = StringDefinitions.DISPLAY_NAMES_ADVISOR_RARITY [AdvisorRarity.TwoStar];
				break;
			case TierType.Gold:
				tier_string = StringDefinitions.DISPLAY_NAMES_ADVISOR_RARITY [AdvisorRarity.ThreeStar];
				break;
			case TierType.Platinum:
				tier_string = StringDefinitions.DISPLAY_NAMES_ADVISOR_RARITY [AdvisorRarity.FourStar];
				break;
			case TierType.Global:
				tier_string = Localization.Get("LABEL_GLOBAL");
				break;
			}
		}

		// Festival and soft-currency crate perks return before the tier check. Their tier name
		// goes last, after the festival or currency name.
		if (PerkType == PerkType.RewardCrateCurrencyFestival) {
			return Localization.Format(key, 
				value_string, StringDefinitions.DISPLAY_NAMES_FESTIVAL [FestivalManager.ActiveFestival], tier_string);

		} else if (PerkType == PerkType.SocialCrateCurrencySoft || PerkType == PerkType.QuestCrateCurrencySoft) {
			return Localization.Format(key, 
				value_string, StringDefinitions.DISPLAY_NAMES_PLAYER_RESOURCE_PLURAL [KingdomManager.CURRENCY_SOFT [(m_lineage_type == LineageType.Invalid) ? KingdomManager.ActiveLineage : m_lineage_type]], tier_string);

		} else if (!string.IsNullOrEmpty(tier_string)) {
			// A perk with a tier name returns here, so the lucky-event branch below is reached
			// only when there is no tier name.
			return Localization.Format(key, 
				value_string, tier_string);

		} else if (PerkType == PerkType.LuckyEventCurrencySoft || 
			       PerkType == PerkType.LuckyEventIncome || 
			       PerkType == PerkType.LuckyEventPotency || 
			       PerkType == PerkType.LuckyEventTapCrit) {
			// The event name comes from a localization key held in
			// ABVariables.LUCKY_EVENTS_LOCALIZATION_KEY.
			return Localization.Format(key, 
				value_string, Localization.Get(ABVariables.LUCKY_EVENTS_LOCALIZATION_KEY.Value));

		} else {
			return Localization.Format(key, value_string);
		}
	}

	/// <summary>
	/// Returns the display name of the resource that the perk affects, or an empty string for perk
	/// types not listed. The empty string is what tells the description methods to fall through to
	/// their other rules.
	/// </summary>
	private string get_player_resource_string(bool is_verbose = false)
	{
		LineageType li_type = (m_lineage_type == LineageType.Invalid) ? KingdomManager.ActiveLineage : m_lineage_type;
		switch (PerkType)
		{
		case PerkType.FacebookCrateKey:
			return StringDefinitions.DISPLAY_NAMES_PLAYER_RESOURCE [PlayerResourceType.CrateKey];

		case PerkType.FacebookCurrencyGoldEmpire:
			return StringDefinitions.DISPLAY_NAMES_PLAYER_RESOURCE [PlayerResourceType.CurrencyGoldEmpire];

		case PerkType.GoldEmpireProductPrice:
			return StringDefinitions.DISPLAY_NAMES_PLAYER_RESOURCE [KingdomManager.CURRENCY_SOFT [li_type]];

		case PerkType.PrestigePotency:
			return StringDefinitions.DISPLAY_NAMES_PLAYER_RESOURCE [KingdomManager.CURRENCY_PRESTIGE [li_type]];

		case PerkType.TapFestivalFrequency:
			return StringDefinitions.DISPLAY_NAMES_PLAYER_RESOURCE [FestivalManager.ActiveCurrencyFestival];

		case PerkType.TapGoldEmpireFrequency:
			return StringDefinitions.DISPLAY_NAMES_PLAYER_RESOURCE [PlayerResourceType.CurrencyGoldEmpire];

		case PerkType.CurrencyPrestigePotency:
		case PerkType.PerkCost:
		case PerkType.PerkRequirement:
			return (is_verbose) ? StringDefinitions.DISPLAY_NAMES_PLAYER_RESOURCE_PLURAL [KingdomManager.CURRENCY_PRESTIGE [li_type]] :
				StringDefinitions.DISPLAY_NAMES_PLAYER_RESOURCE [KingdomManager.CURRENCY_PRESTIGE [li_type]];

		default:
			return string.Empty;
		}
	}
}
