/*
 * Tracks which lineage the player is playing and how far they have progressed through each
 * lineage's ordered list of kingdoms, keeping both in the save system. setup has to run first: it
 * subscribes to house purchases, loads the inspector kingdom definitions into a per-lineage cache,
 * replaces an unusable saved active lineage and builds the per-lineage save keys that later reads
 * and writes index. The furthest kingdom per lineage is built lazily from saved values plus house
 * purchase checks. It then moves forward when a house further along is bought: the cache and save
 * are updated and a progression event is raised. Switching lineage saves the choice, seeds a
 * lineage seen for the first time with starter buildings and its first kingdom, and notifies
 * listeners. Static lookups convert between franchise, kingdom, lineage and resource types, and
 * private unit tests exercise the public members.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// Singleton component whose two serialized lists hold the data; nearly all behavior is static and
/// reaches those lists through KingdomManager.Data.
/// </summary>
public class KingdomManager : MonoBehaviourSingletonTycoon<KingdomManager>
{
    /// <summary>
    /// Names the same lineage that is_final_lineage_type checks, but that method compares against
    /// Jungle directly rather than this constant, so the two must be changed together.
    /// </summary>
    public const LineageType FINAL_LINEAGE = LineageType.Jungle;
    /// <summary>
    /// Save key for the active lineage; the ActiveLineage getter reads it with Earth as the
    /// fallback when nothing has been saved.
    /// </summary>
    public const string SAVE_KEY_ACTIVE_LINEAGE = "KingdomManager::ActiveLineage";
    /// <summary>
    /// Format string whose {0} is filled in setup with each lineage's cached name, giving one
    /// max-kingdom save key per lineage.
    /// </summary>
    public const string SAVE_KEY_MAX_KINGDOM_UNLOCKED = "KingdomManager::MaxKingdomUnlocked{0}";

    /// <summary>
    /// List order is progression order. get_index_in_lineage uses the list position, and the first
    /// and last entries give a lineage's starting and final kingdom. Transition kingdoms are not
    /// listed; get_index_in_lineage places them at index Count instead. The Invalid entry lets
    /// lookups keyed by an Invalid lineage return a list rather than throw.
    /// </summary>
    public static readonly Dictionary<LineageType, List<KingdomType>> KINGDOMS = new Dictionary<LineageType, List<KingdomType>>()
    {
        { LineageType.Invalid, new List<KingdomType>() { KingdomType.Invalid } },
        { LineageType.Earth, new List<KingdomType>() {
            KingdomType.DustValley,
            KingdomType.MotoCity,
            KingdomType.CapitalistHill,
            KingdomType.MoneyWood,
            KingdomType.Tapan,
            KingdomType.TycoonIsland,
        } },
        { LineageType.Space, new List<KingdomType>() {
            KingdomType.SkyForceOne,
            KingdomType.Moonwaukee,
            KingdomType.Marstropolis,
            KingdomType.PortEuropa,
            KingdomType.SpaceVegas,
            KingdomType.HomeworldZeta,
        } },
        { LineageType.Jungle, new List<KingdomType>() {
            KingdomType.RioDeBonobo,
            KingdomType.Bananarock,
            KingdomType.Apelantis,
            KingdomType.Bananalot,
            KingdomType.Gorillondon,
            KingdomType.Chimpopolis,
        } },
    };
    /// <summary>
    /// These three per-lineage resource tables are reversed by the switch in
    /// get_lineage_type(PlayerResourceType), so adding a lineage or resource means updating both
    /// places.
    /// </summary>
    public static readonly Dictionary<LineageType, PlayerResourceType> CURRENCY_PRESTIGE = new Dictionary<LineageType, PlayerResourceType>()
    {
        { LineageType.Invalid, PlayerResourceType.Invalid },
        { LineageType.Earth,   PlayerResourceType.CurrencyPrestigeA },
        { LineageType.Space,   PlayerResourceType.CurrencyPrestigeB },
        { LineageType.Jungle,  PlayerResourceType.CurrencyPrestigeC },
    };
    public static readonly Dictionary<LineageType, PlayerResourceType> CURRENCY_SOFT = new Dictionary<LineageType, PlayerResourceType>()
    {
        { LineageType.Invalid, PlayerResourceType.Invalid },
        { LineageType.Earth,   PlayerResourceType.CurrencySoftA },
        { LineageType.Space,   PlayerResourceType.CurrencySoftB },
        { LineageType.Jungle,  PlayerResourceType.CurrencySoftC },
    };
    public static readonly Dictionary<LineageType, PlayerResourceType> INCOME_MULTIPLIER = new Dictionary<LineageType, PlayerResourceType>()
    {
        { LineageType.Invalid, PlayerResourceType.Invalid },
        { LineageType.Earth,   PlayerResourceType.IncomeMultiplierA },
        { LineageType.Space,   PlayerResourceType.IncomeMultiplierB },
        { LineageType.Jungle,  PlayerResourceType.IncomeMultiplierC },
    };

    /// <summary>
    /// Null until setup fills it. It holds only lineages that pass is_lineage_available and still
    /// have at least one definition after release filtering. Indexer lookups for a lineage missing
    /// here throw KeyNotFoundException.
    /// </summary>
    private static Dictionary<LineageType, List<KingdomDefinition>> s_kingdom_definitions = null;
    /// <summary>
    /// Furthest kingdom per lineage. It stays null until fetch_max_kingdoms builds it, and
    /// set_active_lineage and the purchase listener keep it current after that.
    /// </summary>
    private static Dictionary<LineageType, KingdomType> s_max_kingdom_types_lineage = null;
    /// <summary>
    /// Lineage to save key, built in setup; fetch_max_kingdoms, set_active_lineage and the purchase
    /// listener index it, so they rely on setup having run.
    /// </summary>
    private static Dictionary<LineageType, string> s_save_keys_max_kingdom_type = new Dictionary<LineageType, string>();

    /// <summary>
    /// Inspector data: kingdom definitions grouped per lineage, regrouped and sorted by
    /// editor_validate.
    /// </summary>
    [SerializeField] private List<KingdomDefinitionLineage> m_kingdom_definitions = null;
    /// <summary>
    /// Inspector data read by the music, sprite and texture lookups; it is sorted by lineage in
    /// editor_validate.
    /// </summary>
    [SerializeField] private List<LineageDefinition> m_lineage_definitions = null;

    // ---------------------------------------------------------------
    // Events
    // ---------------------------------------------------------------

    public static event Action<KingdomType> on_kingdom_progression_event = null;
    /// <summary>
    /// Raised by set_active_lineage with the previous lineage first and the new one second, after
    /// the new lineage is saved and any first-visit seeding has finished.
    /// </summary>
    public static event Action<LineageType, LineageType> on_lineage_changed_event = null;

    // ---------------------------------------------------------------
    // Properties
    // ---------------------------------------------------------------

    public static PlayerResourceType ActiveCurrencyPrestige
    {
        // Each Active* resource property reads ActiveLineage, which goes to the save system on
        // every access, then maps it through the matching table.
        get { return CURRENCY_PRESTIGE[ActiveLineage]; }
    }
    public static PlayerResourceType ActiveCurrencySoft
    {
        get { return CURRENCY_SOFT[ActiveLineage]; }
    }
    public static PlayerResourceType ActiveIncomeMultipler
    {
        get { return INCOME_MULTIPLIER[ActiveLineage]; }
    }
    public static LineageType ActiveLineage
    {
        get
        {
            // Read fresh on every access rather than cached, so a value written anywhere through
            // this key is seen at once.
            return SaveSystem.get_enum(key: SAVE_KEY_ACTIVE_LINEAGE, default_value: LineageType.Earth);
        }
        private set
        {
            // An Invalid value is dropped without error, so the saved lineage keeps its previous
            // value.
            if (value != LineageType.Invalid)
            {
                SaveSystem.set_enum(SAVE_KEY_ACTIVE_LINEAGE, value);
            }
        }
    }
    public static KingdomType ActiveLineageKingdomFirst
    {
        get
        {
            // Comes from the static KINGDOMS order, not from the loaded definitions, so release
            // filtering of debug-only definitions does not change it.
            return KINGDOMS[ActiveLineage].first();
        }
    }
    public static KingdomType ActiveLineageKingdomFinal
    {
        get
        {
            // Last listed kingdom of the lineage; transitions are not in KINGDOMS, so this is
            // never a transition kingdom.
            return KINGDOMS[ActiveLineage].last();
        }
    }
    public static bool IsActiveLineageFinal
    {
        get
        {
            return is_final_lineage_type(ActiveLineage);
        }
    }

    // ---------------------------------------------------------------

    public static void setup()
    {
        // Subscribing happens before the definitions are loaded; add_listeners removes any earlier
        // subscription first, so calling setup again still leaves one handler.
        add_listeners();

        // Parse the kingdom definitions.
        List<KingdomDefinitionLineage> lineages = KingdomManager.Data.m_kingdom_definitions;
        // Rebuilt on every call, so a repeated setup drops previous contents and reloads from the
        // serialized list.
        s_kingdom_definitions = new Dictionary<LineageType, List<KingdomDefinition>>(capacity: lineages.Count);
        for (int i = 0; i < lineages.Count; ++i)
        {
            KingdomDefinitionLineage lineage = lineages[i];

            // Skip unavailable lineages.
            if (!is_lineage_available(lineage.LineageType))
                continue;

            // Don't include debug only definitions in a published build.
            if (DebugManager.IsReleaseBuild)
            {
                // Filtering runs before the count check below, so in a release build a lineage
                // whose definitions are all debug-only is left out of the cache entirely.
                lineage.Definitions.RemoveAll(x => x.IsDebugOnly);
            }

            // Don't add anything if we have no definitions.
            if (lineage.Definitions.Count > 0)
            {
                // Assigned by key, so if two serialized entries share a lineage the later one
                // replaces the earlier.
                s_kingdom_definitions[lineage.LineageType] = lineage.Definitions;
            }
        }

        // We might have saved an unavailable lineage, or if this is the first time, we might have an
        // uninitialized lineage. Default to Earth either way.
        if (!is_lineage_available(ActiveLineage))
        {
            // Uses the private setter, which saves Earth; unlike set_active_lineage it raises no
            // lineage-changed event and creates no starter buildings.
            ActiveLineage = LineageType.Earth;
        }

        // Don't include the Invalid type.
        for (int i = 1; i < EnumList.LINEAGE_TYPE.Length; ++i)
        {
            // Starting at index 1 relies on EnumList.LINEAGE_TYPE listing Invalid first. Every
            // other lineage gets a key, including any that is_lineage_available rejects.
            LineageType type = EnumList.LINEAGE_TYPE[i];
            // The key is the format string with the lineage's cached name in place of {0}, so each
            // lineage saves its furthest kingdom separately.
            s_save_keys_max_kingdom_type[type] = string.Format(SAVE_KEY_MAX_KINGDOM_UNLOCKED, EnumCache.LINEAGE_TYPE[type]);
        }
    }

    // ---------------------------------------------------------------

    public static int get_house_index(KingdomType kingdom_type)
    {
        // NOTE: this is a bit hacky because I dont want to add a house for the transition right now.
        // Once transitions have a house, adjust this function.

        if (kingdom_type == KingdomType.Invalid)
            return -1;

        // Transitions get index Count, so RocketToSpace on Earth gives 6 * 5 = 30, while MotoCity
        // at index 1 gives 5. A kingdom missing from its lineage list has index -1 and gives -5.
        return (get_index_in_lineage(kingdom_type)) * 5;
    }
    public static KingdomDefinition get_kingdom_definition(KingdomType kingdom_type)
    {
        if (kingdom_type == KingdomType.Invalid)
            return null;

        // Linear search over every cached lineage, returning the first definition whose kingdom
        // matches. It returns null for kingdoms in lineages that setup left out, and it needs
        // setup to have run, since a null cache throws here.
        foreach (var kvp in s_kingdom_definitions)
        {
            var definitions = kvp.Value;
            for (int i = 0; i < definitions.Count; ++i)
            {
                if (definitions[i].KingdomType == kingdom_type)
                {
                    return definitions[i];
                }
            }
        }
        return null;
    }
    public static List<KingdomDefinition> get_kingdom_definitions(LineageType lineage_type)
    {
        if (lineage_type == LineageType.Invalid)
            return null;

        // Throws KeyNotFoundException for any lineage setup did not cache, rather than returning
        // null as it does for Invalid.
        return s_kingdom_definitions[lineage_type];
    }
    public static string get_kingdom_sprite_name(KingdomType kingdom_type)
    {
        var definition = get_kingdom_definition(kingdom_type);
        // A kingdom without a cached definition yields an empty string, not null.
        return definition != null ? definition.SpriteName : string.Empty;
    }
    public static KingdomType get_kingdom_type(FranchiseType franchise_type)
    {
        switch (franchise_type)
        {
            case FranchiseType.Invalid: return KingdomType.Invalid;
        }
        // Integer division maps franchise values to kingdom values in runs of four: 8, 9, 10 and
        // 11 all give kingdom value 2. The result is not range-checked, so a large franchise value
        // can give a number with no named KingdomType.
        return (KingdomType)((int)franchise_type / 4);
    }
    public static KingdomType get_kingdom_type(string kingdom_type_string)
    {
        if (string.IsNullOrEmpty(kingdom_type_string))
            return KingdomType.Invalid;

        try
        {
            // Case-insensitive. Enum.Parse also accepts numeric strings, so "3" yields value 3
            // whether or not it is a defined kingdom. Every parse failure is swallowed and
            // reported as Invalid.
            return (KingdomType)Enum.Parse(typeof(KingdomType), kingdom_type_string, true);
        }
        catch (Exception) { }
        return KingdomType.Invalid;
    }

    // ---------------------------------------------------------------

    public static SoundType get_lineage_music(LineageType lineage_type)
    {
        // Linear Find over the serialized lineage list. Invalid, or any lineage without an entry,
        // gives SoundType.Invalid; the sprite and texture lookups below follow the same pattern
        // with an empty-string fallback.
        var def = KingdomManager.Data.m_lineage_definitions.Find(x => x.LineageType == lineage_type);
        return def != null ? def.Music : SoundType.Invalid;
    }
    public static string get_lineage_sprite_name(LineageType lineage_type)
    {
        var def = KingdomManager.Data.m_lineage_definitions.Find(x => x.LineageType == lineage_type);
        return def != null ? def.SpriteName : string.Empty;
    }
    public static string get_lineage_texture_name(LineageType lineage_type)
    {
        var def = KingdomManager.Data.m_lineage_definitions.Find(x => x.LineageType == lineage_type);
        return def != null ? def.TextureName : string.Empty;
    }
    public static LineageType get_lineage_type(PlayerResourceType player_resource_type)
    {
        switch (player_resource_type)
        {
            // Each lineage's prestige, soft currency and income multiplier all map back to it;
            // every other resource falls through to Invalid.
            case PlayerResourceType.CurrencyPrestigeA: return LineageType.Earth;
            case PlayerResourceType.CurrencyPrestigeB: return LineageType.Space;
            case PlayerResourceType.CurrencyPrestigeC: return LineageType.Jungle;

            case PlayerResourceType.CurrencySoftA: return LineageType.Earth;
            case PlayerResourceType.CurrencySoftB: return LineageType.Space;
            case PlayerResourceType.CurrencySoftC: return LineageType.Jungle;

            case PlayerResourceType.IncomeMultiplierA: return LineageType.Earth;
            case PlayerResourceType.IncomeMultiplierB: return LineageType.Space;
            case PlayerResourceType.IncomeMultiplierC: return LineageType.Jungle;
        }
        return LineageType.Invalid;
    }
    public static LineageType get_lineage_type(FranchiseType franchise_type)
    {
        switch (franchise_type)
        {
            case FranchiseType.Invalid: return LineageType.Invalid;
        }

        // Resolved through the kingdom value, so a franchise whose derived kingdom value is
        // outside the ranges in get_lineage_type(KingdomType) gives Invalid.
        KingdomType kingdom_type = get_kingdom_type(franchise_type);
        return get_lineage_type(kingdom_type);
    }
    public static LineageType get_lineage_type(KingdomType kingdom_type)
    {
        // Ranges are on raw enum values: 0-5 Earth, 6-11 Space, 12-17 Jungle, each holding six
        // values like each KINGDOMS list. The two transitions are attached to the lineage they
        // leave. Because && binds tighter than ||, each line reads as (value in range) or (is that
        // transition).
        if ((int)kingdom_type >= 0 && (int)kingdom_type <= 5 || kingdom_type == KingdomType.RocketToSpace) return LineageType.Earth;
        if ((int)kingdom_type >= 6 && (int)kingdom_type <= 11 || kingdom_type == KingdomType.PortalToJungle) return LineageType.Space;
        if ((int)kingdom_type >= 12 && (int)kingdom_type <= 17) return LineageType.Jungle;
        return LineageType.Invalid;
    }
    public static LineageType get_lineage_type(string lineage_type_string)
    {
        if (string.IsNullOrEmpty(lineage_type_string))
            return LineageType.Invalid;

        // Shortcuts
        if (lineage_type_string == "A") return LineageType.Earth;
        // The single-letter shortcuts are compared case-sensitively; a lower-case letter is not
        // matched here and goes on to Enum.Parse below.
        if (lineage_type_string == "B") return LineageType.Space;
        if (lineage_type_string == "C") return LineageType.Jungle;

        try
        {
            // Case-insensitive, and numeric strings parse to their raw value; any exception is
            // swallowed and becomes Invalid.
            return (LineageType)Enum.Parse(typeof(LineageType), lineage_type_string, true);
        }
        catch (Exception) { }
        return LineageType.Invalid;
    }

    // ---------------------------------------------------------------

    public static int get_index_in_lineage(KingdomType kingdom_type)
    {
        if (kingdom_type == KingdomType.Invalid)
            return -1;

        LineageType lineage_type = KingdomManager.get_lineage_type(kingdom_type);
        // Jungle has no transition away, so get_transition_away returns Invalid for it; Invalid
        // was already rejected above, so no kingdom reaching this point can match it.
        if (kingdom_type == get_transition_away(lineage_type))
        {
            return KINGDOMS[lineage_type].Count; // The transition is always last in the lineage.
        }
        // IndexOf gives -1 for a kingdom not in the list. For example, a value outside every range
        // maps to LineageType.Invalid, whose list holds only Invalid, so the result is -1.
        return KINGDOMS[lineage_type].IndexOf(kingdom_type);
    }

    // ---------------------------------------------------------------

    public static KingdomType get_max_kingdom_unlocked()
    {
        // Get the dictionary from the saved data.
        if (s_max_kingdom_types_lineage.is_null_or_empty())
        {
            // Rebuilt when the cache is null or empty, whereas the per-lineage overload below only
            // rebuilds when it is null.
            fetch_max_kingdoms();
        }

        LineageType max_lineage = LineageType.Invalid;
        KingdomType max = KingdomType.Invalid;
        // Walks lineages in enum order and keeps the last lineage that has any recorded progress,
        // returning that lineage's furthest kingdom. With Earth at TycoonIsland and Space at
        // Moonwaukee the result is Moonwaukee; with Space still Invalid it is TycoonIsland.
        for (int i = 1; i < EnumList.LINEAGE_TYPE.Length; ++i)
        {
            LineageType lineage = EnumList.LINEAGE_TYPE[i];
            KingdomType max_in_lineage = get_max_kingdom_unlocked(lineage);
            if (max_in_lineage != KingdomType.Invalid && lineage > max_lineage)
            {
                max_lineage = lineage;
                max = max_in_lineage;
            }
        }
        return max;
    }
    public static KingdomType get_max_kingdom_unlocked(LineageType lineage_type)
    {
        if (s_max_kingdom_types_lineage == null)
        {
            // Lazy load: the first caller in a session builds the cache from the save and from
            // house purchase checks.
            fetch_max_kingdoms();
        }
        // Return invalid if the key doesn't exist, such as for KingdomType.Invalid.
        if (!s_max_kingdom_types_lineage.ContainsKey(lineage_type))
        {
            // Without this check the indexer would throw for a lineage that fetch_max_kingdoms
            // never recorded.
            return KingdomType.Invalid;
        }

        return s_max_kingdom_types_lineage[lineage_type];
    }
    public static int get_max_kingdom_unlocked_index(LineageType lineage_type)
    {
        KingdomType max_unlocked  = get_max_kingdom_unlocked(lineage_type);
        // Example: a furthest Earth kingdom of CapitalistHill gives index 2, and an Earth maximum
        // of RocketToSpace gives 6 because transitions sit at index Count.
        return get_index_in_lineage(max_unlocked);
    }
    public static KingdomType get_transition_away(LineageType lineage_type)
    {
        switch (lineage_type)
        {
            case LineageType.Invalid: return KingdomType.Invalid;
            // The kingdom that leaves a lineage; get_transition_to below is its inverse, with the
            // transition that leaves Earth being the one that enters Space.
            case LineageType.Earth: return KingdomType.RocketToSpace;
            case LineageType.Space: return KingdomType.PortalToJungle;
            case LineageType.Jungle: return KingdomType.Invalid;
        }
        return KingdomType.Invalid;
    }
    public static KingdomType get_transition_to(LineageType lineage_type)
    {
        switch (lineage_type)
        {
            case LineageType.Invalid: return KingdomType.Invalid;
            case LineageType.Earth: return KingdomType.Invalid;
            // Earth has no transition into it, so its lineage unlock rests on the
            // Earth-always-unlocked rule in is_lineage_unlocked.
            case LineageType.Space: return KingdomType.RocketToSpace;
            case LineageType.Jungle: return KingdomType.PortalToJungle;
        }
        return KingdomType.Invalid;
    }

    // ---------------------------------------------------------------

    public static bool is_final_kingdom_unlocked(LineageType lineage_type)
    {
        if (lineage_type == LineageType.Invalid)
            return false;

        KingdomType check_kingdom = KingdomType.Invalid;
        // Requires setup to have cached the lineage; the indexer throws for any lineage left out
        // of s_kingdom_definitions.
        var definitions = s_kingdom_definitions[lineage_type];
        if (definitions.Count == 1)
        {
            // A single definition is its own final kingdom and is checked directly.
            check_kingdom = definitions[0].KingdomType;
        }
        else if (definitions.Count > 1)
        {
            // This works in the same way as the coming soon cloud lock for the entire lineage.
            // Uses the previous kingdom since the final kingdom houses are not in the game.
            check_kingdom = definitions[definitions.Count - 2].KingdomType;
        }
        // With no definitions check_kingdom stays Invalid, and the purchase count for Invalid
        // decides the result.
        return Statistics.get_num_house_purchases(check_kingdom) > 0;
    }
    public static bool is_final_lineage_type(LineageType lineage_type)
    {
        // Only Jungle counts as final, matching FINAL_LINEAGE.
        return lineage_type == LineageType.Jungle;
    }
    public static bool is_kingdom_unlocked(KingdomType kingdom_type)
    {
        LineageType lineage_type = get_lineage_type(kingdom_type);
        // An Invalid lineage fails here because it is not available, which also keeps the KINGDOMS
        // lookup below away from a lineage with no list of real kingdoms.
        if (!is_lineage_unlocked(lineage_type))
            return false;

        if (kingdom_type == KINGDOMS[lineage_type].first())    // First kingdom in a lineage is always unlocked.
            return true;

        // Every other kingdom, including transitions, counts as unlocked only when BuildingManager
        // returns a house for it and that house is purchased.
        BuildingHouse house = BuildingManager.get_house(kingdom_type);
        return house != null && house.IsPurchased;
    }
    public static bool is_lineage_available(LineageType lineage_type)
    {
        if (lineage_type == LineageType.Invalid)
            return false;

        if (lineage_type == LineageType.Earth)
            return true;

        // v24 and earlier - no space.
        // v25 and up      - space.
        // v26 and up      - Monkeys.
        if (lineage_type <= LineageType.Jungle)
            return true;

        return false;
    }
    public static bool is_lineage_unlocked(LineageType lineage_type)
    {
        // Earth is always unlocked.
        if (lineage_type == LineageType.Earth)
            return true;

        if (!is_lineage_available(lineage_type))
            return false;

        // For Space this counts RocketToSpace purchases, and for Jungle PortalToJungle purchases.
        // If the transition was never bought, buying the lineage's first kingdom house still
        // unlocks it.
        KingdomType check_kingdom = get_transition_to(lineage_type);
        if (Statistics.get_num_house_purchases(check_kingdom) > 0)
            return true;

        // We have a transition to this lineage type, but not the lineage type, itself, so check if the first has been unlocked.
        return Statistics.get_num_house_purchases(KINGDOMS[lineage_type].first()) > 0;
    }
    public static bool is_transition(KingdomType kingdom_type)
    {
        // Only these two kingdoms are transitions; get_transition_away, get_transition_to and the
        // ranges in get_lineage_type(KingdomType) must agree with this pair.
        return kingdom_type == KingdomType.RocketToSpace ||
               kingdom_type == KingdomType.PortalToJungle;
    }

    // ---------------------------------------------------------------

    public static void set_active_lineage(LineageType lineage_type)
    {
        // Re-selecting the current lineage returns early, so no event fires and no first-visit
        // setup runs.
        if (lineage_type == LineageType.Invalid || lineage_type == ActiveLineage)
            return;

        // Captured before the setter overwrites the saved lineage so the event can report both the
        // old and new values.
        LineageType temp = ActiveLineage;
        ActiveLineage = lineage_type;

        // Invalid indicates we have not setup the lineage.
        if (get_max_kingdom_unlocked(lineage_type) == KingdomType.Invalid)
        {
            // First visit to this lineage: starter buildings are created, then the first kingdom
            // is recorded in both the cache and the save so this branch does not run again. The
            // get_max_kingdom_unlocked call above builds the cache if it was null, so the write
            // below has a dictionary to go into.
            BuildingManager.create_starter_buildings(lineage_type);
            KingdomType kingdom_first = KINGDOMS[lineage_type].first();
            s_max_kingdom_types_lineage[lineage_type] = kingdom_first;
            // Uses the key built in setup, so setup must have run before any lineage switch.
            SaveSystem.set_enum(s_save_keys_max_kingdom_type[lineage_type], kingdom_first);
        }

        // Notify any listeners.
        if (on_lineage_changed_event != null)
        {
            on_lineage_changed_event(temp, lineage_type);
        }
    }

    // ---------------------------------------------------------------

    public override void editor_validate()
    {
        GameHelperTycoon.set_asset_database_dirty();

        m_lineage_definitions.ForEach(x =>
        {
        });

        // First, ensure everything is in order.
        m_lineage_definitions.Sort((x, y) => { return ((int)x.LineageType).CompareTo((int)y.LineageType); });
        // Both serialized lists are ordered by lineage enum value before definitions are
        // regrouped.
        m_kingdom_definitions.Sort((x, y) => { return ((int)x.LineageType).CompareTo((int)y.LineageType); });

        // Copy definitions that belong to a lineage from the other lineages' entries into its own.
        for (int i = 0; i < m_kingdom_definitions.Count; ++i)
        {
            // For each lineage entry i, copy from every other entry j the definitions tagged with
            // i's lineage. Copying runs before the removal pass below, so a definition filed under
            // the wrong lineage is moved to the right one rather than lost.
            for (int j = 0; j < m_kingdom_definitions.Count; ++j)
            {
                // Reference comparison, so an entry never copies from itself.
                if (m_kingdom_definitions[i] != m_kingdom_definitions[j])
                {
                    m_kingdom_definitions[i].Definitions.AddRange(m_kingdom_definitions[j].Definitions.FindAll(x => x.LineageType == m_kingdom_definitions[i].LineageType));
                }
            }
        }

        // Remove misplaced and deleted definitions from each lineage's definitions.
        for (int i = 0; i < m_kingdom_definitions.Count; ++i)
        {
            // Removes the originals that the copy pass left in the wrong entry, plus any
            // definition whose UniqueID is "DELETE_ME". Setting that ID therefore drops the
            // definition on the next validation.
            m_kingdom_definitions[i].Definitions.RemoveAll(x => x.LineageType != m_kingdom_definitions[i].LineageType || x.UniqueID == "DELETE_ME");

            // Sort the kingdom definition.
            m_kingdom_definitions[i].Definitions.Sort((x, y) => { return ((int)x.KingdomType).CompareTo((int)y.KingdomType); });
        }
    }

    // ---------------------------------------------------------------
    // Internal
    // ---------------------------------------------------------------

    static void add_listeners()
    {
        // Subtracting a handler that is not subscribed does nothing, so remove-then-add leaves
        // exactly one subscription however often this is called.
        remove_listeners();

        // Add listeners for the more specific building types (defined in their derived classes.)
        BuildingBase.on_building_purchase_event += on_building_purchase_listener;
    }
    static void remove_listeners()
    {
        BuildingBase.on_building_purchase_event -= on_building_purchase_listener;
    }

    // ---------------------------------------------------------------

    static void fetch_max_kingdoms()
    {
        // An existing dictionary is reused and each lineage entry is overwritten below.
        if (s_max_kingdom_types_lineage == null)
            s_max_kingdom_types_lineage = new Dictionary<LineageType, KingdomType>();

        // Get the max unlocked for each lineage.
        // Note: we start at 1 since 0 is LineageType.Invalid.
        for (int i = 1; i < EnumList.LINEAGE_TYPE.Length; ++i)
        {
            // Reads each lineage's saved value through the key built in setup, so this throws if
            // setup has not run. Earth falls back to raw enum value 0 and other lineages to -1.
            LineageType lineage_type = EnumList.LINEAGE_TYPE[i];

            // Earth defaults to its first kingdom (0); every other lineage defaults to -1.
            s_max_kingdom_types_lineage[lineage_type] = SaveSystem.get_enum(s_save_keys_max_kingdom_type[lineage_type], (KingdomType)(lineage_type == LineageType.Earth ? 0 : -1));
        }
        // Second pass raises each lineage's value to the highest unlocked kingdom by numeric
        // comparison, so purchased houses win over a missing or older saved value. Index 0 is
        // skipped, and ComingSoon is excluded before is_kingdom_unlocked is called on it.
        for (int i = 1; i < EnumList.KINGDOM_TYPE.Length; ++i)
        {
            KingdomType kingdom_type = EnumList.KINGDOM_TYPE[i];
            LineageType lineage_type = get_lineage_type(kingdom_type);
            if (kingdom_type == KingdomType.ComingSoon || !is_kingdom_unlocked(kingdom_type))
                continue;

            // Example: a saved value of 1 and an unlocked kingdom with value 3 in the same lineage
            // leave 3; a locked kingdom never lowers the stored value.
            s_max_kingdom_types_lineage[lineage_type] = (KingdomType)Mathf.Max((int)kingdom_type, (int)s_max_kingdom_types_lineage[lineage_type]);
        }
        // Gives Invalid its own entry so lookups keyed by Invalid find a key, and the
        // Invalid-lineage case returns Invalid consistently.
        s_max_kingdom_types_lineage[LineageType.Invalid] = KingdomType.Invalid;
    }

    // ---------------------------------------------------------------

    static void on_building_purchase_listener(BuildingBase building, BuildingBase.UpgradeInfo upgrade_info)
    {
        // Early out - not a house.
        if (building == null || building.BuildingType != BuildingType.House)
            return;

        // Only continue if the one we are unlocking is more advanced in progression.
        if (building.KingdomType <= get_max_kingdom_unlocked(building.LineageType))
            return;

        // Update the unlocked kingdom types.
        s_max_kingdom_types_lineage[building.LineageType] = building.KingdomType;
        // The comparison above uses enum values, so only a house numerically past the lineage's
        // current maximum moves it forward; rebuying or buying an earlier house changes nothing.
        // The cache and save are both written before the event fires, so handlers see the new
        // maximum.
        SaveSystem.set_enum(s_save_keys_max_kingdom_type[building.LineageType], building.KingdomType);

        if (on_kingdom_progression_event != null)
        {
            // Progression listeners receive the kingdom that became the new furthest one for its
            // lineage.
            on_kingdom_progression_event(building.KingdomType);
        }
    }

    // ---------------------------------------------------------------
    // Unit Test
    // ---------------------------------------------------------------

    private static bool unit_test_ActiveCurrencyPrestige()
    {
        // Each property test compares the property with a direct table lookup for the current
        // lineage.
        Unit.test(ActiveCurrencyPrestige == CURRENCY_PRESTIGE[ActiveLineage]);
        return true;
    }
    private static bool unit_test_ActiveCurrencySoft()
    {
        Unit.test(ActiveCurrencySoft == CURRENCY_SOFT[ActiveLineage]);
        return true;
    }
    private static bool unit_test_ActiveIncomeMultipler()
    {
        Unit.test(ActiveIncomeMultipler == INCOME_MULTIPLIER[ActiveLineage]);
        return true;
    }
    private static bool unit_test_ActiveLineage()
    {
        Unit.test(ActiveLineage != LineageType.Invalid);

        // NOTE: this will only pass during unit tests (because we don't have any UI reacting to this)
        // Do NOT use set_active_lineage in release (it has logic) because we want to unit test with Statistics.
        ActiveLineage = LineageType.Jungle;
        // Goes through the private setter, so no starter buildings, seeding or change event
        // happen, and the saved active lineage stays Jungle for the tests that run after this one.
        Unit.test(ActiveLineage == LineageType.Jungle);
        return true;
    }
    private static bool unit_test_ActiveLineageKingdomFirst()
    {
        Unit.test(ActiveLineageKingdomFirst == KINGDOMS[ActiveLineage].first());
        return true;
    }
    private static bool unit_test_ActiveLineageKingdomFinal()
    {
        Unit.test(ActiveLineageKingdomFinal == KINGDOMS[ActiveLineage].last());
        return true;
    }
    private static bool unit_test_IsActiveLineageFinal()
    {
        Unit.test(IsActiveLineageFinal == is_final_lineage_type(ActiveLineage));
        return true;
    }

    // ---------------------------------------------------------------

    private static bool unit_test_setup()
    {
        // Runs the full setup, so the purchase listener is re-registered and the definition cache
        // rebuilt before the checks.
        setup();
        Unit.test(!s_kingdom_definitions.is_null_or_empty());
        Unit.test(ActiveLineage != LineageType.Invalid);
        Unit.test(!s_save_keys_max_kingdom_type.is_null_or_empty());
        return true;
    }

    // ---------------------------------------------------------------

    private static bool unit_test_get_house_index()
    {
        Unit.test(get_house_index(KingdomType.Invalid) == -1);
        for (int i = 1; i < EnumList.KINGDOM_TYPE.Length; ++i)
        {
            KingdomType kingdom_type = EnumList.KINGDOM_TYPE[i];
            int house_index = get_house_index(kingdom_type);
            // Every result, including a transition's Count * 5, must be a multiple of five and
            // agree with get_index_in_lineage.
            Unit.test(house_index % 5 == 0);
            Unit.test(house_index == get_index_in_lineage(kingdom_type) * 5);
        }
        return true;
    }
    private static bool unit_test_get_kingdom_definition()
    {
        Unit.test(get_kingdom_definition(KingdomType.Invalid) == null);
        for (int i = 1; i < EnumList.KINGDOM_TYPE.Length; ++i)
        {
            KingdomType kingdom_type = EnumList.KINGDOM_TYPE[i];
            KingdomDefinition kingdom_definition = get_kingdom_definition(kingdom_type);
            // Requires every kingdom in the loop range, transitions included, to have a cached
            // definition with the matching kingdom type.
            Unit.test(kingdom_definition != null);
            Unit.test(kingdom_definition.KingdomType == kingdom_type);
        }
        return true;
    }
    private static bool unit_test_get_kingdom_definitions()
    {
        Unit.test(get_kingdom_definitions(LineageType.Invalid) == null);
        for (int i = 1; i < EnumList.LINEAGE_TYPE.Length; ++i)
        {
            LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
            List<KingdomDefinition> kingdom_definitions = get_kingdom_definitions(lineage_type);
            Unit.test(!kingdom_definitions.is_null_or_empty());
            for (int j = 0; j < kingdom_definitions.Count; ++j)
            {
                // Each cached definition must carry the lineage it is filed under, which
                // editor_validate enforces on the serialized data.
                Unit.test(kingdom_definitions[j].LineageType == lineage_type);
            }
        }
        return true;
    }
    private static bool unit_test_get_kingdom_sprite_name()
    {
        Unit.test(string.IsNullOrEmpty(get_kingdom_sprite_name(KingdomType.Invalid)));
        for (int i = 1; i < EnumList.KINGDOM_TYPE.Length-1; ++i)
        {
            KingdomType kingdom_type = EnumList.KINGDOM_TYPE[i];
            Unit.test(!string.IsNullOrEmpty(get_kingdom_sprite_name(kingdom_type)));
        }
        return true;
    }
    private static bool unit_test_get_kingdom_type()
    {
        Unit.test(get_kingdom_type(FranchiseType.Invalid) == KingdomType.Invalid);
        Unit.test(get_kingdom_type((string)null) == KingdomType.Invalid);
        for (int i = 1; i < EnumList.FRANCHISE_TYPE.Length-1; ++i)
        {
            FranchiseType franchise_type = EnumList.FRANCHISE_TYPE[i];
            // Every franchise in the loop range must map through the division by four to a
            // non-Invalid kingdom.
            Unit.test(get_kingdom_type(franchise_type) != KingdomType.Invalid);
        }
        for (int i = 1; i < EnumList.KINGDOM_TYPE.Length-1; ++i)
        {
            KingdomType kingdom_type = EnumList.KINGDOM_TYPE[i];
            // Round-trips each kingdom through its cached name and the case-insensitive parser.
            Unit.test(get_kingdom_type(EnumCache.KINGDOM_TYPE[kingdom_type]) == kingdom_type);
        }
        return true;
    }


    // ---------------------------------------------------------------

    private static bool unit_test_get_lineage_music()
    {
        Unit.test(get_lineage_music(LineageType.Invalid) == SoundType.Invalid);
        for (int i = 1; i < EnumList.LINEAGE_TYPE.Length-1; ++i)
        {
            // Every lineage in the loop range needs a serialized lineage definition with music.
            Unit.test(get_lineage_music(EnumList.LINEAGE_TYPE[i]) != SoundType.Invalid);
        }
        return true;
    }
    private static bool unit_test_get_lineage_sprite_name()
    {
        Unit.test(string.IsNullOrEmpty(get_lineage_sprite_name(LineageType.Invalid)));
        for (int i = 1; i < EnumList.LINEAGE_TYPE.Length-1; ++i)
        {
            LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
            Unit.test(!string.IsNullOrEmpty(get_lineage_sprite_name(lineage_type)));
        }
        return true;
    }
    private static bool unit_test_get_lineage_texture_name()
    {
        Unit.test(string.IsNullOrEmpty(get_lineage_texture_name(LineageType.Invalid)));
        for (int i = 1; i < EnumList.LINEAGE_TYPE.Length-1; ++i)
        {
            LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
            Unit.test(!string.IsNullOrEmpty(get_lineage_texture_name(lineage_type)));
        }
        return true;
    }
    private static bool unit_test_get_lineage_type()
    {
        Unit.test(get_lineage_type(FranchiseType.Invalid) == LineageType.Invalid);
        Unit.test(get_lineage_type(KingdomType.Invalid) == LineageType.Invalid);
        Unit.test(get_lineage_type((string)null) == LineageType.Invalid);
        // The shortcut letters must resolve before Enum.Parse is tried.
        Unit.test(get_lineage_type("A") == LineageType.Earth);
        Unit.test(get_lineage_type("B") == LineageType.Space);
        Unit.test(get_lineage_type("C") == LineageType.Jungle);
        for (int i = 1; i < EnumList.PLAYER_RESOURCE_TYPE.Length-1; ++i)
        {
            PlayerResourceType player_resource_type = EnumList.PLAYER_RESOURCE_TYPE[i];
            // Mirrors the switch in get_lineage_type(PlayerResourceType): three resources per
            // lineage, and every other resource maps to Invalid.
            switch (player_resource_type)
            {
                case PlayerResourceType.CurrencyPrestigeA:
                case PlayerResourceType.CurrencySoftA:
                case PlayerResourceType.IncomeMultiplierA:
                    Unit.test(get_lineage_type(player_resource_type) == LineageType.Earth);
                    break;
                case PlayerResourceType.CurrencyPrestigeB:
                case PlayerResourceType.CurrencySoftB:
                case PlayerResourceType.IncomeMultiplierB:
                    Unit.test(get_lineage_type(player_resource_type) == LineageType.Space);
                    break;
                case PlayerResourceType.CurrencyPrestigeC:
                case PlayerResourceType.CurrencySoftC:
                case PlayerResourceType.IncomeMultiplierC:
                    Unit.test(get_lineage_type(player_resource_type) == LineageType.Jungle);
                    break;
                default:
                    Unit.test(get_lineage_type(player_resource_type) == LineageType.Invalid);
                    break;
            }
        }
        for (int i = 1; i < EnumList.FRANCHISE_TYPE.Length-1; ++i)
        {
            FranchiseType franchise_type = EnumList.FRANCHISE_TYPE[i];
            Unit.test(get_lineage_type(franchise_type) != LineageType.Invalid);
        }
        for (int i = 1; i < EnumList.KINGDOM_TYPE.Length-1; ++i)
        {
            KingdomType kingdom_type = EnumList.KINGDOM_TYPE[i];
            LineageType lineage = get_lineage_type(kingdom_type);
            // Transitions are checked against the lineage they leave; every other kingdom must
            // fall inside its lineage's raw value range.
            if (kingdom_type == KingdomType.RocketToSpace)
            {
                Unit.test(lineage == LineageType.Earth);
            }
            else if (lineage == LineageType.Earth)
            {
                Unit.test((int)kingdom_type >= 0);
                Unit.test((int)kingdom_type <= 5);
            }
            if (kingdom_type == KingdomType.PortalToJungle)
            {
                Unit.test(lineage == LineageType.Space);
            }
            else if (lineage == LineageType.Space)
            {
                Unit.test((int)kingdom_type >= 6);
                Unit.test((int)kingdom_type <= 11);
            }
            if (lineage == LineageType.Jungle)
            {
                Unit.test((int)kingdom_type >= 12);
                Unit.test((int)kingdom_type <= 17);
            }
        }
        for (int i = 1; i < EnumList.LINEAGE_TYPE.Length-1; ++i)
        {
            LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
            // Round-trips each lineage through its cached name, which is also the name used to
            // build the save keys in setup.
            Unit.test(get_lineage_type(EnumCache.LINEAGE_TYPE[lineage_type]) == lineage_type);
        }
        return true;
    }


    // ---------------------------------------------------------------

    private static bool unit_test_get_index_in_lineage()
    {
        Unit.test(get_index_in_lineage(KingdomType.Invalid) == -1);
        for (int i = 1; i < EnumList.KINGDOM_TYPE.Length-1; ++i)
        {
            KingdomType kingdom_type = EnumList.KINGDOM_TYPE[i];
            // Every kingdom in the range, transitions included, must resolve to a non-negative
            // position in its lineage.
            Unit.test(get_index_in_lineage(kingdom_type) >= 0);
        }
        return true;
    }

    // ---------------------------------------------------------------

    private static bool unit_test_get_max_kingdom_unlocked()
    {
        // Clearing the cache forces the next call to rebuild it through fetch_max_kingdoms.
        s_max_kingdom_types_lineage = null;
        Unit.test(get_max_kingdom_unlocked() == KingdomType.DustValley);
        Unit.test(get_max_kingdom_unlocked(LineageType.Invalid) == KingdomType.Invalid);
        Unit.test(get_max_kingdom_unlocked(LineageType.Earth) == KingdomType.DustValley);
        for (int i = 2; i < EnumList.LINEAGE_TYPE.Length-1; ++i) // Note: we start at 2 since we dont have a "T" kingdom yet.
        {
            LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
            Unit.test(get_max_kingdom_unlocked(lineage_type) == KingdomType.Invalid);
        }

        Unit.test(get_max_kingdom_unlocked() == get_transition_away(LineageType.Earth));
        Unit.test(get_max_kingdom_unlocked(LineageType.Invalid) == KingdomType.Invalid);
        Unit.test(get_max_kingdom_unlocked(LineageType.Earth) == get_transition_away(LineageType.Earth));
        for (int i = 2; i < EnumList.LINEAGE_TYPE.Length-1; ++i)
        {
            LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
            Unit.test(get_max_kingdom_unlocked(lineage_type) == KingdomType.Invalid);
        }
        return true;
    }

    // ---------------------------------------------------------------

    private static bool unit_test_get_max_kingdom_unlocked_index()
    {
        for (int i = 0; i < EnumList.LINEAGE_TYPE.Length-1; ++i)
        {
            LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
            KingdomType max_unlocked = get_max_kingdom_unlocked(lineage_type);
            int index = get_max_kingdom_unlocked_index(lineage_type);
            // The index helper must agree with looking up the maximum and indexing it separately.
            Unit.test(index == get_index_in_lineage(max_unlocked));
        }
        return true;
    }

    // ---------------------------------------------------------------

    private static bool unit_test_get_transition_away()
    {
        Unit.test(get_transition_away(LineageType.Invalid) == KingdomType.Invalid);
        // Pairs each lineage with the transition that leaves it; Jungle, the final lineage, has
        // none.
        Unit.test(get_transition_away(LineageType.Earth) == KingdomType.RocketToSpace);
        Unit.test(get_transition_away(LineageType.Space) == KingdomType.PortalToJungle);
        Unit.test(get_transition_away(LineageType.Jungle) == KingdomType.Invalid);
        return true;
    }
    private static bool unit_test_get_transition_to()
    {
        Unit.test(get_transition_to(LineageType.Invalid) == KingdomType.Invalid);
        Unit.test(get_transition_to(LineageType.Earth) == KingdomType.Invalid);
        Unit.test(get_transition_to(LineageType.Space) == KingdomType.RocketToSpace);
        Unit.test(get_transition_to(LineageType.Jungle) == KingdomType.PortalToJungle);
        return true;
    }

    // ---------------------------------------------------------------

    private static bool unit_test_is_final_kingdom_unlocked()
    {
        Unit.test(!is_final_kingdom_unlocked(LineageType.Invalid));
        Unit.test(!is_final_kingdom_unlocked(LineageType.Earth));
        for (int i = 2; i < EnumList.LINEAGE_TYPE.Length-1; ++i) // Note: we start at 2 since we dont have a "T" kingdom yet.
        {
            LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
            Unit.test(!is_final_kingdom_unlocked(lineage_type));
        }

        Unit.test(!is_final_kingdom_unlocked(LineageType.Invalid));
        Unit.test(is_final_kingdom_unlocked(LineageType.Earth));
        for (int i = 2; i < EnumList.LINEAGE_TYPE.Length-1; ++i) // Note: we start at 2 since we dont have a "T" kingdom yet.
        {
            LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
            Unit.test(!is_final_kingdom_unlocked(lineage_type));
        }
        return true;
    }
    private static bool unit_test_is_final_lineage_type()
    {
        for (int i = 2; i < EnumList.LINEAGE_TYPE.Length-1; ++i) // Note: we start at 2 since we dont have a "T" lineage yet.
        {
            LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
            // Only Jungle may report as the final lineage.
            Unit.test(is_final_lineage_type(lineage_type) == (lineage_type == LineageType.Jungle));
        }
        return true;
    }
    private static bool unit_test_is_kingdom_unlocked()
    {
        Unit.test(!is_kingdom_unlocked(KingdomType.Invalid));
        Unit.test(is_kingdom_unlocked(KingdomType.DustValley));
        for (int i = 1; i < KINGDOMS[LineageType.Earth].Count; ++i)
        {
            KingdomType kingdom_type = KINGDOMS[LineageType.Earth][i];
            Unit.test(!is_kingdom_unlocked(kingdom_type));
        }

        Unit.test(!is_kingdom_unlocked(KingdomType.Invalid));
        for (int i = 1; i < KINGDOMS[LineageType.Earth].Count; ++i)
        {
            KingdomType kingdom_type = KINGDOMS[LineageType.Earth][i];
            Unit.test(is_kingdom_unlocked(kingdom_type));
        }
        return true;
    }
    private static bool unit_test_is_lineage_available()
    {
        Unit.test(!is_lineage_available(LineageType.Invalid));
        for (int i = 1; i < EnumList.LINEAGE_TYPE.Length-1; ++i)
        {
            LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
            // Every non-Invalid lineage in the loop range must pass is_lineage_available.
            Unit.test(is_lineage_available(lineage_type));
        }
        return true;
    }
    private static bool unit_test_is_lineage_unlocked()
    {
        Unit.test(!is_lineage_unlocked(LineageType.Invalid));
        Unit.test(is_lineage_unlocked(LineageType.Earth));
        Unit.test(!is_lineage_unlocked(LineageType.Space));
        Unit.test(!is_lineage_unlocked(LineageType.Jungle));

        Unit.test(!is_lineage_unlocked(LineageType.Invalid));
        Unit.test(is_lineage_unlocked(LineageType.Earth));
        Unit.test(is_lineage_unlocked(LineageType.Space));
        Unit.test(!is_lineage_unlocked(LineageType.Jungle));
        return true;
    }

    // ---------------------------------------------------------------

    private static bool unit_test_is_transition()
    {
        for (int i = 0; i < EnumList.KINGDOM_TYPE.Length-1; ++i)
        {
            KingdomType kingdom_type = EnumList.KINGDOM_TYPE[i];
            if (kingdom_type == KingdomType.RocketToSpace || kingdom_type == KingdomType.PortalToJungle)
            {
                Unit.test(is_transition(kingdom_type));
            }
            else
            {
                Unit.test(!is_transition(kingdom_type));
            }
        }
        return true;
    }

    // ---------------------------------------------------------------

    private static bool unit_test_set_active_lineage()
    {
        // An Invalid request is ignored, so a valid saved lineage must still be active afterward.
        set_active_lineage(LineageType.Invalid);
        Unit.test(ActiveLineage != LineageType.Invalid);

        for (int i = 1; i < EnumList.LINEAGE_TYPE.Length-1; ++i)
        {
            LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
            set_active_lineage(lineage_type);
            Unit.test(ActiveLineage == lineage_type);
            // After switching, the lineage must have a recorded maximum, either from earlier
            // progress or from the first-visit seeding.
            Unit.test(get_max_kingdom_unlocked(lineage_type) != KingdomType.Invalid);
        }
        return true;
    }

    // ---------------------------------------------------------------

    private static bool unit_test_fetch_max_kingdoms()
    {
        fetch_max_kingdoms();
        // Rebuilds the cache, then checks that only Earth starts with progress.
        Unit.test(!s_max_kingdom_types_lineage.is_null_or_empty());
        Unit.test(s_max_kingdom_types_lineage[LineageType.Earth] == KingdomType.DustValley);
        Unit.test(s_max_kingdom_types_lineage[LineageType.Space] == KingdomType.Invalid);
        Unit.test(s_max_kingdom_types_lineage[LineageType.Jungle] == KingdomType.Invalid);
        return true;
    }

    // ---------------------------------------------------------------

    private static bool unit_test_on_building_purchase_listener()
    {
        // A null building returns early before the cache is read or written.
        on_building_purchase_listener(null, null); // Early out test.
        for (int i = 1; i < EnumList.KINGDOM_TYPE.Length-1; ++i)
        {
            KingdomType kingdom_type = EnumList.KINGDOM_TYPE[i];
            LineageType lineage_type = get_lineage_type(kingdom_type);
            // Houses are passed in ascending enum order, so each call is numerically past the
            // previous maximum and should replace it.
            on_building_purchase_listener(BuildingManager.get_house(kingdom_type), null);
            Unit.test(s_max_kingdom_types_lineage[lineage_type] == kingdom_type);
        }
        return true;
    }

	// ---------------------------------------------------------------

	private static void unit_test_add_listener()
    {
        // Remove-then-add keeps one subscription even if this registration runs more than once.
        UnitTestManager.on_unit_test_start_event -= on_unit_test_start_listener;
        UnitTestManager.on_unit_test_start_event += on_unit_test_start_listener;
    }
    private static void on_unit_test_start_listener()
    {
        stop_all_coroutines();
    }
}
