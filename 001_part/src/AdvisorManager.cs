/*
 * Keeps the game's advisor roster. It builds per-lineage and combined lists from serialized
 * definitions, tracks which advisors fill the SLOT_COUNT active slots of each lineage, and stores
 * those slots and PRESET_COUNT presets per lineage under SaveSystem keys. setup must run before
 * anything else: it subscribes to advisor-count and lineage-change events, builds the lists,
 * generates the preset save keys, restores the saved slots and computes the passive income bonus.
 * After loading, every activation (single, bulk, preset switch, count change, debug) goes through
 * activate_advisor, which writes both the active-slot key and the current preset's key for that
 * slot. Perk totals are combined from active advisors either additively or multiplicatively. The
 * Income perk is further scaled by a passive bonus derived from every unlocked advisor's level.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Random = UnityEngine.Random;



/// <summary>
/// All advisor state is static. The instance reached through Data only supplies the four serialized
/// configuration lists, so it must exist before setup or any level or portrait lookup runs.
/// </summary>
public class AdvisorManager : MonoBehaviourSingletonTycoon<AdvisorManager>
{
	/// <summary>
	/// Save key for the persisted unlocked-advisor count. setup and every count change rewrite it,
	/// so IsPresetsUnlocked can read one int instead of rescanning the roster.
	/// </summary>
	public const string SAVE_KEY_NUM_ADVISORS = "AdvisorManager::AdvisorManagerNumAdvisors";
	/// <summary>
	/// Number of presets per lineage. Valid preset indexes are 0 to PRESET_COUNT - 1, and it is
	/// also the row count of each SAVE_KEY_PRESETS list.
	/// </summary>
	public const int PRESET_COUNT = 6;
	/// <summary>
	/// Unlocked-advisor count at which presets open. IsPresetsUnlocked also opens them earlier once
	/// the Space lineage is unlocked.
	/// </summary>
	public const int PRESET_REQUIREMENT = 30;
	/// <summary>
	/// Number of active slots per lineage. Every s_active_advisors array, every preset and every
	/// per-slot key list has this length.
	/// </summary>
	public const int SLOT_COUNT = 3;

	/// <summary>
	/// Format for one preset slot key: lineage string, preset index, slot index. For lineage string
	/// S, preset 2 and slot 1, it gives "AdvisorManager::PresetS_2_1".
	/// </summary>
	private const string SAVE_KEY_PRESET_BASE = "AdvisorManager::Preset{0}_{1}_{2}";

	/// <summary>
	/// Premium-currency cost of each preset level, indexed 0 to 5. Levels 0 and 1 are free; after
	/// that the cost rises by 50 per level, so level 3 costs 100. Entry 0 of Earth also serves as
	/// the zero-cost fallback in get_preset_price.
	/// </summary>
	private static readonly Dictionary<LineageType, List<PlayerResourceDelta>> PRESET_PRICES = new Dictionary<LineageType, List<PlayerResourceDelta>>()
	{
		{ LineageType.Earth, new List<PlayerResourceDelta>() { new PlayerResourceDelta(PlayerResourceType.CurrencyPremium, 0), new PlayerResourceDelta(PlayerResourceType.CurrencyPremium, 0), new PlayerResourceDelta(PlayerResourceType.CurrencyPremium, 50), new PlayerResourceDelta(PlayerResourceType.CurrencyPremium, 100), new PlayerResourceDelta(PlayerResourceType.CurrencyPremium, 150), new PlayerResourceDelta(PlayerResourceType.CurrencyPremium, 200) } },
		{ LineageType.Space, new List<PlayerResourceDelta>() { new PlayerResourceDelta(PlayerResourceType.CurrencyPremium, 0), new PlayerResourceDelta(PlayerResourceType.CurrencyPremium, 0), new PlayerResourceDelta(PlayerResourceType.CurrencyPremium, 50), new PlayerResourceDelta(PlayerResourceType.CurrencyPremium, 100), new PlayerResourceDelta(PlayerResourceType.CurrencyPremium, 150), new PlayerResourceDelta(PlayerResourceType.CurrencyPremium, 200) } },
		{ LineageType.Jungle, new List<PlayerResourceDelta>() { new PlayerResourceDelta(PlayerResourceType.CurrencyPremium, 0), new PlayerResourceDelta(PlayerResourceType.CurrencyPremium, 0), new PlayerResourceDelta(PlayerResourceType.CurrencyPremium, 50), new PlayerResourceDelta(PlayerResourceType.CurrencyPremium, 100), new PlayerResourceDelta(PlayerResourceType.CurrencyPremium, 150), new PlayerResourceDelta(PlayerResourceType.CurrencyPremium, 200) } },
	};

	/// <summary>
	/// One save key per active slot for each lineage, holding the UniqueID of the advisor in that
	/// slot, or an empty string when the slot is empty.
	/// </summary>
	private static readonly Dictionary<LineageType, List<string>> SAVE_KEY_ACTIVE_ADVISORS = new Dictionary<LineageType, List<string>>()
	{
		{ LineageType.Earth, new List<string>() { "AdvisorManager::ActiveAdvisorA0", "AdvisorManager::ActiveAdvisorA1", "AdvisorManager::ActiveAdvisorA2" } },
		{ LineageType.Space, new List<string>() { "AdvisorManager::ActiveAdvisorB0", "AdvisorManager::ActiveAdvisorB1", "AdvisorManager::ActiveAdvisorB2" } },
		{ LineageType.Jungle, new List<string>() { "AdvisorManager::ActiveAdvisorC0", "AdvisorManager::ActiveAdvisorC1", "AdvisorManager::ActiveAdvisorC2" } },
	};
	/// <summary>
	/// Starts as empty lists. setup appends PRESET_COUNT rows of SLOT_COUNT formatted keys, so the
	/// table is read as SAVE_KEY_PRESETS[lineage][preset][slot]. Reading it before setup throws on
	/// the index.
	/// </summary>
	private static readonly Dictionary<LineageType, List<List<string>>> SAVE_KEY_PRESETS = new Dictionary<LineageType, List<List<string>>>()
	{
		{ LineageType.Earth, new List<List<string>>(PRESET_COUNT) },
		{ LineageType.Space, new List<List<string>>(PRESET_COUNT) },
		{ LineageType.Jungle, new List<List<string>>(PRESET_COUNT) },
	};
	/// <summary>
	/// Save key per lineage for the preset that is currently applied. load_active_advisors writes 0
	/// the first time it finds none.
	/// </summary>
	private static readonly Dictionary<LineageType, string> SAVE_KEY_PRESET_INDEX = new Dictionary<LineageType, string>()
	{
		{ LineageType.Earth, "AdvisorManager::PresetIndexEarth" },
		{ LineageType.Space, "AdvisorManager::PresetIndexSpace" },
		{ LineageType.Jungle, "AdvisorManager::PresetIndexJungle" },
	};
	/// <summary>
	/// Save key per lineage for the highest preset index the player may switch to. activate_preset
	/// rejects indexes above it, and unlock_preset raises it.
	/// </summary>
	private static readonly Dictionary<LineageType, string> SAVE_KEY_PRESET_LEVEL = new Dictionary<LineageType, string>()
	{
		{ LineageType.Earth, "AdvisorManager::PresetLevelEarth" },
		{ LineageType.Space, "AdvisorManager::PresetLevelSpace" },
		{ LineageType.Jungle, "AdvisorManager::PresetLevelJungle" },
	};



	/// <summary>
	/// Raised by a non-bulk activate_advisor with the lineage, the slot, the new advisor (possibly
	/// null) and the advisor it replaced (possibly null).
	/// </summary>
	public static event Action<LineageType, int, AdvisorBase, AdvisorBase> on_advisor_activated_event;
	/// <summary>
	/// Raised at the end of every update_passive_income_bonus call, including those triggered by
	/// count changes and preset switches.
	/// </summary>
	public static event Action on_advisor_passive_bonus_changed_event;
	/// <summary>
	/// Raised once per successful preset switch, after the slots are refilled and the bonus has
	/// been recomputed.
	/// </summary>
	public static event Action<LineageType> on_advisor_preset_activated_event;



	/// <summary>
	/// Sum of every entry in the level requirement list, computed in setup.
	/// </summary>
	public static int AdvisorCountForMaxLevel { get; private set; }
	/// <summary>
	/// Highest level index: the requirement list's count minus one.
	/// </summary>
	public static int AdvisorMaxLevel { get; private set; }
	/// <summary>
	/// True once any advisor has a CurrentCount above 1. Refreshed in setup and on each count
	/// change.
	/// </summary>
	public static bool HasHadDuplicate { get; private set; }

	/// <summary>
	/// Returns the live roster list itself, not a copy, so a caller that adds or removes entries
	/// changes what every other method of this class iterates.
	/// </summary>
	public static List<AdvisorBase> Advisors
	{
		get
		{
			return s_advisors;
		}
	}

	/// <summary>
	/// Presets open at PRESET_REQUIREMENT unlocked advisors (for example 30 or more), or as soon as
	/// the Space lineage is unlocked, whichever comes first.
	/// </summary>
	public static bool IsPresetsUnlocked
	{
		get
		{
			return (NumAdvisorsUnlocked >= PRESET_REQUIREMENT || KingdomManager.is_lineage_unlocked(LineageType.Space));
		}
	}
	/// <summary>
	/// Read straight from the save each time, defaulting to 0, so its value survives restarts even
	/// before setup recounts it.
	/// </summary>
	public static int NumAdvisorsUnlocked
	{
		get
		{
			return SaveSystem.get_int(SAVE_KEY_NUM_ADVISORS, 0);
		}
		// Private setter: only setup, the count-change listener and the unit tests write the saved
		// count.
		private set
		{
			SaveSystem.set_int(SAVE_KEY_NUM_ADVISORS, value);
		}
	}



	/// <summary>
	/// Per lineage, an array of SLOT_COUNT advisors in which null marks an empty slot. build_data
	/// creates the dictionary empty, and setup adds one array per lineage.
	/// </summary>
	private static Dictionary<LineageType, AdvisorBase[]> s_active_advisors;
	/// <summary>
	/// Advisors defined for exactly one lineage. Lineages without a definition get an empty list,
	/// and the Invalid key holds the global advisors.
	/// </summary>
	private static Dictionary<LineageType, List<AdvisorBase>> s_lineage_advisors;
	/// <summary>
	/// For each real lineage, a copy of its own list followed by the global advisors. The Invalid
	/// key maps to an empty list.
	/// </summary>
	private static Dictionary<LineageType, List<AdvisorBase>> s_lineage_and_global_advisors;
	/// <summary>
	/// Per-lineage passive income bonus, recomputed by update_passive_income_bonus and read by
	/// get_passive_income_bonus.
	/// </summary>
	private static Dictionary<LineageType, double> s_passive_income_bonus;
	/// <summary>
	/// Lookup by UniqueID over s_advisors, built after release-build filtering. When two advisors
	/// share an ID, the later one in the list wins.
	/// </summary>
	private static Dictionary<string, AdvisorBase> s_advisor_map;
	/// <summary>
	/// Every advisor of every available lineage plus the global ones, in definition order. Every
	/// roster-wide scan iterates this list.
	/// </summary>
	private static List<AdvisorBase> s_advisors;

	/// <summary>
	/// Passive income bonus per advisor level, indexed by level. Indexes outside the list count as
	/// 0 in get_level_bonus.
	/// </summary>
	[SerializeField]
	private List<double> m_level_passive_bonus;
	/// <summary>
	/// Count threshold for each level, indexed by level. get_level compares the total count
	/// directly against these entries, and setup sums them into AdvisorCountForMaxLevel.
	/// </summary>
	[SerializeField]
	private List<int> m_level_requirements;
	/// <summary>
	/// One definition per lineage. The definition whose lineage is Invalid supplies the global
	/// advisors.
	/// </summary>
	[SerializeField]
	private List<AdvisorDefinitionLineage> m_advisor_definitions;
	/// <summary>
	/// Default portrait per rarity, indexed by the rarity's integer value.
	/// </summary>
	[SerializeField]
	private List<ResourceID> m_default_portraits;





	/// <summary>
	/// The order of the blocks matters. The lists must exist before preset keys are used, the
	/// advisors must be set up before their unlocked state is read, and the slot arrays must exist
	/// before saved slots are loaded into them.
	/// </summary>
	public static void setup()
	{
		// Setup.
		{
			// add_listeners unsubscribes first, so calling setup again does not register the
			// handlers twice.
			add_listeners();
			// build_data replaces the roster and slot dictionaries, so any active slots from an
			// earlier setup are discarded here.
			build_data();
		}

		// A.
		{
			// Advisors.
			List<int> level_requirements = Data.m_level_requirements;
			// A list with 5 requirement entries gives AdvisorMaxLevel 4, because index 0 is a
			// level too.
			AdvisorMaxLevel = (level_requirements.Count - 1);
			AdvisorCountForMaxLevel = 0;
			// For requirements 0, 0, 2, 5 and 10, AdvisorCountForMaxLevel becomes 17.
			for (int i = 0; i < level_requirements.Count; i++)
			{
				AdvisorCountForMaxLevel += level_requirements[i];
			}

			// Presets.
			foreach (KeyValuePair<LineageType, List<List<string>>> pairA in SAVE_KEY_PRESETS)
			{
				// Appends PRESET_COUNT rows of SLOT_COUNT keys to each lineage's list, so
				// SAVE_KEY_PRESETS[l][p][s] is the same string that get_preset formats for that
				// lineage, preset and slot.
				for (int i = 0; i < PRESET_COUNT; i++)
				{
					List<string> presets = new List<string>(SLOT_COUNT);
					for (int ii = 0; ii < SLOT_COUNT; ii++)
					{
						string save_key = String.Format(SAVE_KEY_PRESET_BASE, EnumCache.LINEAGE_TYPE[pairA.Key], i, ii);
						presets.Add(save_key);
					}
					pairA.Value.Add(presets);
				}
			}
		}

		// Load.
		{
			// Each advisor restores its own saved data here, before any code below reads
			// IsUnlocked, Level or CurrentCount.
			for (int i = 0; i < s_advisors.Count; i++)
			{
				s_advisors[i].setup();
			}
		}

		// Passive Income Bonus.
		{
			// Created before the slot arrays are filled, because load_active_advisors can reach
			// update_passive_income_bonus through activate_all_possible.
			s_passive_income_bonus = new Dictionary<LineageType, double>(4);

			// Walks every lineage in EnumList.LINEAGE_TYPE, so even entries without a definition
			// get an empty SLOT_COUNT array and a zero bonus; the lookups elsewhere index these
			// dictionaries without checking for missing keys.
			for (int i = 0; i < EnumList.LINEAGE_TYPE.Length; i++)
			{
				LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
				s_active_advisors[lineage_type] = new AdvisorBase[SLOT_COUNT];
				s_passive_income_bonus[lineage_type] = 0;
			}

			// Restores the saved slots before the bonus is computed, so the AdvisorPassiveBonus
			// perk totals include the restored advisors.
			load_active_advisors();

			// The gacha is set up after the roster and slots are ready, then the duplicate flag
			// and the unlocked count are recomputed from the advisors' loaded counts.
			AdvisorGacha.setup();
			HasHadDuplicate = has_had_duplicate();
			NumAdvisorsUnlocked = get_num_advisors_unlocked();

			// Final bonus computation, which also raises on_advisor_passive_bonus_changed_event
			// for listeners.
			update_passive_income_bonus();
		}
	}

	/// <summary>
	/// Maps a festival and a gacha flag to the matching pair of unlock types. Any festival not
	/// listed, including Invalid, yields AdvisorUnlockType.Invalid.
	/// </summary>
	public static AdvisorUnlockType get_unlock_type(FestivalType festival_type, bool is_gacha)
	{
		switch (festival_type)
		{
			case FestivalType.CapitalistHill:
			{
				return (is_gacha ? AdvisorUnlockType.FestivalCapitalistHillGacha : AdvisorUnlockType.FestivalCapitalistHill);
			}

			case FestivalType.Christmas:
			{
				return (is_gacha ? AdvisorUnlockType.FestivalChristmasGacha : AdvisorUnlockType.FestivalChristmas);
			}

			case FestivalType.Easter:
			{
				return (is_gacha ? AdvisorUnlockType.FestivalEasterGacha : AdvisorUnlockType.FestivalEaster);
			}

			case FestivalType.FathersDay:
			{
				return (is_gacha ? AdvisorUnlockType.FestivalFathersDayGacha : AdvisorUnlockType.FestivalFathersDay);
			}

			case FestivalType.Halloween:
			{
				return (is_gacha ? AdvisorUnlockType.FestivalHalloweenGacha : AdvisorUnlockType.FestivalHalloween);
			}

			case FestivalType.IndependenceDay:
			{
				return (is_gacha ? AdvisorUnlockType.FestivalIndependenceDayGacha : AdvisorUnlockType.FestivalIndependenceDay);
			}

			case FestivalType.LaborDay:
			{
				return (is_gacha ? AdvisorUnlockType.FestivalLaborDayGacha : AdvisorUnlockType.FestivalLaborDay);
			}

			case FestivalType.MotoCity:
			{
				return (is_gacha ? AdvisorUnlockType.FestivalMotoCityGacha : AdvisorUnlockType.FestivalMotoCity);
			}

			case FestivalType.Spring:
			{
				return (is_gacha ? AdvisorUnlockType.FestivalSpringGacha : AdvisorUnlockType.FestivalSpring);
			}

			case FestivalType.StPatricks:
			{
				return (is_gacha ? AdvisorUnlockType.FestivalStPatricksGacha : AdvisorUnlockType.FestivalStPatricks);
			}

			case FestivalType.Summer:
			{
				return (is_gacha ? AdvisorUnlockType.FestivalSummerGacha : AdvisorUnlockType.FestivalSummer);
			}

			case FestivalType.SuperBowl:
			{
				return (is_gacha ? AdvisorUnlockType.FestivalSuperBowlGacha : AdvisorUnlockType.FestivalSuperBowl);
			}

			case FestivalType.Thanksgiving:
			{
				return (is_gacha ? AdvisorUnlockType.FestivalThanksgivingGacha : AdvisorUnlockType.FestivalThanksgiving);
			}

			case FestivalType.Valentines:
			{
				return (is_gacha ? AdvisorUnlockType.FestivalValentinesGacha : AdvisorUnlockType.FestivalValentines);
			}

			default:
			{
				return AdvisorUnlockType.Invalid;
			}
		}
	}

	/// <summary>
	/// The rarity's integer value indexes the portrait list; value_or_default supplies the result
	/// for indexes the list lacks.
	/// </summary>
	public static ResourceID get_default_portrait(AdvisorRarity rarity)
	{
		return Data.m_default_portraits.value_or_default((int)rarity);
	}
	/// <summary>
	/// Returns 0 for a level outside the list, so a negative or overly high level adds nothing to
	/// the passive bonus.
	/// </summary>
	public static double get_level_bonus(int level)
	{
		List<double> level_passive_bonus = Data.m_level_passive_bonus;
		if (level_passive_bonus.is_index_valid(level))
		{
			return level_passive_bonus[level];
		}
		return 0;
	}
	/// <summary>
	/// Returns 0 for a level outside the requirement list.
	/// </summary>
	public static int get_level_requirement(int level)
	{
		List<int> level_requirements = Data.m_level_requirements;
		if (level_requirements.is_index_valid(level))
		{
			return level_requirements[level];
		}
		return 0;
	}
	/// <summary>
	/// Finds the highest level whose requirement the count meets, scanning upward from level 1 and
	/// stopping at the first unmet requirement. With requirements 0, 0, 2, 5 and 10, a count of 6
	/// meets 0, 2 and 5 but not 10, so it gives level 3. The unlock type is only checked against
	/// Invalid.
	/// </summary>
	public static int get_level(AdvisorUnlockType advisor_unlock_type, int count)
	{
		if (advisor_unlock_type == AdvisorUnlockType.Invalid)
		{
			return 0;
		}

		// A count of 0 or 1 is answered without reading the requirement list: 0 means not owned,
		// and a single copy is always level 1.
		if (count == 0)
		{
			return 0;
		}
		else if (count == 1)
		{
			return 1;
		}

		int level = 0;
		List<int> level_requirements = Data.m_level_requirements;
		// The scan starts at index 1, so level 0 can only come from a count of 0. When the loop
		// runs to the end, the result is the last index.
		for (int i = 1; i < level_requirements.Count; i++)
		{
			int level_req = level_requirements[i];
			if (count >= level_req)
			{
				level = i;
			}
			else
			{
				break;
			}
		}
		return level;
	}

	/// <summary>
	/// Returns the stored list itself, not a copy. Both the Invalid lineage and include_global
	/// false read s_lineage_advisors; only a real lineage with include_global true reads the
	/// combined list.
	/// </summary>
	public static List<AdvisorBase> get_advisors(LineageType lineage_type, bool include_global)
	{
		if (lineage_type == LineageType.Invalid)
		{
			// For Invalid, include_global is ignored and the global advisors are returned.
			return s_lineage_advisors[LineageType.Invalid];
		}

		if (include_global)
		{
			return s_lineage_and_global_advisors[lineage_type];
		}
		else
		{
			return s_lineage_advisors[lineage_type];
		}
	}
	/// <summary>
	/// Collects unlocked advisors that carry the perk and are not in one of this lineage's slots.
	/// The capacity hint of SLOT_COUNT does not cap the result.
	/// </summary>
	public static List<AdvisorBase> get_inactive_advisors(LineageType lineage_type, PerkType perk_type, bool include_global)
	{
		List<AdvisorBase> results = new List<AdvisorBase>(SLOT_COUNT);

		List<AdvisorBase> advisors = get_advisors(lineage_type, include_global);
		for (int i = 0; i < advisors.Count; i++)
		{
			AdvisorBase advisor = advisors[i];
			if (advisor.has_perk_type(perk_type) && advisor.IsUnlocked && !is_active(lineage_type, advisor))
			{
				results.Add(advisor);
			}
		}

		return results;
	}
	/// <summary>
	/// Returns the first slot that is empty or whose advisor lacks the perk. If every slot holds an
	/// advisor with the perk, it returns -1. Unlike the neighbouring getters, it has no Invalid
	/// check, so the lineage must be a key of s_active_advisors.
	/// </summary>
	public static int get_inactive_index(LineageType lineage_type, PerkType perk_type)
	{
		for (int i = 0; i < s_active_advisors[lineage_type].Length; i++)
		{
			AdvisorBase advisor = s_active_advisors[lineage_type][i];
			if (advisor == null || !advisor.has_perk_type(perk_type))
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Null or empty IDs return null before the map lookup, which would throw on a null key.
	/// </summary>
	public static AdvisorBase get_advisor(string unique_id)
	{
		if (string.IsNullOrEmpty(unique_id))
		{
			return null;
		}

		AdvisorBase advisor = null;
		// A failed TryGetValue leaves advisor null, so unknown IDs return null.
		if (s_advisor_map.TryGetValue(unique_id, out advisor))
		{}
		return advisor;
	}
	/// <summary>
	/// Returns null for Invalid and for any slot outside 0 to SLOT_COUNT - 1, as well as for an
	/// empty slot.
	/// </summary>
	public static AdvisorBase get_active_advisor(LineageType lineage_type, int slot)
	{
		if (lineage_type == LineageType.Invalid || !s_active_advisors[lineage_type].is_index_valid(slot))
		{
			return null;
		}
		return s_active_advisors[lineage_type][slot];
	}
	/// <summary>
	/// Counts the non-null slots, so the result ranges from 0 to SLOT_COUNT.
	/// </summary>
	public static int get_num_active_advisors(LineageType lineage_type)
	{
		if (lineage_type == LineageType.Invalid)
		{
			return 0;
		}

		int count = 0;
		for (int i = 0; i < s_active_advisors[lineage_type].Length; i++)
		{
			count += ((s_active_advisors[lineage_type][i] != null) ? 1 : 0);
		}
		return count;
	}
	/// <summary>
	/// Counts slots in every lineage's array whose advisor carries the perk. Each slot counts once,
	/// even if its advisor has the perk more than once.
	/// </summary>
	public static int get_num_active_advisors(PerkType perk_type)
	{
		if (perk_type == PerkType.Invalid)
		{
			return 0;
		}

		int count = 0;
		foreach (KeyValuePair<LineageType, AdvisorBase[]> pairA in s_active_advisors)
		{
			AdvisorBase[] advisors = pairA.Value;
			for (int i = 0; i < advisors.Length; i++)
			{
				if (advisors[i] != null && advisors[i].has_perk_type(perk_type))
				{
					count++;
				}
			}
		}
		return count;
	}

	/// <summary>
	/// Both outputs are zeroed before any early return, so callers always get defined values.
	/// num_total is the list size and num_owned the number of unlocked entries in it.
	/// </summary>
	public static void get_num_advisors_unlocked(LineageType lineage_type, bool include_global, out int num_owned, out int num_total)
	{
		num_owned = 0;
		num_total = 0;

		if (lineage_type == LineageType.Invalid)
		{
			return;
		}

		List<AdvisorBase> advisors = get_advisors(lineage_type, include_global);
		num_total = advisors.Count;
		for (int i = 0; i < num_total; i++)
		{
			num_owned += ((advisors[i].IsUnlocked) ? 1 : 0);
		}
	}
	/// <summary>
	/// Converts the festival to its unlock type and delegates. An unknown festival maps to Invalid,
	/// which gives 0 and 0.
	/// </summary>
	public static void get_num_advisors_unlocked(FestivalType festival_type, bool is_gacha, out int num_owned, out int num_total)
	{
		num_owned = 0;
		num_total = 0;
		get_num_advisors_unlocked(get_unlock_type(festival_type, is_gacha), out num_owned, out num_total);
	}
	/// <summary>
	/// cache_weight is called on each advisor before Weight is read. Advisors with Weight 0 are
	/// left out of both counts, so num_total counts only advisors that currently have a weight.
	/// </summary>
	public static void get_num_advisors_unlocked(AdvisorUnlockType unlock_type, out int num_owned, out int num_total)
	{
		num_owned = 0;
		num_total = 0;

		if (unlock_type == AdvisorUnlockType.Invalid)
		{
			return;
		}

		int count = s_advisors.Count;
		for (int i = 0; i < count; i++)
		{
			AdvisorBase advisor = s_advisors[i];
			advisor.cache_weight();
			if (advisor.UnlockType == unlock_type && advisor.Weight > 0)
			{
				num_owned += ((advisor.IsUnlocked) ? 1 : 0);
				num_total++;
			}
		}
	}
	/// <summary>
	/// Counts only advisors whose rarity lies in the closed range from rarity_min to rarity_max. If
	/// 3 of 4 such advisors are unlocked, the result is 0.75.
	/// </summary>
	public static float get_percent_owned(LineageType lineage_type, AdvisorRarity rarity_min, AdvisorRarity rarity_max, bool include_global)
	{
		List<AdvisorBase> advisors = get_advisors(lineage_type, include_global);
		int num_owned = 0;
		int num_total = 0;

		for (int i = 0, count = advisors.Count; i < count; i++)
		{
			AdvisorBase advisor = advisors[i];
			if (advisor.Rarity >= rarity_min && advisor.Rarity <= rarity_max)
			{
				num_owned += ((advisor.IsUnlocked) ? 1 : 0);
				num_total++;
			}
		}

		// An empty range returns 0 instead of dividing by zero.
		return (num_total > 0) ? ((float)num_owned / num_total) : 0f;
	}

	/// <summary>
	/// Reads the saved preset index using the save system's default when none is stored. Invalid
	/// returns -1, which callers must not use as a list index.
	/// </summary>
	public static int get_preset_index(LineageType lineage_type)
	{
		if (lineage_type == LineageType.Invalid)
		{
			return -1;
		}
		return SaveSystem.get_int(SAVE_KEY_PRESET_INDEX[lineage_type]);
	}
	/// <summary>
	/// Highest preset index the lineage may use. Until a level is saved, it defaults to 1 once
	/// presets are unlocked and to 0 before that.
	/// </summary>
	public static int get_preset_level(LineageType lineage_type)
	{
		if (lineage_type == LineageType.Invalid)
		{
			return -1;
		}
		return SaveSystem.get_int(SAVE_KEY_PRESET_LEVEL[lineage_type], (IsPresetsUnlocked) ? 1 : 0);
	}
	public static PlayerResourceDelta get_preset_price(LineageType lineage_type, int level)
	{
		// Entry 0 of Earth's list is a zero-cost delta. It is returned for Invalid, for a lineage
		// without prices and for a level with no entry.
		PlayerResourceDelta invalid = PRESET_PRICES[LineageType.Earth][0];
		if (lineage_type == LineageType.Invalid)
		{
			return invalid;
		}

		List<PlayerResourceDelta> prices = null;
		if (!PRESET_PRICES.TryGetValue(lineage_type, out prices))
		{
			return invalid;
		}
		// value_or_default gives null for an out-of-range level, which ?? turns into the zero-cost
		// fallback; level -1 therefore costs 0, and level 3 costs 100.
		return prices.value_or_default(level) ?? invalid;
	}

	/// <summary>
	/// Gacha tokens map to the ThreeStar-to-FiveStar range. Any other resource type returns false
	/// without scanning.
	/// </summary>
	public static bool is_every_advisor_maxed(PlayerResourceType player_resource_type)
	{
		switch (player_resource_type)
		{
			case PlayerResourceType.TokenGachaBronze:
			case PlayerResourceType.TokenGachaSilver:
			{
				return is_every_advisor_maxed(AdvisorRarity.ThreeStar, AdvisorRarity.FiveStar);
			}

			case PlayerResourceType.TokenGachaGold:
			{
				return is_every_advisor_maxed(AdvisorRarity.ThreeStar, AdvisorRarity.FiveStar);
			}
		}
		return false;
	}
	/// <summary>
	/// Tiers map the same way as tokens. Any other tier returns false.
	/// </summary>
	public static bool is_every_advisor_maxed(TierType tier_type)
	{
		switch (tier_type)
		{
			case TierType.Bronze:
			case TierType.Silver:
			{
				return is_every_advisor_maxed(AdvisorRarity.ThreeStar, AdvisorRarity.FiveStar);
			}

			case TierType.Gold:
			{
				return is_every_advisor_maxed(AdvisorRarity.ThreeStar, AdvisorRarity.FiveStar);
			}
		}
		return false;
	}
	/// <summary>
	/// True when no advisor in the rarity range is below max level. A range that matches no advisor
	/// also returns true.
	/// </summary>
	public static bool is_every_advisor_maxed(AdvisorRarity rarity_min, AdvisorRarity rarity_max)
	{
		for (int i = s_advisors.Count, ii = 0; ii < i; ii++)
		{
			AdvisorBase advisor = s_advisors[ii];
			if (advisor.Rarity >= rarity_min && advisor.Rarity <= rarity_max)
			{
				if (!advisor.IsMaxLevel)
				{
					return false;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Scans every lineage's slots for the advisor. A match only counts when the advisor's
	/// ActiveLineage agrees with the lineage of the slot; otherwise the advisor is deactivated on
	/// the spot. A call that looks like a query can therefore empty a slot and run on_deactivate.
	/// </summary>
	public static bool is_active(AdvisorBase advisor)
	{
		if (advisor == null)
		{
			return false;
		}

		for (int i = 0; i < EnumList.LINEAGE_TYPE.Length; i++)
		{
			LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
			AdvisorBase[] advisors = s_active_advisors[lineage_type];
			for (int ii = 0; ii < advisors.Length; ii++)
			{
				if (advisor == advisors[ii])
				{
					if (advisor.ActiveLineage == lineage_type)
					{
						return true;
					}
					else
					{
						// deactivate_advisor clears the first slot holding this advisor, then the
						// scan continues, so a later matching slot can still return true.
						deactivate_advisor(advisor);
					}
				}
			}
		}
		return false;
	}
	/// <summary>
	/// Side-effect-free check limited to one lineage's slots. Unlike is_active(advisor), it does
	/// not look at ActiveLineage.
	/// </summary>
	public static bool is_active(LineageType lineage_type, AdvisorBase advisor)
	{
		if (advisor == null)
		{
			return false;
		}

		AdvisorBase[] advisors = s_active_advisors[lineage_type];
		for (int i = 0; i < advisors.Length; i++)
		{
			if (advisor == advisors[i])
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Places an advisor, or null to clear, into one slot. It rejects: an Invalid lineage; a slot
	/// outside 0 to SLOT_COUNT - 1; a locked advisor; an advisor tied to another lineage; and an
	/// advisor already active anywhere. The slot's previous occupant is deactivated, and both the
	/// active-slot key and the current preset's slot key are rewritten.
	/// </summary>
	public static void activate_advisor(LineageType lineage_type, AdvisorBase advisor, int slot, bool is_bulk_activation = false)
	{
		if (lineage_type == LineageType.Invalid)
		{
			return;
		}
		if (!s_active_advisors[lineage_type].is_index_valid(slot))
		{
			return;
		}
		// A null advisor passes these checks and clears the slot.
		if (advisor != null && !advisor.IsUnlocked)
		{
			return;
		}
		// Global advisors, whose lineage is Invalid, may go into any lineage's slots.
		if (advisor != null && advisor.LineageType != LineageType.Invalid && advisor.LineageType != lineage_type)
		{
			return;
		}
		// Called with null, is_active returns false, so clearing a slot is never blocked here. For
		// a real advisor, this call can also evict a stale entry whose ActiveLineage differs.
		if (is_active(advisor))
		{
			return;
		}

		// The slot is nulled before on_deactivate runs, so code reacting to the deactivation
		// already sees the slot as empty.
		AdvisorBase advisor_old = s_active_advisors[lineage_type][slot];
		if (advisor_old != null)
		{
			s_active_advisors[lineage_type][slot] = null;
			advisor_old.on_deactivate(true);
		}

		if (advisor != null)
		{
			// on_activate runs before the slot is assigned.
			advisor.on_activate(lineage_type);
		}
		s_active_advisors[lineage_type][slot] = advisor;
		string save_value = (advisor != null) ? advisor.UniqueID : string.Empty;
		SaveSystem.set_string(SAVE_KEY_ACTIVE_ADVISORS[lineage_type][slot], save_value);
		// The current preset's key for the same slot is written too, so the preset always mirrors
		// the slots on screen. get_preset_index must return a value from 0 to PRESET_COUNT - 1
		// here; load_active_advisors writes 0 when no index exists.
		SaveSystem.set_string(SAVE_KEY_PRESETS[lineage_type][get_preset_index(lineage_type)][slot], save_value);

		// Bulk callers skip the bonus update and the event and must recompute the bonus once
		// themselves, as activate_preset does.
		if (is_bulk_activation)
		{
			return;
		}
		// The bonus is recomputed before the event fires, so listeners read the new value.
		update_passive_income_bonus();

		if (on_advisor_activated_event != null)
		{
			on_advisor_activated_event(lineage_type, slot, advisor, advisor_old);
		}
	}
	/// <summary>
	/// Fills only the empty slots of a lineage, from unlocked advisors that are not active
	/// anywhere. It prefers advisors not saved in any preset, then tops up from the rest.
	/// </summary>
	public static void activate_all_possible(LineageType lineage_type)
	{
		if (lineage_type == LineageType.Invalid)
		{
			return;
		}

		List<AdvisorBase> advisors_all = get_advisors(lineage_type, true);
		int count = advisors_all.Count;

		List<AdvisorBase> advisors = new List<AdvisorBase>(count);
		// First pass: every unlocked, inactive advisor that no preset of any lineage references.
		// This pass can collect more than SLOT_COUNT candidates.
		int i = 0;
		while (i < count)
		{
			AdvisorBase advisor = advisors_all[i++];
			if (advisor.IsUnlocked && !is_active(advisor) && !is_in_preset(advisor))
			{
				advisors.Add(advisor);
			}
		}

		// Second pass: runs only while fewer than SLOT_COUNT candidates were found. It adds
		// unlocked, inactive advisors even if a preset holds them, skipping ones already
		// collected.
		i = 0;
		while (advisors.Count < SLOT_COUNT && i < count)
		{
			AdvisorBase advisor = advisors_all[i++];
			if (advisor.IsUnlocked && !is_active(advisor))
			{
				if (!advisors.Contains(advisor))
				{
					advisors.Add(advisor);
				}
			}
		}
		// Sorted by weight so the advisors taken from the end of the candidate list follow weight
		// order.
		SortingHelper.sort(advisors, SortType.Weight, true);

		i = 0;
		while (i < SLOT_COUNT && advisors.Count > 0)
		{
			// Only empty slots are filled. Because this is a bulk call, no bonus update or event
			// fires here.
			if (s_active_advisors[lineage_type][i] == null)
			{
				// Each empty slot takes one candidate from the sorted list, and filling stops when
				// the list runs out. Slots that are already occupied keep their advisors.
				AdvisorBase advisor = advisors.pop();
				activate_advisor(lineage_type, advisor, i, true);
			}
			i++;
		}
	}
	/// <summary>
	/// Puts an advisor back into another lineage after a preset switch took it away. It looks
	/// through each lineage's empty slots for one whose current preset stores this advisor at that
	/// slot, and activates it in the first such slot while its ActiveLineage is Invalid. A null
	/// advisor never matches, because a null preset entry is skipped.
	/// </summary>
	public static void activate_invalidated_advisor(AdvisorBase advisor)
	{
		// Starts at position 1 of EnumList.LINEAGE_TYPE, so the first entry is never searched.
		for (int j = 1; j < EnumList.LINEAGE_TYPE.Length; j++)
		{
			LineageType lineage_type = EnumList.LINEAGE_TYPE[j];
			AdvisorBase[] advisors = s_active_advisors[lineage_type];
			for (int i = 0; i < advisors.Length; i++)
			{
				if (advisors[i] != null)
				{
					continue;
				}

				AdvisorBase advisor_check = get_preset_advisor(lineage_type, i);
				if (advisor_check == null || advisor != advisor_check)
				{
					continue;
				}
				if (advisor_check.ActiveLineage == LineageType.Invalid)
				{
					// A non-bulk activation, so the bonus is updated and
					// on_advisor_activated_event fires for this reinstatement.
					activate_advisor(lineage_type, advisor_check, i);
					return;
				}
			}
		}
	}
	/// <summary>
	/// Switches a lineage to another preset. The index must be from 0 to PRESET_COUNT - 1, no
	/// higher than the saved preset level, and different from the current index. With level 1,
	/// index 2 is rejected; with level 2, it is accepted.
	/// </summary>
	public static void activate_preset(LineageType lineage_type, int preset_index)
	{
		if (lineage_type == LineageType.Invalid || 
			preset_index < 0 || preset_index >= PRESET_COUNT ||
			preset_index > get_preset_level(lineage_type))
		{
			return;
		}

		int curr_index = get_preset_index(lineage_type);
		if (preset_index == curr_index)
		{
			return;
		}

		// The new index is saved before any slot changes. The re-activations below then write the
		// loaded IDs back into the preset being applied, not into the one being left.
		SaveSystem.set_int(SAVE_KEY_PRESET_INDEX[lineage_type], preset_index);
		bool has_floaters = false;

		// Empties each slot first, then offers its advisor to any other lineage whose current
		// preset wants it in an empty slot.
		for (int i = 0; i < SLOT_COUNT; i++)
		{
			AdvisorBase active_advisor = get_active_advisor(lineage_type, i);
			deactivate_advisor(active_advisor);
			activate_invalidated_advisor(active_advisor);
		}

		// Loads each slot from the new preset's saved ID. A missing or unknown ID leaves the slot
		// empty and marks it for filling.
		for (int i = 0; i < SLOT_COUNT; i++)
		{
			string save_key = SAVE_KEY_PRESETS[lineage_type][preset_index][i];
			string advisor_id = SaveSystem.get_string(save_key);
			AdvisorBase advisor = get_advisor(advisor_id);

			if (advisor != null)
			{
				activate_advisor(lineage_type, advisor, i, true);
			}
			else
			{
				has_floaters = true;
			}
		}

		// Empty preset slots are filled from the free roster, and each of those activations also
		// writes the new preset's key.
		if (has_floaters)
		{
			activate_all_possible(lineage_type);
		}
		// Bulk activations skipped the bonus update, so it is done once here, before the preset
		// event fires.
		update_passive_income_bonus();

		if (on_advisor_preset_activated_event != null)
		{
			on_advisor_preset_activated_event(lineage_type);
		}
	}

	/// <summary>
	/// Clears the first slot, across all lineages, that holds this advisor and calls
	/// on_deactivate(true). Null does nothing. This writes no save key, so the active-slot key
	/// keeps the old ID until that slot is activated again.
	/// </summary>
	public static void deactivate_advisor(AdvisorBase advisor)
	{
		if (advisor == null)
		{
			return;
		}

		for (int i = 0; i < EnumList.LINEAGE_TYPE.Length; i++)
		{
			LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
			AdvisorBase[] advisors = s_active_advisors[lineage_type];
			for (int ii = 0; ii < advisors.Length; ii++)
			{
				if (advisor == advisors[ii])
				{
					advisors[ii] = null;
					advisor.on_deactivate(true);
					return;
				}
			}
		}
	}

	/// <summary>
	/// Reads the preset straight from the save by formatting the key, so any preset index, even an
	/// out-of-range one, returns SLOT_COUNT entries. A slot whose saved ID is empty or unknown
	/// yields null. Invalid returns an empty list.
	/// </summary>
	public static List<AdvisorBase> get_preset(LineageType lineage_type, int preset_index)
	{
		List<AdvisorBase> preset = new List<AdvisorBase>(SLOT_COUNT);
		if (lineage_type == LineageType.Invalid)
		{
			return preset;
		}

		for (int i = 0; i < SLOT_COUNT; i++)
		{
			string save_key = String.Format(SAVE_KEY_PRESET_BASE, EnumCache.LINEAGE_TYPE[lineage_type], preset_index, i);
			preset.Add(get_advisor(SaveSystem.get_string(save_key)));
		}
		return preset;
	}
	/// <summary>
	/// Lists every place an advisor is saved, as lineage, preset and slot, across all presets of
	/// the lineages from position 1 onward. Null returns an empty list.
	/// </summary>
	public static List<PresetInfo> get_presets(AdvisorBase advisor)
	{
		List<PresetInfo> presets = new List<PresetInfo>(PRESET_COUNT);
		if (advisor == null)
		{
			return presets;
		}

		for (int ii = 1; ii < EnumList.LINEAGE_TYPE.Length; ii++)
		{
			LineageType lineage_type = EnumList.LINEAGE_TYPE[ii];
			for (int i = 0; i < PRESET_COUNT; i++)
			{
				for (int j = 0; j < SLOT_COUNT; j++)
				{
					string save_key = SAVE_KEY_PRESETS[lineage_type][i][j];
					if (advisor == get_advisor(SaveSystem.get_string(save_key)))
					{
						presets.Add(new PresetInfo() { LineageType = lineage_type, Index = i, Slot = j });
					}
				}
			}
		}
		return presets;
	}
	/// <summary>
	/// Advisor at one slot of a given preset, or null for an empty slot or a slot index outside the
	/// list.
	/// </summary>
	public static AdvisorBase get_preset_advisor(LineageType lineage_type, int preset_index, int slot_index)
	{
		List<AdvisorBase> preset = get_preset(lineage_type, preset_index);
		if (preset == null)
		{
			return null;
		}
		return preset.value_or_default(slot_index);
	}
	/// <summary>
	/// Same lookup against the lineage's current preset index.
	/// </summary>
	public static AdvisorBase get_preset_advisor(LineageType lineage_type, int slot_index)
	{
		List<AdvisorBase> preset = get_preset(lineage_type, get_preset_index(lineage_type));
		if (preset == null)
		{
			return null;
		}
		return preset.value_or_default(slot_index);
	}

	/// <summary>
	/// Combines one perk over the active advisors. Additive perks start from 0 and add each
	/// advisor's value: values of 0.2 and 0.3 give 0.5. Other perks start from 1 and multiply: 1.2
	/// and 1.5 give 1.8. An empty slot contributes nothing, so no active advisors leaves the
	/// neutral 0 or 1.
	/// </summary>
	public static double get_total_value(PerkType perk_type, LineageType lineage_type, KingdomType kingdom_type = KingdomType.Invalid, BuildingDefinitionFranchise franchise_definition = null, TierType tier_type = TierType.Invalid)
	{
		if (perk_type == PerkType.Invalid)
		{
			return 0;
		}

		bool is_additive = PerkBase.is_additive(perk_type);
		double value = (is_additive) ? 0 : 1;

		// Position in EnumList.LINEAGE_TYPE is the lineage's enum value plus one. Invalid walks
		// every entry from position 1 to the end, and a real lineage walks only its own entry.
		int index = (lineage_type == LineageType.Invalid) ? 1 : ((int)lineage_type + 1);
		int count = (lineage_type == LineageType.Invalid) ? EnumList.LINEAGE_TYPE.Length - 1 : 1;

		int end_index = index + count;
		for (int i = index; i < end_index; i++)
		{
			lineage_type = EnumList.LINEAGE_TYPE[i];

			if (lineage_type == LineageType.Invalid)
			{
				continue;
			}
			// Each advisor computes its own value from the lineage, kingdom, franchise and tier
			// filters.
			foreach (AdvisorBase advisor in s_active_advisors[lineage_type])
			{
				if (advisor == null)
				{
					continue;
				}

				double perk = advisor.get_total_value(perk_type, lineage_type, kingdom_type, franchise_definition, tier_type);
				if (is_additive)
				{
					value += perk;
				}
				else
				{
					value *= perk;
				}
			}
		}

		// Income is scaled by the passive bonus plus one, so a bonus of 0.25 multiplies the total
		// by 1.25. lineage_type now holds the last lineage the loop visited, which for Invalid is
		// the final list entry.
		if (perk_type == PerkType.Income)
		{
			value *= get_passive_income_bonus(lineage_type) + 1;
		}
		return value;
	}
	/// <summary>
	/// Returns the value cached by update_passive_income_bonus, or 0 for Invalid.
	/// </summary>
	public static double get_passive_income_bonus(LineageType lineage_type)
	{
		if (lineage_type == LineageType.Invalid)
		{
			return 0;
		}
		return s_passive_income_bonus[lineage_type];
	}

	/// <summary>
	/// True as soon as any listed perk is active for the given filters. A null or empty array
	/// returns false.
	/// </summary>
	public static bool is_any_perk_active(PerkType[] perk_types, LineageType lineage_type, KingdomType kingdom_type = KingdomType.Invalid, BuildingDefinitionFranchise franchise_definition = null, TierType tier_type = TierType.Invalid)
	{
		if (perk_types.is_null_or_empty())
		{
			return false;
		}

		for (int i = 0; i < perk_types.Length; i++)
		{
			if (is_perk_active(perk_types[i], lineage_type, kingdom_type, franchise_definition, tier_type))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// True if any preset slot of the lineages from position 1 onward stores this advisor's ID. It
	/// reads the save for each of up to lineages × PRESET_COUNT × SLOT_COUNT keys.
	/// </summary>
	public static bool is_in_preset(AdvisorBase advisor)
	{
		if (advisor == null)
		{
			return false;
		}

		for (int ii = 1; ii < EnumList.LINEAGE_TYPE.Length; ii++)
		{
			LineageType lineage_type = EnumList.LINEAGE_TYPE[ii];
			for (int i = 0; i < PRESET_COUNT; i++)
			{
				for (int j = 0; j < SLOT_COUNT; j++)
				{
					string save_key = SAVE_KEY_PRESETS[lineage_type][i][j];
					if (advisor == get_advisor(SaveSystem.get_string(save_key)))
					{
						return true;
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// A perk counts as active when its total differs from both neutral values, 0 for additive and
	/// 1 for multiplicative. A total that happens to equal either counts as inactive.
	/// </summary>
	public static bool is_perk_active(PerkType perk_type, LineageType lineage_type, KingdomType kingdom_type = KingdomType.Invalid, BuildingDefinitionFranchise franchise_definition = null, TierType tier_type = TierType.Invalid)
	{
		double total_value = get_total_value(perk_type, lineage_type, kingdom_type, franchise_definition, tier_type);
		return ((total_value != 0) && (total_value != 1));
	}
	/// <summary>
	/// Additive perks must sum to more than 0, so a negative sum is inactive. Other perks use the
	/// same not-0-and-not-1 rule as is_perk_active.
	/// </summary>
	public static bool is_perk_active_additive(PerkType perk_type, LineageType lineage_type, KingdomType kingdom_type = KingdomType.Invalid, BuildingDefinitionFranchise franchise_definition = null, TierType tier_type = TierType.Invalid)
	{
		double total_value = get_total_value(perk_type, lineage_type, kingdom_type, franchise_definition, tier_type);
		bool is_additive = PerkBase.is_additive(perk_type);

		if (is_additive)
		{
			return total_value > 0;
		}
		return ((total_value != 0) && (total_value != 1));
	}

	/// <summary>
	/// Buys preset levels one by one up to the requested level, charging each level's premium
	/// price. Nothing happens for Invalid, for a level above PRESET_COUNT or while presets are
	/// locked.
	/// </summary>
	public static void unlock_preset(LineageType lineage_type, int level)
	{
		if (lineage_type == LineageType.Invalid || level > PRESET_COUNT)
		{
			return;
		}

		if (!IsPresetsUnlocked)
		{
			return;
		}

		int prev_level = get_preset_level(lineage_type);
		// From a saved level of 1, a target of 3 charges the level-2 price of 50 and then the
		// level-3 price of 100, saving each level once it is paid. A target at or below the
		// current level runs no steps.
		for (int i = prev_level + 1; i <= level; i++)
		{
			PlayerResourceDelta amount = get_preset_price(lineage_type, i);
			// When a payment fails, that level is not saved, and the loop still tries the later
			// levels.
			if (PlayerResourceManager.remove_amount(amount, PlayerResourceSource.AdvisorPreset))
			{
				SaveSystem.set_int(SAVE_KEY_PRESET_LEVEL[lineage_type], i);
			}
		}
	}

	/// <summary>
	/// The Conditional attributes drop every call to this method unless UNITY_EDITOR or DEBUG is
	/// defined. The same holds for the other debug methods.
	/// </summary>
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	[System.Diagnostics.Conditional("DEBUG")]
	public static void debug_activate(LineageType lineage_type, AdvisorBase advisor)
	{
		if (advisor.LineageType != LineageType.Invalid && advisor.LineageType != lineage_type)
		{
			return;
		}

		if (!advisor.IsUnlocked)
		{
			// A locked advisor is given one copy first, because activate_advisor refuses locked
			// advisors.
			advisor.increment_count(1, AdvisorSource.Debug);
		}

		// An advisor already in this lineage's slots is left where it is.
		if (Array.IndexOf(s_active_advisors[lineage_type], advisor) >= 0)
		{
			return;
		}

		// Uses the first empty slot. When none is free, it frees a randomly chosen slot before
		// activating.
		int index = Array.IndexOf(s_active_advisors[lineage_type], null);
		if (index == -1)
		{
			index = Random.Range(0, SLOT_COUNT - 1);
			deactivate_advisor(s_active_advisors[lineage_type][index]);
		}

		activate_advisor(lineage_type, advisor, index);
	}
	/// <summary>
	/// Raises each advisor that is not at max level by the gap between its next and current
	/// requirement, adding at least one copy.
	/// </summary>
	[System.Diagnostics.Conditional("DEBUG")]
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	public static void debug_level_up_all()
	{
		for (int i = 0; i < s_advisors.Count; i++)
		{
			if (!s_advisors[i].IsMaxLevel)
			{
				int count = Mathf.Max(1, s_advisors[i].LevelRequirementNext - s_advisors[i].LevelRequirementCurrent);
				s_advisors[i].increment_count(count, AdvisorSource.Debug);
			}
		}
	}
	/// <summary>
	/// Adds 50 copies to every advisor.
	/// </summary>
	[System.Diagnostics.Conditional("DEBUG")]
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	public static void debug_max_all()
	{
		for (int i = 0; i < s_advisors.Count; i++)
		{
			s_advisors[i].increment_count(50, AdvisorSource.Debug);
		}
	}
	/// <summary>
	/// Gives one copy to each locked advisor.
	/// </summary>
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	[System.Diagnostics.Conditional("DEBUG")]
	public static void debug_unlock_all()
	{
		for (int i = 0; i < s_advisors.Count; i++)
		{
			if (!s_advisors[i].IsUnlocked)
			{
				s_advisors[i].increment_count(1, AdvisorSource.Debug);
			}
		}
	}

	/// <summary>
	/// Works without setup, for editor code: it finds the scene object named AdvisorManager and
	/// asks each serialized definition for the ID. It returns null if the object, the component or
	/// the advisor is missing.
	/// </summary>
	public static AdvisorBase editor_get_advisor(string unique_id)
	{
		GameObject go = GameObject.Find("AdvisorManager");
		if (go == null)
		{
			return null;
		}
		AdvisorManager instance = go.GetComponent<AdvisorManager>();
		if (instance == null)
		{
			return null;
		}

		List<AdvisorDefinitionLineage> advisor_definitions = instance.m_advisor_definitions;
		for (int i = 0; i < advisor_definitions.Count; i++)
		{
			AdvisorBase advisor = advisor_definitions[i].editor_get_advisor(unique_id);
			if (advisor != null)
			{
				return advisor;
			}
		}
		return null;
	}
	/// <summary>
	/// Sorts each definition's serialized advisor list in place by the given sort type.
	/// </summary>
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	public void editor_sort(SortType sort_type)
	{
		for (int i = 0; i < m_advisor_definitions.Count; i++)
		{
			AdvisorDefinitionLineage advisor_definition = m_advisor_definitions[i];
			SortingHelper.sort(advisor_definition.Advisors, sort_type, true);
		}
	}
	/// <summary>
	/// Sorts each definition's list in place by rarity through AdvisorBase.compare.
	/// </summary>
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	public void editor_sort_rarity()
	{
		for (int i = 0; i < m_advisor_definitions.Count; i++)
		{
			AdvisorDefinitionLineage advisor_definition = m_advisor_definitions[i];
			advisor_definition.Advisors.Sort((x, y) => AdvisorBase.compare(x, y, AdvisorSortType.Rarity, PerkType.Invalid, true));
		}
	}

	/// <summary>
	/// Marks the asset database dirty, then moves every advisor into the definition whose lineage
	/// matches its own. An advisor with a matching lineage is copied into that definition;
	/// afterwards each definition drops entries of other lineages and entries whose ID is
	/// "DELETE_ME". For example, a Space advisor in Earth's list ends up only in Space's list.
	/// </summary>
	public override void editor_validate()
	{
		// Advisors.
		{
			GameHelperTycoon.set_asset_database_dirty();
		}

		// Move advisors.
		{
			// Each definition gathers the matching advisors from every other definition before
			// anything is removed, so no advisor is lost in the move.
			for (int i = 0; i < m_advisor_definitions.Count; i++)
			{
				for (int ii = 0; ii < m_advisor_definitions.Count; ii++)
				{
					if (m_advisor_definitions[i] != m_advisor_definitions[ii])
					{
						m_advisor_definitions[i].Advisors.AddRange(m_advisor_definitions[ii].Advisors.FindAll(x => (x.LineageType == m_advisor_definitions[i].LineageType)));
					}
				}
			}
			for (int i = 0; i < m_advisor_definitions.Count; i++)
			{
				m_advisor_definitions[i].Advisors.RemoveAll(x => (x.LineageType != m_advisor_definitions[i].LineageType || (x.UniqueID == "DELETE_ME")));
			}
		}
	}





	/// <summary>
	/// Removing before adding keeps each handler subscribed once, however often setup runs.
	/// </summary>
	private static void add_listeners()
	{
		remove_listeners();

		AdvisorBase.on_advisor_count_changed_event += on_advisor_count_changed_listener;
		KingdomManager.on_lineage_changed_event += on_lineage_changed_listener;
	}
	private static void remove_listeners()
	{
		AdvisorBase.on_advisor_count_changed_event -= on_advisor_count_changed_listener;
		KingdomManager.on_lineage_changed_event -= on_lineage_changed_listener;
	}

	/// <summary>
	/// Builds the roster collections from the serialized definitions. The Invalid definition
	/// supplies the global advisors. Definitions of lineages that KingdomManager reports as
	/// unavailable are skipped, and their advisors are absent from every list. When any lineage is
	/// included, a definition with the Invalid lineage must exist, since its list is added to each
	/// combined list and List.AddRange throws on null.
	/// </summary>
	private static void build_data()
	{
		int size = 0;
		List<AdvisorBase> global_advisors = null;

		List<AdvisorDefinitionLineage> advisor_definitions = Data.m_advisor_definitions;
		s_active_advisors = new Dictionary<LineageType, AdvisorBase[]>(3);
		s_lineage_advisors = new Dictionary<LineageType, List<AdvisorBase>>(3);
		s_lineage_and_global_advisors = new Dictionary<LineageType, List<AdvisorBase>>(3);
		for (int i = 0; i < advisor_definitions.Count; i++)
		{
			AdvisorDefinitionLineage advisor_definition = advisor_definitions[i];
			// The global list is also stored under the Invalid key below, so it is part of
			// s_advisors too.
			if (advisor_definition.LineageType == LineageType.Invalid)
			{
				global_advisors = advisor_definition.Advisors;
			}
			else if (!KingdomManager.is_lineage_available(advisor_definition.LineageType))
			{
				continue;
			}

			// The definition's own list object is stored, not a copy, so later removals from
			// s_lineage_advisors change the serialized list as well.
			s_lineage_advisors[advisor_definition.LineageType] = advisor_definition.Advisors;
			size += advisor_definition.Advisors.Count;
		}

		// The Invalid definition may come anywhere in the list, because global_advisors is only
		// combined with the lineage lists in this second loop.
		s_advisors = new List<AdvisorBase>(size);
		foreach (KeyValuePair<LineageType, List<AdvisorBase>> pair in s_lineage_advisors)
		{
			s_advisors.AddRange(pair.Value);
			if (pair.Key != LineageType.Invalid)
			{
				// Each combined list is a fresh copy of the lineage list with the global advisors
				// appended after it.
				s_lineage_and_global_advisors[pair.Key] = new List<AdvisorBase>(pair.Value);
				s_lineage_and_global_advisors[pair.Key].AddRange(global_advisors);
			}
		}

		// Every lineage in EnumList.LINEAGE_TYPE gets at least an empty list, so later lookups by
		// lineage do not throw.
		for (int i = 0; i < EnumList.LINEAGE_TYPE.Length; i++)
		{
			LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
			if (!s_lineage_advisors.ContainsKey(lineage_type))
			{
				s_lineage_advisors[lineage_type] = new List<AdvisorBase>();
			}
			if (!s_lineage_and_global_advisors.ContainsKey(lineage_type))
			{
				s_lineage_and_global_advisors[lineage_type] = new List<AdvisorBase>();
			}
		}

		// Release builds drop debug-only advisors the player does not own from all three
		// collections. Owned ones stay so their saved progress remains reachable.
		if (DebugManager.IsReleaseBuild)
		{
			s_advisors.RemoveAll(x => (x.IsDebugOnly && !x.IsUnlocked));
			foreach (KeyValuePair<LineageType, List<AdvisorBase>> pair in s_lineage_advisors)
			{
				pair.Value.RemoveAll(x => (x.IsDebugOnly && !x.IsUnlocked));
			}
			foreach (KeyValuePair<LineageType, List<AdvisorBase>> pair in s_lineage_and_global_advisors)
			{
				pair.Value.RemoveAll(x => (x.IsDebugOnly && !x.IsUnlocked));
			}
		}

		// The ID map is built after the filtering above, so filtered advisors cannot be found by
		// get_advisor.
		size = s_advisors.Count;
		s_advisor_map = new Dictionary<string, AdvisorBase>(size);
		for (int i = 0; i < size; i++)
		{
			AdvisorBase advisor = s_advisors[i];
			s_advisor_map[advisor.UniqueID] = advisor;
		}
	}
	/// <summary>
	/// Recounts the unlocked advisors across the whole roster.
	/// </summary>
	private static int get_num_advisors_unlocked()
	{
		int count = 0;
		for (int i = s_advisors.Count, ii = 0; ii < i; ii++)
		{
			if (s_advisors[ii].IsUnlocked)
			{
				count++;
			}
		}
		return count;
	}
	/// <summary>
	/// True as soon as one advisor has more than one copy.
	/// </summary>
	private static bool has_had_duplicate()
	{
		for (int i = s_advisors.Count, ii = 0; ii < i; ii++)
		{
			if (s_advisors[ii].CurrentCount > 1)
			{
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// Restores each lineage's slots, from position 1 of EnumList.LINEAGE_TYPE onward, from the
	/// active-slot keys. It writes directly into the arrays instead of calling activate_advisor, so
	/// no events fire per slot. It also seeds preset 0 and the preset index when the save has no
	/// preset index yet.
	/// </summary>
	private static void load_active_advisors()
	{
		int unset = 0;
		for (int i = 1; i < EnumList.LINEAGE_TYPE.Length; i++)
		{
			LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
			// -1 means this save has no preset index for the lineage. The loop then copies the
			// restored slots into preset 0 and stores index 0 afterwards.
			int preset_index = (SaveSystem.has_key(SAVE_KEY_PRESET_INDEX[lineage_type], SaveKeyType.Other)) ? get_preset_index(lineage_type) : -1;
			unset = 0;

			for (int j = 0; j < SLOT_COUNT; j++)
			{
				AdvisorBase[] advisors = s_active_advisors[lineage_type];

				// Any advisor already in the slot is deactivated before the slot is reloaded.
				if (advisors[j] != null)
				{
					advisors[j].on_deactivate(false);
				}

				string advisor_id = SaveSystem.get_string(SAVE_KEY_ACTIVE_ADVISORS[lineage_type][j]);
				// An empty or missing ID is normalized to an empty string, and the slot stays
				// empty.
				if (string.IsNullOrEmpty(advisor_id))
				{
					SaveSystem.set_string(SAVE_KEY_ACTIVE_ADVISORS[lineage_type][j], string.Empty);
					advisors[j] = null;
					continue;
				}

				AdvisorBase advisor = s_advisors.Find(x => (x.UniqueID == advisor_id));
				// A saved ID is discarded, and its key blanked, when the advisor is unknown or
				// filtered out, belongs to another lineage, or already fills another slot. The
				// last check runs before the assignment below, so it only sees other slots. It can
				// also evict a stale entry through is_active.
				if (advisor == null || (advisor.LineageType != LineageType.Invalid && advisor.LineageType != lineage_type) || is_active(advisor))
				{
					SaveSystem.set_string(SAVE_KEY_ACTIVE_ADVISORS[lineage_type][j], string.Empty);
					advisors[j] = null;
					continue;
				}

				advisors[j] = advisor;
				if (preset_index == -1)
				{
					string save_key = String.Format(SAVE_KEY_PRESET_BASE, EnumCache.LINEAGE_TYPE[lineage_type], 0, j);
					SaveSystem.set_string(save_key, advisor.UniqueID);
				}
				else
				{
					// With a stored preset index, the code counts slots whose preset key has never
					// been written.
					string save_key = String.Format(SAVE_KEY_PRESET_BASE, EnumCache.LINEAGE_TYPE[lineage_type], preset_index, j);
					if (!SaveSystem.has_key(save_key, SaveKeyType.Other))
					{
						unset++;
					}
				}
				advisor.on_activate(lineage_type);
			}
			// When all SLOT_COUNT restored slots lack a stored preset key, the code runs
			// activate_all_possible. It only fills slots that are still empty.
			if (unset == SLOT_COUNT)
			{
				activate_all_possible(lineage_type);
			}
			if (preset_index == -1)
			{
				SaveSystem.set_int(SAVE_KEY_PRESET_INDEX[lineage_type], 0);
			}
		}
	}
	/// <summary>
	/// Forwards localization to every advisor in the roster.
	/// </summary>
	public static void localize_strings()
	{
		for (int i = s_advisors.Count, ii = 0; ii < i; ii++)
		{
			s_advisors[ii].localize_strings();
		}
	}
	/// <summary>
	/// Sums the level bonus of every unlocked advisor, then adds, per lineage, the
	/// AdvisorPassiveBonus perk total times the number of unlocked advisors. For example, 10
	/// unlocked advisors whose level bonuses sum to 0.5, with a perk total of 0.01, give 0.5 + 0.01
	/// × 10 = 0.6. It reads a different perk than Income, so it never uses the bonus it is
	/// computing.
	/// </summary>
	private static void update_passive_income_bonus()
	{
		int count = 0;
		double bonus = 0;

		for (int i = 0; i < s_advisors.Count; i++)
		{
			AdvisorBase advisor = s_advisors[i];
			if (advisor.IsUnlocked)
			{
				bonus += get_level_bonus(advisor.Level);
				count++;
			}
		}

		// Only lineages from position 1 onward are updated; the first entry keeps the 0 set in
		// setup.
		for (int i = 1; i < EnumList.LINEAGE_TYPE.Length; i++)
		{
			LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
			s_passive_income_bonus[lineage_type] = bonus + get_total_value(PerkType.AdvisorPassiveBonus, lineage_type) * count;
		}

		if (on_advisor_passive_bonus_changed_event != null)
		{
			on_advisor_passive_bonus_changed_event();
		}
	}



	/// <summary>
	/// Runs when an advisor's count changes. It refreshes the duplicate flag, the unlocked count
	/// and the bonus, then tries to place the advisor in the first empty slot of its lineage. A
	/// global advisor goes to the active lineage. activate_advisor ignores the advisor if it is
	/// locked or already active.
	/// </summary>
	private static void on_advisor_count_changed_listener(AdvisorBase advisor, bool is_new_level, bool is_new_unlock, AdvisorSource source)
	{
		if (advisor == null)
		{
			return;
		}

		// These are recomputed before the activation, so IsPresetsUnlocked and the bonus already
		// reflect the new count.
		HasHadDuplicate = has_had_duplicate();
		NumAdvisorsUnlocked = get_num_advisors_unlocked();
		update_passive_income_bonus();

		LineageType lineage_type = advisor.LineageType;
		if (lineage_type == LineageType.Invalid)
		{
			lineage_type = KingdomManager.ActiveLineage;
		}

		// Array.IndexOf finds the first null slot. It returns -1 when every slot is filled, and
		// then nothing is activated.
		int active_slot = Array.IndexOf(s_active_advisors[lineage_type], null);
		if (active_slot >= 0)
		{
			activate_advisor(lineage_type, advisor, active_slot);
		}
	}
	private static void on_lineage_changed_listener(LineageType previous_lineage_type, LineageType new_lineage_type)
	{
		// Re-applies the new lineage's stored preset index.
		activate_preset(new_lineage_type, get_preset_index(new_lineage_type));
	}



	/// <summary>
	/// Advisors must return the same list object as the roster.
	/// </summary>
	private static bool unit_test_Advisors()
	{
		Unit.test(Advisors == s_advisors);
		return true;
	}

	/// <summary>
	/// Setting the saved count to PRESET_REQUIREMENT must open presets, and resetting it to 0 must
	/// close them again.
	/// </summary>
	private static bool unit_test_IsPresetsUnlocked()
	{
		Unit.test(!IsPresetsUnlocked);
		NumAdvisorsUnlocked = PRESET_REQUIREMENT;
		Unit.test(IsPresetsUnlocked);
		NumAdvisorsUnlocked = 0;
		Unit.test(!IsPresetsUnlocked);
		Unit.test(IsPresetsUnlocked);
		return true;
	}

	/// <summary>
	/// The count goes straight through SaveSystem, so each value written must read back unchanged.
	/// </summary>
	private static bool unit_test_NumAdvisorsUnlocked()
	{
		Unit.test(NumAdvisorsUnlocked == 0);
		NumAdvisorsUnlocked = 1;
		Unit.test(NumAdvisorsUnlocked == 1);
		NumAdvisorsUnlocked = 2;
		Unit.test(NumAdvisorsUnlocked == 2);
		NumAdvisorsUnlocked = 0;
		Unit.test(NumAdvisorsUnlocked == 0);
		return true;
	}

	/// <summary>
	/// After setup with a fresh save: the level statistics are derived, nothing is owned, and every
	/// lineage has slot arrays and lists. Only real lineages get a non-empty combined list. Each
	/// key generated for SAVE_KEY_PRESETS must match the key formatted from the same lineage,
	/// preset and slot.
	/// </summary>
	private static bool unit_test_setup()
	{
		setup();
		Unit.test(AdvisorMaxLevel == Data.m_level_requirements.Count - 1);
		Unit.test(AdvisorCountForMaxLevel > 0);
		Unit.test(!HasHadDuplicate);
		Unit.test(NumAdvisorsUnlocked == 0);

		Unit.test(!s_advisors.is_null_or_empty());
		Unit.test(!s_advisor_map.is_null_or_empty());
		for (int i = 0; i < EnumList.LINEAGE_TYPE.Length; i++)
		{
			LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
			Unit.test(!s_active_advisors[lineage_type].is_null_or_empty());
			Unit.test(s_passive_income_bonus[lineage_type] == 0);

			Unit.test(!s_active_advisors[lineage_type].is_null_or_empty());
			Unit.test(!s_lineage_advisors[lineage_type].is_null_or_empty());
			Unit.test(!s_lineage_and_global_advisors[lineage_type].is_null_or_empty() == (lineage_type != LineageType.Invalid));
		}

		foreach (KeyValuePair<LineageType, List<List<string>>> pairA in SAVE_KEY_PRESETS)
		{
			for (int i = 0; i < PRESET_COUNT; i++)
			{
				for (int ii = 0; ii < SLOT_COUNT; ii++)
				{
					string save_key = String.Format(SAVE_KEY_PRESET_BASE, EnumCache.LINEAGE_TYPE[pairA.Key], i, ii);
					Unit.test(pairA.Value[i].Contains(save_key));
				}
			}
		}

		return true;
	}

	/// <summary>
	/// Checks the mapping by name. The non-gacha unlock type's name must contain the festival's
	/// name and not "Gacha", while the gacha variant's name must contain both.
	/// </summary>
	private static bool unit_test_get_unlock_type()
	{
		Unit.test(get_unlock_type(FestivalType.Invalid, false) == AdvisorUnlockType.Invalid);
		Unit.test(get_unlock_type(FestivalType.Invalid, true) == AdvisorUnlockType.Invalid);
		for (int i = 1; i < EnumList.FESTIVAL_TYPE.Length; i++)
		{
			FestivalType festival_type = EnumList.FESTIVAL_TYPE[i];
			string fest_type = EnumCache.FESTIVAL_TYPE[festival_type];

			AdvisorUnlockType unlock_type = get_unlock_type(festival_type, false);
			string unlock_string = EnumCache.ADVISOR_UNLOCK_TYPE[unlock_type];
			Unit.test(unlock_string.Contains(fest_type));
			Unit.test(!unlock_string.Contains("Gacha"));

			unlock_type = get_unlock_type(festival_type, true);
			unlock_string = EnumCache.ADVISOR_UNLOCK_TYPE[unlock_type];
			Unit.test(unlock_string.Contains(fest_type));
			Unit.test(unlock_string.Contains("Gacha"));
		}
		return true;
	}

	/// <summary>
	/// Invalid rarity must yield no portrait, and every other rarity must match the entry at its
	/// integer index.
	/// </summary>
	private static bool unit_test_get_default_portrait()
	{
		for (int i = 0; i < EnumList.ADVISOR_RARITY.Length; i++)
		{
			AdvisorRarity rarity = EnumList.ADVISOR_RARITY[i];
			ResourceID resource_id = get_default_portrait(rarity);

			if (rarity == AdvisorRarity.Invalid)
			{
				Unit.test(resource_id == null);
			}
			else
			{
				Unit.test(resource_id != null);
				Unit.test(resource_id == Data.m_default_portraits.value_or_default((int)rarity));
			}
		}

		return true;
	}

	/// <summary>
	/// Level 0 must give no bonus, and every higher level a positive one.
	/// </summary>
	private static bool unit_test_get_level_bonus()
	{
		List<double> level_bonuses = Data.m_level_passive_bonus;
		for (int i = 0; i < level_bonuses.Count; i++)
		{
			Unit.test(get_level_bonus(i) == level_bonuses[i]);
			if (i == 0)
			{
				Unit.test(get_level_bonus(i) == 0);
			}
			else
			{
				Unit.test(get_level_bonus(i) > 0);
			}
		}

		return true;
	}

	/// <summary>
	/// Levels 0 and 1 must require nothing, matching get_level's rule that one copy is level 1.
	/// Every higher level must require a positive count.
	/// </summary>
	private static bool unit_test_get_level_requirement()
	{
		List<int> level_requirements = Data.m_level_requirements;
		for (int i = 0; i < level_requirements.Count; i++)
		{
			Unit.test(get_level_requirement(i) == level_requirements[i]);
			if (i <= 1)
			{
				Unit.test(get_level_requirement(i) == 0);
			}
			else
			{
				Unit.test(get_level_requirement(i) > 0);
			}
		}

		return true;
	}

	/// <summary>
	/// For each real unlock type, 0 copies give level 0, 1 copy gives level 1, and 10 copies must
	/// give more than level 1.
	/// </summary>
	private static bool unit_test_get_level()
	{
		Unit.test(get_level(AdvisorUnlockType.Invalid, 0) == 0);
		Unit.test(get_level(AdvisorUnlockType.Invalid, 1) == 0);
		for (int i = 1; i < EnumList.ADVISOR_UNLOCK_TYPE.Length; i++)
		{
			AdvisorUnlockType unlock_type = EnumList.ADVISOR_UNLOCK_TYPE[i];
			Unit.test(get_level(unlock_type, 0) == 0);
			Unit.test(get_level(unlock_type, 1) == 1);
			Unit.test(get_level(unlock_type, 10) > 1);
		}

		return true;
	}

	/// <summary>
	/// A real lineage with include_global must return the combined list, and every other call the
	/// lineage-only list, compared by reference.
	/// </summary>
	private static bool unit_test_get_advisors()
	{
		List<AdvisorBase> results = get_advisors(LineageType.Invalid, false);

		// Lineages.
		for (int i = 0; i < EnumList.LINEAGE_TYPE.Length; i++)
		{
			LineageType lineage_type = EnumList.LINEAGE_TYPE[i];

			results = get_advisors(lineage_type, false);
			Unit.test(!results.is_null_or_empty());
			Unit.test(results == s_lineage_advisors[lineage_type]);

			results = get_advisors(lineage_type, true);
			Unit.test(!results.is_null_or_empty());
			if (lineage_type == LineageType.Invalid)
			{
				Unit.test(results == s_lineage_advisors[lineage_type]);
			}
			else
			{
				Unit.test(results == s_lineage_and_global_advisors[lineage_type]);
			}
		}

		return true;
	}

	/// <summary>
	/// The first block expects no results while nothing is unlocked. The second checks that every
	/// returned advisor has the perk, is unlocked and is not in that lineage's slots.
	/// </summary>
	private static bool unit_test_get_inactive_advisors()
	{
		List<AdvisorBase> results = null;

		// Early Out.
		// Lineages.
		for (int i = 0; i < EnumList.LINEAGE_TYPE.Length; i++)
		{
			LineageType lineage_type = EnumList.LINEAGE_TYPE[i];

			//Perks.
			for (int j = 0; j < EnumList.PERK_TYPE.Length; j++)
			{
				PerkType perk_type = EnumList.PERK_TYPE[j];

				results = get_inactive_advisors(lineage_type, perk_type, false);
				Unit.test(results != null);
				Unit.test(results.Count == 0);

				results = get_inactive_advisors(lineage_type, perk_type, true);
				Unit.test(results != null);
				Unit.test(results.Count == 0);
			}
		}

		// Everything.
		// Lineages.
		for (int i = 0; i < EnumList.LINEAGE_TYPE.Length; i++)
		{
			LineageType lineage_type = EnumList.LINEAGE_TYPE[i];

			// Perks.
			for (int j = 0; j < EnumList.PERK_TYPE.Length; j++)
			{
				PerkType perk_type = EnumList.PERK_TYPE[j];

				results = get_inactive_advisors(lineage_type, perk_type, false);
				if (lineage_type == LineageType.Invalid)
				{
					Unit.test(results != null);
					Unit.test(results.Count == 0);
				}
				else
				{
					for (int x = 0; x < results.Count; x++)
					{
						AdvisorBase result = results[x];
						Unit.test(results != null);
						Unit.test(result.has_perk_type(perk_type));
						Unit.test(result.IsUnlocked);
						Unit.test(!is_active(lineage_type, result));
					}
				}

				results = get_inactive_advisors(lineage_type, perk_type, true);
				if (lineage_type == LineageType.Invalid)
				{
					Unit.test(results != null);
					Unit.test(results.Count == 0);
				}
				else
				{
					for (int x = 0; x < results.Count; x++)
					{
						AdvisorBase result = results[x];
						Unit.test(results != null);
						Unit.test(result.has_perk_type(perk_type));
						Unit.test(result.IsUnlocked);
						Unit.test(!is_active(lineage_type, result));
					}
				}
			}
		}

		return true;
	}
	/// <summary>
	/// With every slot empty, slot 0 qualifies for any perk, so 0 is expected throughout the first
	/// block.
	/// </summary>
	private static bool unit_test_get_inactive_index()
	{
		// Early Out.
		// Lineages.
		for (int i = 0; i < EnumList.LINEAGE_TYPE.Length; i++)
		{
			LineageType lineage_type = EnumList.LINEAGE_TYPE[i];

			// Perks.
			for (int j = 0; j < EnumList.PERK_TYPE.Length; j++)
			{
				PerkType perk_type = EnumList.PERK_TYPE[j];

				int result = get_inactive_index(lineage_type, perk_type);
				Unit.test(result == 0);
			}
		}

		// Everything.
		// Lineages.
		for (int i = 0; i < EnumList.LINEAGE_TYPE.Length; i++)
		{
			LineageType lineage_type = EnumList.LINEAGE_TYPE[i];

			// Perks.
			for (int j = 0; j < EnumList.PERK_TYPE.Length; j++)
			{
				PerkType perk_type = EnumList.PERK_TYPE[j];
				int result = get_inactive_index(lineage_type, perk_type);
				if (lineage_type == LineageType.Earth)
				{
					Unit.test(result >= -1);
				}
				else
				{
					Unit.test(result == 0);
				}
			}
		}

		return true;
	}
	/// <summary>
	/// Null and empty IDs must give null, and every roster advisor must be found by its own ID.
	/// </summary>
	private static bool unit_test_get_advisor()
	{
		Unit.test(get_advisor(null) == null);
		Unit.test(get_advisor(string.Empty) == null);

		for (int i = 0; i < s_advisors.Count; i++)
		{
			AdvisorBase advisor = s_advisors[i];
			Unit.test(get_advisor(advisor.UniqueID) == advisor);
		}
		return true;
	}
	/// <summary>
	/// Slots -1 and SLOT_COUNT + 1 fail is_index_valid and must give null in both blocks.
	/// </summary>
	private static bool unit_test_get_active_advisor()
	{
		// Bad.
		for (int i = 0; i < EnumList.LINEAGE_TYPE.Length; i++)
		{
			LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
			Unit.test(get_active_advisor(lineage_type, -1) == null);
			Unit.test(get_active_advisor(lineage_type, SLOT_COUNT + 1) == null);
			for (int j = 0; j < SLOT_COUNT; j++)
			{
				Unit.test(get_active_advisor(lineage_type, j) == null);
			}
		}

		// Good.
		for (int i = 0; i < EnumList.LINEAGE_TYPE.Length; i++)
		{
			LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
			Unit.test(get_active_advisor(lineage_type, -1) == null);
			Unit.test(get_active_advisor(lineage_type, SLOT_COUNT + 1) == null);
			for (int j = 0; j < SLOT_COUNT; j++)
			{
				if (lineage_type == LineageType.Invalid)
				{
					Unit.test(get_active_advisor(lineage_type, j) == null);
				}
				else
				{
					Unit.test(get_active_advisor(lineage_type, j) != null);
				}
			}
		}

		return true;
	}
	/// <summary>
	/// With empty slots every count is 0. With filled slots, each real lineage must report
	/// SLOT_COUNT, and the perk counts together must reach at least SLOT_COUNT.
	/// </summary>
	private static bool unit_test_get_num_active_advisors()
	{
		// Early Out.
		for (int i = 0; i < EnumList.LINEAGE_TYPE.Length; i++)
		{
			LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
			Unit.test(get_num_active_advisors(lineage_type) == 0);
		}
		for (int i = 0; i < EnumList.PERK_TYPE.Length; i++)
		{
			PerkType perk_type = EnumList.PERK_TYPE[i];
			Unit.test(get_num_active_advisors(perk_type) == 0);
		}

		// Lineages.
		for (int i = 0; i < EnumList.LINEAGE_TYPE.Length; i++)
		{
			LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
			if (lineage_type == LineageType.Invalid)
			{
				Unit.test(get_num_active_advisors(lineage_type) == 0);
			}
			else
			{
				Unit.test(get_num_active_advisors(lineage_type) == SLOT_COUNT);
			}
		}

		// Perks.
		int num_active_advisors_perks = 0;
		for (int i = 0; i < EnumList.PERK_TYPE.Length; i++)
		{
			PerkType perk_type = EnumList.PERK_TYPE[i];
			int result = get_num_active_advisors(perk_type);
			num_active_advisors_perks += result;

			Unit.test(result >= 0);
			Unit.test(result <= 9);
		}
		Unit.test(num_active_advisors_perks >= SLOT_COUNT);
		return true;
	}
	/// <summary>
	/// Invalid lineage, festival and unlock type must all leave both outputs at 0. With no advisors
	/// owned, num_owned must be 0 while the lineage totals stay positive. With advisors owned, the
	/// lineage counts and the gacha festival counts must be positive, except for LaborDay.
	/// </summary>
	private static bool unit_test_get_num_advisors_unlocked()
	{
		int num_owned = 0;
		int num_total = 0;

		// Early Out.
		// Lineages.
		get_num_advisors_unlocked(LineageType.Invalid, false, out num_owned, out num_total);
		Unit.test(num_owned == 0);
		Unit.test(num_total == 0);

		num_owned = 0;
		num_total = 0;
		get_num_advisors_unlocked(LineageType.Invalid, true, out num_owned, out num_total);
		Unit.test(num_owned == 0);
		Unit.test(num_total == 0);

		// Festivals.
		num_owned = 0;
		num_total = 0;
		get_num_advisors_unlocked(FestivalType.Invalid, false, out num_owned, out num_total);
		Unit.test(num_owned == 0);
		Unit.test(num_total == 0);

		num_owned = 0;
		num_total = 0;
		get_num_advisors_unlocked(FestivalType.Invalid, true, out num_owned, out num_total);
		Unit.test(num_owned == 0);
		Unit.test(num_total == 0);

		// Unlock Type.
		num_owned = 0;
		num_total = 0;
		get_num_advisors_unlocked(AdvisorUnlockType.Invalid, out num_owned, out num_total);
		Unit.test(num_owned == 0);
		Unit.test(num_total == 0);

		// Everything.
		// Lineages.
		for (int i = 1; i < EnumList.LINEAGE_TYPE.Length; i++)
		{
			LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
			num_owned = 0;
			num_total = 0;

			get_num_advisors_unlocked(lineage_type, false, out num_owned, out num_total);
			Unit.test(num_owned == 0);
			Unit.test(num_total > 0);

			get_num_advisors_unlocked(lineage_type, true, out num_owned, out num_total);
			Unit.test(num_owned == 0);
			Unit.test(num_total > 0);
		}

		// Festivals.
		for (int i = 1; i < EnumList.FESTIVAL_TYPE.Length; i++)
		{
			FestivalType festival_type = EnumList.FESTIVAL_TYPE[i];
			num_owned = 0;
			num_total = 0;

			get_num_advisors_unlocked(festival_type, false, out num_owned, out num_total);
			Unit.test(num_owned == 0);

			get_num_advisors_unlocked(festival_type, true, out num_owned, out num_total);
			Unit.test(num_owned == 0);
		}

		// Unlock Type.
		for (int i = 1; i < EnumList.ADVISOR_UNLOCK_TYPE.Length; i++)
		{
			AdvisorUnlockType unlock_type = EnumList.ADVISOR_UNLOCK_TYPE[i];
			num_owned = 0;
			num_total = 0;
			get_num_advisors_unlocked(unlock_type, out num_owned, out num_total);
			Unit.test(num_owned == 0);
		}

		num_owned = 0;
		num_total = 0;
		get_num_advisors_unlocked(LineageType.Invalid, false, out num_owned, out num_total);
		Unit.test(num_owned == 0);
		Unit.test(num_total == 0);

		num_owned = 0;
		num_total = 0;
		get_num_advisors_unlocked(LineageType.Invalid, true, out num_owned, out num_total);
		Unit.test(num_owned == 0);
		Unit.test(num_total == 0);

		num_owned = 0;
		num_total = 0;
		get_num_advisors_unlocked(FestivalType.Invalid, false, out num_owned, out num_total);
		Unit.test(num_owned == 0);
		Unit.test(num_total == 0);

		num_owned = 0;
		num_total = 0;
		get_num_advisors_unlocked(FestivalType.Invalid, true, out num_owned, out num_total);
		Unit.test(num_owned == 0);
		Unit.test(num_total == 0);

		num_owned = 0;
		num_total = 0;
		get_num_advisors_unlocked(AdvisorUnlockType.Invalid, out num_owned, out num_total);
		Unit.test(num_owned == 0);
		Unit.test(num_total == 0);

		// Lineages.
		for (int i = 1; i < EnumList.LINEAGE_TYPE.Length; i++)
		{
			LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
			num_owned = 0;
			num_total = 0;

			get_num_advisors_unlocked(lineage_type, false, out num_owned, out num_total);
			Unit.test(num_owned > 0);
			Unit.test(num_total > 0);

			get_num_advisors_unlocked(lineage_type, true, out num_owned, out num_total);
			Unit.test(num_owned > 0);
			Unit.test(num_total > 0);
		}

		// Festivals.
		for (int i = 1; i < EnumList.FESTIVAL_TYPE.Length; i++)
		{
			FestivalType festival_type = EnumList.FESTIVAL_TYPE[i];
			num_owned = 0;
			num_total = 0;

			if (festival_type == FestivalType.LaborDay)
			{
				continue;
			}

			get_num_advisors_unlocked(festival_type, true, out num_owned, out num_total);
			Unit.test(num_owned > 0);
			Unit.test(num_total > 0);
		}

		return true;
	}
	/// <summary>
	/// Every rarity range must read 0 while nothing is owned. Once advisors are owned, the
	/// lineage-only percentage must be positive and the percentage including globals must reach 1.
	/// </summary>
	private static bool unit_test_get_percent_owned()
	{
		// Early Out.
		for (int i = 0; i < EnumList.LINEAGE_TYPE.Length; i++)
		{
			LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
			for (int j = 1; j < EnumList.ADVISOR_RARITY.Length; j++)
			{
				AdvisorRarity rarity_first = EnumList.ADVISOR_RARITY[j];
				for (int k = j; k < EnumList.ADVISOR_RARITY.Length; k++)
				{
					AdvisorRarity rarity_second = EnumList.ADVISOR_RARITY[k];

					Unit.test(get_percent_owned(lineage_type, rarity_first, rarity_second, false) == 0);
					Unit.test(get_percent_owned(lineage_type, rarity_first, rarity_second, true) == 0);
				}
			}
		}

		// Everything.
		for (int i = 0; i < EnumList.LINEAGE_TYPE.Length; i++)
		{
			LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
			for (int j = 1; j < EnumList.ADVISOR_RARITY.Length; j++)
			{
				AdvisorRarity rarity_first = EnumList.ADVISOR_RARITY[j];
				for (int k = j; k < EnumList.ADVISOR_RARITY.Length; k++)
				{
					AdvisorRarity rarity_second = EnumList.ADVISOR_RARITY[k];

					Unit.test(get_percent_owned(lineage_type, rarity_first, rarity_second, false) > 0);
					Unit.test(get_percent_owned(lineage_type, rarity_first, rarity_second, true) == 1);
				}
			}
		}

		return true;
	}

	/// <summary>
	/// Invalid gives -1, and each real lineage starts at index 0 and reads back a stored 1.
	/// </summary>
	private static bool unit_test_get_preset_index()
	{
		Unit.test(get_preset_index(LineageType.Invalid) == -1);

		// Default.
		for (int i = 1; i < EnumList.LINEAGE_TYPE.Length; i++)
		{
			LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
			Unit.test(get_preset_index(lineage_type) == 0);
			SaveSystem.set_int(SAVE_KEY_PRESET_INDEX[lineage_type], 1);
			Unit.test(get_preset_index(lineage_type) == 1);
		}

		return true;
	}

	/// <summary>
	/// Checks the level's default for each real lineage and that a stored 2 reads back as 2.
	/// </summary>
	private static bool unit_test_get_preset_level()
	{
		Unit.test(get_preset_level(LineageType.Invalid) == -1);

		// Default.
		for (int i = 1; i < EnumList.LINEAGE_TYPE.Length; i++)
		{
			LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
			Unit.test(get_preset_level(lineage_type) == 0);
		}

		Unit.test(get_preset_level(LineageType.Invalid) == -1);

		// Locked.
		for (int i = 1; i < EnumList.LINEAGE_TYPE.Length; i++)
		{
			LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
			Unit.test(get_preset_level(lineage_type) == 1);
			SaveSystem.set_int(SAVE_KEY_PRESET_LEVEL[lineage_type], 2);
			Unit.test(get_preset_level(lineage_type) == 2);
		}

		return true;
	}

	/// <summary>
	/// Invalid, and level -1 for a real lineage, must fall back to the zero-cost entry. Level 3
	/// must cost more than that.
	/// </summary>
	private static bool unit_test_get_preset_price()
	{
		PlayerResourceDelta result = get_preset_price(LineageType.Invalid, -1);
		Unit.test(result != null);
		Unit.test(result.Amount == 0);

		result = get_preset_price(LineageType.Invalid, 3);
		Unit.test(result != null);
		Unit.test(result.Amount == 0);

		// Lineages.
		for (int i = 1; i < EnumList.LINEAGE_TYPE.Length; i++)
		{
			LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
			
			result = get_preset_price(lineage_type, -1);
			Unit.test(result != null);
			Unit.test(result.Amount == 0);

			PlayerResourceDelta resultB = get_preset_price(lineage_type, 3);
			Unit.test(resultB != null);
			Unit.test(resultB.Amount > 0);
			Unit.test(resultB.Amount > result.Amount);
		}

		return true;
	}

	/// <summary>
	/// With nothing maxed, every overload must return false. Once everything is maxed, gacha
	/// tokens, Bronze to Gold tiers and every rarity range must return true, and other resources
	/// and tiers false.
	/// </summary>
	private static bool unit_test_is_every_advisor_maxed()
	{
		// Early Out.
		for (int i = 0; i < EnumList.PLAYER_RESOURCE_TYPE.Length; i++)
		{
			PlayerResourceType player_resource_type = EnumList.PLAYER_RESOURCE_TYPE[i];
			Unit.test(!is_every_advisor_maxed(player_resource_type));
		}

		for (int i = 0; i < EnumList.TIER_TYPE.Length; i++)
		{
			TierType tier_type = EnumList.TIER_TYPE[i];
			Unit.test(!is_every_advisor_maxed(tier_type));
		}

		for (int i = 1; i < EnumList.ADVISOR_RARITY.Length; i++)
		{
			AdvisorRarity rarity_min = EnumList.ADVISOR_RARITY[i];
			for (int ii = i; ii < EnumList.ADVISOR_RARITY.Length; ii++)
			{
				AdvisorRarity rarity_max = EnumList.ADVISOR_RARITY[ii];
				Unit.test(!is_every_advisor_maxed(rarity_min, rarity_max));
			}
		}

		// Everything.
		for (int i = 0; i < EnumList.PLAYER_RESOURCE_TYPE.Length; i++)
		{
			PlayerResourceType player_resource_type = EnumList.PLAYER_RESOURCE_TYPE[i];
			Unit.test(!is_every_advisor_maxed(player_resource_type));
		}

		for (int i = 0; i < EnumList.TIER_TYPE.Length; i++)
		{
			TierType tier_type = EnumList.TIER_TYPE[i];
			Unit.test(!is_every_advisor_maxed(tier_type));
		}

		for (int i = 1; i < EnumList.ADVISOR_RARITY.Length; i++)
		{
			AdvisorRarity rarity_min = EnumList.ADVISOR_RARITY[i];
			for (int ii = i; ii < EnumList.ADVISOR_RARITY.Length; ii++)
			{
				AdvisorRarity rarity_max = EnumList.ADVISOR_RARITY[ii];
				Unit.test(!is_every_advisor_maxed(rarity_min, rarity_max));
			}
		}

		for (int i = 0; i < EnumList.PLAYER_RESOURCE_TYPE.Length; i++)
		{
			PlayerResourceType player_resource_type = EnumList.PLAYER_RESOURCE_TYPE[i];
			if (PlayerResourceManager.is_token_gacha(player_resource_type))
			{
				Unit.test(is_every_advisor_maxed(player_resource_type));
			}
			else
			{
				Unit.test(!is_every_advisor_maxed(player_resource_type));
			}
		}

		for (int i = 0; i < EnumList.TIER_TYPE.Length; i++)
		{
			TierType tier_type = EnumList.TIER_TYPE[i];
			if (tier_type >= TierType.Bronze && tier_type <= TierType.Gold)
			{
				Unit.test(is_every_advisor_maxed(tier_type));
			}
			else
			{
				Unit.test(!is_every_advisor_maxed(tier_type));
			}
		}

		for (int i = 1; i < EnumList.ADVISOR_RARITY.Length; i++)
		{
			AdvisorRarity rarity_min = EnumList.ADVISOR_RARITY[i];
			for (int ii = i; ii < EnumList.ADVISOR_RARITY.Length; ii++)
			{
				AdvisorRarity rarity_max = EnumList.ADVISOR_RARITY[ii];
				Unit.test(is_every_advisor_maxed(rarity_min, rarity_max));
			}
		}

		return true;
	}

	/// <summary>
	/// With empty slots no advisor is active. Afterwards, is_active(lineage, advisor) must agree
	/// with a direct Array.IndexOf search of that lineage's slots.
	/// </summary>
	private static bool unit_test_is_active()
	{
		// Advisor.
		// Early Out.
		for (int i = 0; i < EnumList.LINEAGE_TYPE.Length; i++)
		{
			LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
			Unit.test(!is_active(lineage_type, null));
			for (int j = 0; j < s_advisors.Count; j++)
			{
				AdvisorBase advisor = s_advisors[j];
				Unit.test(!is_active(lineage_type, advisor));
			}
		}

		// Everything.
		for (int i = 0; i < EnumList.LINEAGE_TYPE.Length; i++)
		{
			LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
			Unit.test(!is_active(lineage_type, null));
			for (int j = 0; j < s_advisors.Count; j++)
			{
				AdvisorBase advisor = s_advisors[j];
				AdvisorBase[] active_advisors = s_active_advisors[lineage_type];
				int index = Array.IndexOf(active_advisors, advisor);
				Unit.test(is_active(lineage_type, advisor) == (index != -1));
			}
		}

		return true;
	}
	/// <summary>
	/// Locked advisors must be refused at every slot. After each advisor gets one copy, valid slots
	/// accept it unless the lineage is Invalid, the advisor belongs to another lineage, or the
	/// advisor is already active in another lineage.
	/// </summary>
	private static bool unit_test_activate_advisor()
	{
		// Early Out.
		for (int i = 0; i < EnumList.LINEAGE_TYPE.Length; i++)
		{
			LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
			Unit.test(() => activate_advisor(lineage_type, null, -1, false));
			Unit.test(() => activate_advisor(lineage_type, null, -1, true));
			Unit.test(() => activate_advisor(lineage_type, null, SLOT_COUNT + 1, false));
			Unit.test(() => activate_advisor(lineage_type, null, SLOT_COUNT + 1, true));

			for (int ii = 0; ii < s_advisors.Count; ii++)
			{
				// Each advisor gets a fresh empty slot array, so results from the previous advisor
				// cannot affect the checks.
				s_active_advisors[lineage_type] = new AdvisorBase[SLOT_COUNT];
				AdvisorBase advisor = s_advisors[ii];

				activate_advisor(lineage_type, advisor, -1, false);
				Unit.test(!is_active(lineage_type, advisor));
				activate_advisor(lineage_type, advisor, SLOT_COUNT + 1, false);
				Unit.test(!is_active(lineage_type, advisor));
				activate_advisor(lineage_type, advisor, -1, true);
				Unit.test(!is_active(lineage_type, advisor));
				activate_advisor(lineage_type, advisor, SLOT_COUNT + 1, true);
				Unit.test(!is_active(lineage_type, advisor));

				for (int k = 0; k < SLOT_COUNT; k++)
				{
					activate_advisor(lineage_type, advisor, k, false);
					Unit.test(!is_active(lineage_type, advisor));
					activate_advisor(lineage_type, advisor, k, true);
					Unit.test(!is_active(lineage_type, advisor));
				}

				advisor.increment_count(1, AdvisorSource.UnitTest);
				s_active_advisors[lineage_type] = new AdvisorBase[SLOT_COUNT];

				activate_advisor(lineage_type, advisor, -1, false);
				Unit.test(!is_active(lineage_type, advisor));
				activate_advisor(lineage_type, advisor, SLOT_COUNT + 1, false);
				Unit.test(!is_active(lineage_type, advisor));
				activate_advisor(lineage_type, advisor, -1, true);
				Unit.test(!is_active(lineage_type, advisor));
				activate_advisor(lineage_type, advisor, SLOT_COUNT + 1, true);
				Unit.test(!is_active(lineage_type, advisor));

				for (int k = 0; k < SLOT_COUNT; k++)
				{
					bool is_unique_and_active = (is_active(advisor) && !is_active(lineage_type, advisor));
					activate_advisor(lineage_type, advisor, k, false);
					if (is_unique_and_active)
					{
						Unit.test(!is_active(lineage_type, advisor));
					}
					else
					{
						if (lineage_type == LineageType.Invalid)
						{
							Unit.test(!is_active(lineage_type, advisor));
						}
						else if (advisor.LineageType != LineageType.Invalid && advisor.LineageType != lineage_type)
						{
							Unit.test(!is_active(lineage_type, advisor));
						}
						else
						{
							Unit.test(is_active(lineage_type, advisor));
						}

						activate_advisor(lineage_type, advisor, k, true);
						if (lineage_type == LineageType.Invalid)
						{
							Unit.test(!is_active(lineage_type, advisor));
						}
						else if (advisor.LineageType != LineageType.Invalid && advisor.LineageType != lineage_type)
						{
							Unit.test(!is_active(lineage_type, advisor));
						}
						else
						{
							Unit.test(is_active(lineage_type, advisor));
						}
					}
				}
			}
		}

		return true;
	}
	/// <summary>
	/// After clearing a real lineage's slots, activate_all_possible must fill all SLOT_COUNT of
	/// them. The Invalid lineage must stay empty.
	/// </summary>
	private static bool unit_test_activate_all_possible()
	{
		// Early Out.
		for (int i = 0; i < EnumList.LINEAGE_TYPE.Length; i++)
		{
			LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
			for (int j = 0; j < SLOT_COUNT; j++)
			{
				Unit.test(s_active_advisors[lineage_type][j] == null);
			}
		}

		// Everything.
		for (int i = 0; i < EnumList.LINEAGE_TYPE.Length; i++)
		{
			LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
			s_active_advisors[lineage_type] = new AdvisorBase[SLOT_COUNT];
			activate_all_possible(lineage_type);
			
			for (int j = 0; j < SLOT_COUNT; j++)
			{
				if (lineage_type == LineageType.Invalid)
				{
					Unit.test(s_active_advisors[lineage_type][j] == null);
				}
				else
				{
					Unit.test(s_active_advisors[lineage_type][j] != null);
				}
			}
		}

		return true;
	}
	/// <summary>
	/// The preset index must stay 0 for -1, for PRESET_COUNT + 1 and for index 2 while the level is
	/// 0 or 1. Raising the saved level to 2 lets the switch through.
	/// </summary>
	private static bool unit_test_activate_preset()
	{
		// Invalid Index.
		// Lineages.
		for (int i = 1; i < EnumList.LINEAGE_TYPE.Length; i++)
		{
			LineageType lineage_type = EnumList.LINEAGE_TYPE[i];

			activate_preset(lineage_type, -1);
			Unit.test(SaveSystem.get_int(SAVE_KEY_PRESET_INDEX[lineage_type]) == 0);

			activate_preset(lineage_type, PRESET_COUNT + 1);
			Unit.test(SaveSystem.get_int(SAVE_KEY_PRESET_INDEX[lineage_type]) == 0);

			activate_preset(lineage_type, 2);
			Unit.test(SaveSystem.get_int(SAVE_KEY_PRESET_INDEX[lineage_type]) == 0); // Level == 0.

			SaveSystem.set_int(SAVE_KEY_PRESET_LEVEL[lineage_type], 1);
			activate_preset(lineage_type, 2);
			Unit.test(SaveSystem.get_int(SAVE_KEY_PRESET_INDEX[lineage_type]) == 0); // Level == 1.

			SaveSystem.set_int(SAVE_KEY_PRESET_LEVEL[lineage_type], 2);
			activate_preset(lineage_type, 2);
			Unit.test(SaveSystem.get_int(SAVE_KEY_PRESET_INDEX[lineage_type]) == 2); // Level == 2.
		}

		return true;
	}
	/// <summary>
	/// For each advisor, activating it in its own lineage must make it active, with globals going
	/// to Earth's slot 0, and deactivate_advisor must make it inactive again.
	/// </summary>
	private static bool unit_test_deactivate_advisor()
	{
		// Advisor.
		for (int i = 0; i < s_advisors.Count; i++)
		{
			AdvisorBase advisor = s_advisors[i];
			activate_advisor((advisor.LineageType != LineageType.Invalid) ? advisor.LineageType : LineageType.Earth, advisor, 0);
			Unit.test(is_active(advisor));

			deactivate_advisor(advisor);
			Unit.test(!is_active(advisor));
		}
		return true;
	}
	/// <summary>
	/// Out-of-range and unwritten presets still give SLOT_COUNT entries, all null. After the first
	/// SLOT_COUNT advisors of the lineage are written into preset 0, reading it back must return
	/// them in slot order.
	/// </summary>
	private static bool unit_test_get_preset()
	{
		// Early Out.
		// Lineages.
		List<AdvisorBase> preset = null;
		for (int i = 1; i < EnumList.LINEAGE_TYPE.Length; i++)
		{
			LineageType lineage_type = EnumList.LINEAGE_TYPE[i];

			// Bad.
			preset = get_preset(lineage_type, -1);
			Unit.test(!preset.is_null_or_empty());
			Unit.test(!preset.Exists(x => (x != null)));
			preset = get_preset(lineage_type, PRESET_COUNT + 1);
			Unit.test(!preset.is_null_or_empty());
			Unit.test(!preset.Exists(x => (x != null)));

			// Good.
			preset = get_preset(lineage_type, 0);
			Unit.test(!preset.is_null_or_empty());
			Unit.test(!preset.Exists(x => (x != null)));

			// Unlock all possible.
			List<AdvisorBase> advisors = get_advisors(lineage_type, false);
			for (int j = 0; j < SLOT_COUNT; j++)
			{
				AdvisorBase advisor = advisors[j];
				string save_key = String.Format(SAVE_KEY_PRESET_BASE, EnumCache.LINEAGE_TYPE[lineage_type], 0, j);
				SaveSystem.set_string(save_key, advisor.UniqueID);
			}

			// List == Advisor List.
			preset = get_preset(lineage_type, 0);
			for (int j = 0; j < preset.Count; j++)
			{
				Unit.test(preset[j] == advisors[j]);
			}
		}

		return true;
	}
	/// <summary>
	/// An advisor starts in no preset. Writing it into preset 0, slot 0 of each lineage in turn
	/// adds one location per lineage, so after the lineage at position ii it must appear in ii
	/// presets.
	/// </summary>
	private static bool unit_test_get_presets()
	{
		// Early Out.
		// Lineages.
		for (int i = 0; i < s_advisors.Count; i++)
		{
			AdvisorBase advisor = s_advisors[i];

			// Empty.
			Unit.test(get_presets(advisor).is_null_or_empty());

			// Not Empty.
			for (int ii = 1; ii < EnumList.LINEAGE_TYPE.Length; ii++)
			{
				LineageType lineage_type = EnumList.LINEAGE_TYPE[ii];
				string save_key = String.Format(SAVE_KEY_PRESET_BASE, EnumCache.LINEAGE_TYPE[lineage_type], 0, 0);
				SaveSystem.set_string(save_key, advisor.UniqueID);
				List<PresetInfo> results = get_presets(advisor);

				Unit.test(results.Count == ii);
				Unit.test(results.Find(x => (x.LineageType == lineage_type)) != null);
			}
		}

		return true;
	}
	/// <summary>
	/// Out-of-range presets and slots give null. Writing an advisor's ID into a slot key must make
	/// that slot return that advisor.
	/// </summary>
	private static bool unit_test_get_preset_advisor()
	{
		// Early Out.
		// Lineages.
		AdvisorBase advisor = null;
		for (int i = 1; i < EnumList.LINEAGE_TYPE.Length; i++)
		{
			LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
			List<AdvisorBase> advisors = get_advisors(lineage_type, false);

			// Early Out.
			advisor = get_preset_advisor(lineage_type, -1, 0);
			Unit.test(advisor == null);

			advisor = get_preset_advisor(lineage_type, PRESET_COUNT + 1, 0);
			Unit.test(advisor == null);

			// Preset.
			for (int ii = 0; ii < PRESET_COUNT; ii++)
			{
				// Slot.
				advisor = get_preset_advisor(lineage_type, ii, -1);
				Unit.test(advisor == null);
				advisor = get_preset_advisor(lineage_type, ii, SLOT_COUNT + 1);
				Unit.test(advisor == null);

				for (int j = 0; j < SLOT_COUNT; j++)
				{
					advisor = get_preset_advisor(lineage_type, ii, j);
					Unit.test(advisor == null);

					string save_key = String.Format(SAVE_KEY_PRESET_BASE, EnumCache.LINEAGE_TYPE[lineage_type], ii, j);
					SaveSystem.set_string(save_key, advisors[j].UniqueID);

					advisor = get_preset_advisor(lineage_type, ii, j);
					Unit.test(advisor == advisors[j]);
				}
			}
		}

		return true;
	}
	/// <summary>
	/// For each perk, lineage, kingdom, franchise (including none, through index -1) and tier, the
	/// test finds an advisor with a matching perk. It checks that the total is neutral with slot 0
	/// cleared and differs from neutral once the advisor is placed in slot 0, except for the
	/// Invalid lineage.
	/// </summary>
	private static bool unit_test_get_total_value()
	{
		// Early Out.
		// Perks.
		for (int i = 0; i < EnumList.PERK_TYPE.Length; i++)
		{
			PerkType perk_type = EnumList.PERK_TYPE[i];
			bool is_additive = PerkBase.is_additive(perk_type);

			// Lineages.
			for (int ii = 0; ii < EnumList.LINEAGE_TYPE.Length; ii++)
			{
				LineageType lineage_type = EnumList.LINEAGE_TYPE[ii];

				// Kingdoms.
				List<KingdomType> kingdom_types = KingdomManager.KINGDOMS[lineage_type];
				for (int j = 0; j < kingdom_types.Count; j++)
				{
					KingdomType kingdom_type = kingdom_types[j];

					// Franchises.
					List<BuildingFranchise> franchises = BuildingManager.get_franchises(kingdom_type);
					for (int jj = -1; jj < franchises.Count; jj++)
					{
						BuildingFranchise franchise = franchises.value_or_default(jj);
						BuildingDefinitionFranchise franchise_definition = (franchise != null) ? franchise.Definition : null;

						// Tiers.
						for (int k = 0; k < EnumList.TIER_TYPE.Length; k++)
						{
							TierType tier_type = EnumList.TIER_TYPE[k];
							s_active_advisors[lineage_type][0] = null;
							AdvisorBase advisor = null;

							if (franchise_definition != null)
							{
								advisor = s_advisors.Find(x => Array.Find(x.Perks, y => (y.PerkType == perk_type && 
																				  y.LineageType == lineage_type &&
																				  y.KingdomType == kingdom_type &&
																				  y.TierType == tier_type &&
																				  (y.FranchiseCategory == franchise_definition.FranchiseCategory ||
																				   y.FranchiseType == franchise_definition.FranchiseType))) != null);
							}
							else
							{
								advisor = s_advisors.Find(x => Array.Find(x.Perks, y => (y.PerkType == perk_type && 
																				  y.LineageType == lineage_type &&
                                                                                  y.KingdomType == kingdom_type &&
                                                                                  y.TierType == tier_type)) != null);
							}

							if (advisor == null)
							{
								continue;
							}

							double value = get_total_value(perk_type, lineage_type, kingdom_type, franchise_definition, tier_type);
							Unit.test(value == ((is_additive) ? 0 : 1));

							s_active_advisors[lineage_type][0] = advisor;
							value = get_total_value(perk_type, lineage_type, kingdom_type, franchise_definition, tier_type);
							if (lineage_type == LineageType.Invalid)
							{
								Unit.test(value == ((is_additive) ? 0 : 1));
							}
							else
							{
								Unit.test(value != ((is_additive) ? 0 : 1));
							}
						}
					}
				}
			}
		}

		return true;
	}
	/// <summary>
	/// Invalid always gives 0, and a value written into the cache must read back unchanged.
	/// </summary>
	private static bool unit_test_get_passive_income_bonus()
	{
		Unit.test(get_passive_income_bonus(LineageType.Invalid) == 0);
		for (int i = 1; i < EnumList.LINEAGE_TYPE.Length; i++)
		{
			LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
			Unit.test(get_passive_income_bonus(lineage_type) == 0);

			s_passive_income_bonus[lineage_type] = 1000;
			Unit.test(get_passive_income_bonus(lineage_type) == 1000);
		}

		return true;
	}
	/// <summary>
	/// With no active advisors, no perk may be active for any combination of kingdom, franchise and
	/// tier.
	/// </summary>
	private static bool unit_test_is_any_perk_active()
	{
		// Lineages.
		for (int i = 0; i < EnumList.LINEAGE_TYPE.Length; i++)
		{
			LineageType lineage_type = EnumList.LINEAGE_TYPE[i];

			// Kingdoms.
			List<KingdomType> kingdom_types = KingdomManager.KINGDOMS[lineage_type];
			for (int j = 0; j < kingdom_types.Count; j++)
			{
				KingdomType kingdom_type = kingdom_types[j];

				// Franchises.
				List<BuildingFranchise> franchises = BuildingManager.get_franchises(kingdom_type);
				for (int k = 0; k < franchises.Count; k++)
				{
					BuildingFranchise franchise = franchises[k];

					// Tiers.
					for (int x = 0; x < EnumList.TIER_TYPE.Length; x++)
					{
						TierType tier_type = EnumList.TIER_TYPE[x];
						Unit.test(!is_any_perk_active(EnumList.PERK_TYPE, lineage_type, kingdom_type, franchise.Definition, tier_type));
					}
				}
			}
		}

		return true;
	}
	/// <summary>
	/// Writing a lineage advisor into any preset slot must make is_in_preset find it.
	/// </summary>
	private static bool unit_test_is_in_preset()
	{
		Unit.test(!is_in_preset(null));

		// Lineages.
		for (int i = 1; i < EnumList.LINEAGE_TYPE.Length; i++)
		{
			LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
			List<AdvisorBase> advisors = get_advisors(lineage_type, false);

			// Preset.
			for (int ii = 0; ii < PRESET_COUNT; ii++)
			{
				// Slot.
				for (int j = 0; j < SLOT_COUNT; j++)
				{
					string save_key = SAVE_KEY_PRESETS[lineage_type][ii][j];
					AdvisorBase advisor = advisors[j];
					SaveSystem.set_string(save_key, advisor.UniqueID);
					Unit.test(is_in_preset(advisor));
				}
			}
		}

		return true;
	}

	/// <summary>
	/// Each of Earth's slots must hold an advisor, and its first perk must count as active for that
	/// perk's kingdom.
	/// </summary>
	private static bool unit_test_is_perk_active()
	{
		for (int i = 0; i < SLOT_COUNT; i++)
		{
			AdvisorBase advisor = get_active_advisor(LineageType.Earth, i);
			AdvisorPerk advisor_perk = advisor.Perks.first();
			Unit.test(is_perk_active(advisor_perk.PerkType, LineageType.Earth, advisor_perk.KingdomType));
		}

		return true;
	}

	/// <summary>
	/// With the premium currency emptied and presets locked, no target level changes the level.
	/// After opening presets, the level stays at the default 1 while unaffordable. After adding
	/// 1000 premium currency, a target of 2 buys level 2. Invalid stays at -1 throughout.
	/// </summary>
	private static bool unit_test_unlock_preset()
	{
		for (int i = 0; i < EnumList.LINEAGE_TYPE.Length; i++)
		{
			LineageType lineage_type = EnumList.LINEAGE_TYPE[i];

			PlayerResourceManager.remove_all(PlayerResourceType.CurrencyPremium, PlayerResourceSource.UnitTest);
			NumAdvisorsUnlocked = 0;

			// Early Outs.
			unlock_preset(lineage_type, -1);
			if (lineage_type == LineageType.Invalid)
			{
				Unit.test(get_preset_level(lineage_type) == -1);
			}
			else
			{
				Unit.test(get_preset_level(lineage_type) == 0);
			}

			unlock_preset(lineage_type, PRESET_COUNT + 1);
			if (lineage_type == LineageType.Invalid)
			{
				Unit.test(get_preset_level(lineage_type) == -1);
			}
			else
			{
				Unit.test(get_preset_level(lineage_type) == 0);
			}

			unlock_preset(lineage_type, 2);
			if (lineage_type == LineageType.Invalid)
			{
				Unit.test(get_preset_level(lineage_type) == -1);
			}
			else
			{
				Unit.test(get_preset_level(lineage_type) == 0);
			}

			// Can not afford.
			NumAdvisorsUnlocked = PRESET_REQUIREMENT;
			unlock_preset(lineage_type, 2);
			if (lineage_type == LineageType.Invalid)
			{
				Unit.test(get_preset_level(lineage_type) == -1);
			}
			else
			{
				Unit.test(get_preset_level(lineage_type) == 1);
			}

			// Can afford.
			PlayerResourceManager.add_amount(PlayerResourceType.CurrencyPremium, 1000, PlayerResourceSource.UnitTest);
			unlock_preset(lineage_type, 2);
			if (lineage_type == LineageType.Invalid)
			{
				Unit.test(get_preset_level(lineage_type) == -1);
			}
			else
			{
				Unit.test(get_preset_level(lineage_type) == 2);
			}
		}

		return true;
	}

	/// <summary>
	/// build_data alone leaves the slot dictionary empty, since setup adds the arrays. Both lineage
	/// dictionaries must hold one entry per EnumList.LINEAGE_TYPE value.
	/// </summary>
	private static bool unit_test_build_data()
	{
		build_data();

		Unit.test(s_active_advisors != null);
		Unit.test(s_active_advisors.Count == 0);

		Unit.test(s_lineage_advisors != null);
		Unit.test(s_lineage_advisors.Count == EnumList.LINEAGE_TYPE.Length);
		
		Unit.test(s_lineage_and_global_advisors != null);
		Unit.test(s_lineage_and_global_advisors.Count == EnumList.LINEAGE_TYPE.Length);

		Unit.test(s_advisors != null);
		Unit.test(s_advisors.Count > 0);

		return true;
	}
	private static bool unit_test_has_had_duplicate()
	{
		Unit.test(!has_had_duplicate());
		Unit.test(!has_had_duplicate());
		Unit.test(has_had_duplicate());
		return true;
	}
	/// <summary>
	/// For each real lineage, the test saves the current slots, clears the array and reloads from
	/// the save. Each slot must come back with the same advisor.
	/// </summary>
	private static bool unit_test_load_active_advisors()
	{
		for (int i = 1; i < EnumList.LINEAGE_TYPE.Length; i++)
		{
			LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
			AdvisorBase[] active_advisors = new AdvisorBase[SLOT_COUNT];

			// Shut down.
			for (int j = 0; j < SLOT_COUNT; j++)
			{
				active_advisors[j] = s_active_advisors[lineage_type][j];
				Unit.test(active_advisors[j] != null);
			}
			s_active_advisors[lineage_type] = new AdvisorBase[SLOT_COUNT];

			// Startup.
			load_active_advisors();

			for (int j = 0; j < SLOT_COUNT; j++)
			{
				Unit.test(s_active_advisors[lineage_type][j] != null);
				Unit.test(s_active_advisors[lineage_type][j] == active_advisors[j]);
			}
		}
		return true;
	}
	/// <summary>
	/// With nothing owned the bonus is 0. With three level-1 advisors owned, it must be three
	/// level-1 bonuses plus the AdvisorPassiveBonus total times SLOT_COUNT.
	/// </summary>
	private static bool unit_test_update_passive_income_bonus()
	{
		update_passive_income_bonus();

		for (int i = 1; i < EnumList.LINEAGE_TYPE.Length; i++)
		{
			LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
			Unit.test(get_passive_income_bonus(lineage_type) == 0);
		}

		update_passive_income_bonus();
		for (int i = 1; i < EnumList.LINEAGE_TYPE.Length; i++)
		{
			LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
			double result = get_level_bonus(1) * SLOT_COUNT;
			Unit.test(get_passive_income_bonus(lineage_type) == result + get_total_value(PerkType.AdvisorPassiveBonus, lineage_type) * SLOT_COUNT);
		}

		return true;
	}

	/// <summary>
	/// A null advisor must return early without throwing.
	/// </summary>
	private static bool unit_test_on_advisor_count_changed_listener()
	{
		Unit.test(() => on_advisor_count_changed_listener(null, false, false, AdvisorSource.UnitTest));
		return true;
	}

	/// <summary>
	/// An Invalid to Invalid change must not throw.
	/// </summary>
	private static bool unit_test_on_lineage_changed_listener()
	{
		Unit.test(() => on_lineage_changed_listener(LineageType.Invalid, LineageType.Invalid));
		return true;
	}

	#pragma warning disable 0162, 0219
	/// <summary>
	/// Warnings 0162 (unreachable code) and 0219 (variable assigned but never used) are silenced
	/// from here on. The handler is removed before it is added, so repeated registration keeps one
	/// subscription.
	/// </summary>
	private static void unit_test_add_listener()
	{
		UnitTestManager.on_unit_test_start_event -= on_unit_test_start_listener;
		UnitTestManager.on_unit_test_start_event += on_unit_test_start_listener;
	}

	/// <summary>
	/// Resets the static state between tests: every lineage gets fresh empty slots and a zero
	/// bonus, and the duplicate flag and saved unlocked count are cleared. The roster and preset
	/// keys from setup are kept.
	/// </summary>
	private static void on_unit_test_start_listener()
	{
		stop_all_coroutines();

		for (int i = 0; i < EnumList.LINEAGE_TYPE.Length; i++)
		{
			LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
			s_active_advisors[lineage_type] = new AdvisorBase[SLOT_COUNT];
			s_passive_income_bonus[lineage_type] = 0;
		}
		HasHadDuplicate = false;
		NumAdvisorsUnlocked = 0;
	}
}
