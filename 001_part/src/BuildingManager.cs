/*
 * Tracks every building of each lineage, turns their per-frame earnings into soft currency, and
 * runs the prestige clear-and-rebuild cycle. setup() must run before any other static member,
 * because most lookups index the static dictionaries directly. It prepares the definitions
 * (franchise incomes, house costs), lays each lineage's buildings into one slotted list, and gives
 * each lineage an IncomeInfo. Each Update ticks the purchased buildings of the active lineage,
 * splits the tick at timed-effect end times, adds up franchise income rates, credits currency and
 * reports offline income on the first tick after a pause or lineage switch. clear_buildings
 * records building levels in s_previous_levels, and rebuild_buildings restores them for a price.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using Random = UnityEngine.Random;

public class BuildingManager : MonoBehaviourSingletonTycoon<BuildingManager>
{
    #region Constants

    public const string SPRITE_HOUSE = "IconHouse";
    
    /// <summary>
    /// Shared key with no lineage suffix. IncomeInfo's constructor reads it once, to seed a
    /// lineage's tick time when that lineage has no key of its own; debug_update and the Update
    /// test reset it to 0.
    /// </summary>
    private const string SAVE_KEY_PREVIOUS_TICK_TIME  = "BuildingManager::PreviousSessionTime";
    /// <summary>
    /// Key for the Earth clear-buildings tutorial flag. When the key is missing the flag reads as
    /// true, so a fresh save starts in tutorial mode.
    /// </summary>
    private const string SAVE_KEY_TUTORIAL_CLEAR_BUILDINGS = "BuildingManager::TutorialClearBuildings";

    /// <summary>
    /// Used in two places. process_first_tick needs at least this many seconds since the pause and
    /// since the last offline-income event. Outside the first tick, Update applies the VIP offline
    /// coefficient only when the gap since the last tick is larger than this.
    /// </summary>
    private const double SECONDS_THRESHOLD = 90d;
    /// <summary>
    /// Tick segment boundaries are set this far before an effect's end time, so the segment up to
    /// that boundary is still ticked while the effect counts as active.
    /// </summary>
    private const double TIMED_EFFECT_ERROR_MARGIN = 0.01;

    #endregion


    #region Properties

    /// <summary>
    /// Reads the active lineage's IncomeInfo. The dictionary indexer throws if setup() has not yet
    /// created that entry, and the same holds for the other static income properties.
    /// </summary>
    public static double IncomePerSecond
    {
        get { return s_lineage_income_info[KingdomManager.ActiveLineage].IncomePerSecond; }
    }

    public static double IncomePerSecondNoAdvisors
    {
        get { return s_lineage_income_info[KingdomManager.ActiveLineage].IncomePerSecondNoAdvisors; }
    }

    public static double IncomePerSecondNoTimedBonus
    {
        get { return s_lineage_income_info[KingdomManager.ActiveLineage].IncomePerSecondNoTimedBonus; }
    }

    /// <summary>
    /// The getter defaults to true when nothing is saved. The setter writes only false, so
    /// assigning true is a no-op, and once false has been stored this property cannot turn the
    /// tutorial back on.
    /// </summary>
    public static bool IsTutorialClearBuildings
    {
        get { return SaveSystem.get_bool(SAVE_KEY_TUTORIAL_CLEAR_BUILDINGS, true); }
        private set { if (!value) SaveSystem.set_bool(SAVE_KEY_TUTORIAL_CLEAR_BUILDINGS, value); }
    }
    
    /// <summary>
    /// Persisted per lineage through IncomeInfo, so it survives sessions. Update raises it only on
    /// ticks that are not the first.
    /// </summary>
    public static double MaxIncomePerSecond
    {
        get { return s_lineage_income_info[KingdomManager.ActiveLineage].MaxIncomePerSecond; }
    }

    public static double MaxIncomePerSecondNoTimedBonus
    {
        get { return s_lineage_income_info[KingdomManager.ActiveLineage].MaxIncomePerSecondNoTimedBonus; }
    }
    
    #endregion


    #region Serialized

    /// <summary>
    /// Franchise definitions grouped by lineage. setup() looks groups up by LineageType, and
    /// editor_validate merges and sorts them.
    /// </summary>
    [SerializeField] List<BuildingDefinitionLineageFranchise> m_definitions_franchise;
    /// <summary>
    /// House definitions grouped by lineage. Within a group the weight-sorted order decides which
    /// house gets which AB cost entry and which slot (index × 5) it takes.
    /// </summary>
    [SerializeField] List<BuildingDefinitionLineageHouse> m_definitions_house;
    [SerializeField] List<FranchiseCategoryDefinition> m_definitions_franchise_category;
    #endregion


    #region Fields

    /// <summary>
    /// Per lineage, the full slotted list built in setup(): houses at slots 0, 5, 10, … with
    /// franchises filling the slots between. Kingdom caches and index-based helpers all depend on
    /// this layout.
    /// </summary>
    private static Dictionary<LineageType, List<BuildingBase>>     s_lineage_buildings      = new Dictionary<LineageType, List<BuildingBase>>(2 /* Lineage enum count - 1 */);
    /// <summary>
    /// Lazy cache filled by get_buildings. Each entry is a slice that references the same building
    /// objects as s_lineage_buildings; setup() clears it.
    /// </summary>
    private static Dictionary<KingdomType, List<BuildingBase>>     s_kingdom_buildings      = new Dictionary<KingdomType, List<BuildingBase>>(5 /* piggbacks on 'number of transition kingdoms' */);
    /// <summary>
    /// Lazy cache filled by get_franchises, holding the kingdom slice without its first (house)
    /// slot.
    /// </summary>
    private static Dictionary<KingdomType, List<BuildingFranchise>> s_kingdom_franchises    = new Dictionary<KingdomType, List<BuildingFranchise>>(10 /* piggbacks on 'number of franchises per kingdom' */);
    /// <summary>
    /// One entry per lineage except Invalid, created in setup(). It holds that lineage's income
    /// rates and first-tick state.
    /// </summary>
    private static Dictionary<LineageType, IncomeInfo>      s_lineage_income_info    = new Dictionary<LineageType, IncomeInfo>();
    /// <summary>
    /// Null until clear_buildings records levels for a lineage. rebuild_buildings consumes the
    /// entries and then empties the list.
    /// </summary>
    private static Dictionary<LineageType, List<int>>               s_previous_levels        = new Dictionary<LineageType, List<int>>(3 /* the number of leategacies this player has been to */);
    /// <summary>
    /// Filled by add_timed_effect_coefficient. setup() does not clear it, so effects added before a
    /// re-setup remain.
    /// </summary>
    private static Dictionary<PlayerResourceType, List<TimedEffect>> s_timed_effects         = new Dictionary<PlayerResourceType, List<TimedEffect>>(4 /* we ain't got a lotta timed muliplier types! */);

    #endregion


    #region Events

    /// <summary>
    /// Raised from process_first_tick once per qualifying first tick, with the income credited on
    /// that tick and the elapsed seconds.
    /// </summary>
    public static event Action<LineageType, double, double> on_offline_income_event = null; // (lineage_type, offline_income, seconds_since_last_tick)
    /// <summary>
    /// Raised after rebuild_buildings has removed the payment and restored the levels, and carries
    /// the amount charged.
    /// </summary>
    public static event Action<PlayerResourceDelta>         on_rebuild_event        = null; // (price)
    /// <summary>
    /// Raised only when the effect's resource type counts as an income multiplier to
    /// PlayerResourceManager, and only if a handler is attached.
    /// </summary>
    public static event Action<PlayerResourceType>          on_timed_income_multiplier_added_event = null;

    #endregion


    #region Classes

    /// <summary>
    /// Serialized definition for one franchise category. Identity comes from the enum: UniqueID is
    /// the cached enum string, and the sort weight is the enum's integer value.
    /// </summary>
    [Serializable]
    public class FranchiseCategoryDefinition : DefinitionBase
    {
        #region Properties

        public override string DisplayName
        {
            // Before the game is initialized the localized name table is skipped and the enum
            // string is returned instead.
            get { return Main.IsGameInitialized ? StringDefinitions.DISPLAY_NAMES_FRANCHISE_CATEGORY[m_franchise_category] : UniqueID; }
        }
        
        public override string UniqueID
        {
            get { return EnumCache.FRANCHISE_CATEGORY[m_franchise_category]; }
        }

        public override int SortWeight
        {
            get { return (int)m_franchise_category; }
            // Assigning a sort weight has no effect; ordering always follows the enum value.
            set { /* Intentionally empty -- tends to only be used for sorting buildings, not franchise categories */ }
        }

        public FranchiseCategory FranchiseCategory
        {
            get { return m_franchise_category; }
        }

        public string SpriteName
        {
            get { return m_sprite_name; }
        }

        #endregion


        #region Serialized

        [SerializeField] string           m_sprite_name;
        /// <summary>
        /// Stays Invalid until set in the inspector, and get_sprite(FranchiseCategory) matches
        /// against this value.
        /// </summary>
        [SerializeField] FranchiseCategory m_franchise_category = global::FranchiseCategory.Invalid;
        #endregion

    }

    /// <summary>
    /// Income state for one lineage. The auto-properties are session-only and reset by clear(). The
    /// Max* and PreviousTick* properties read and write SaveSystem under keys suffixed with the
    /// lineage name, so they persist.
    /// </summary>
    public class IncomeInfo
    {
        #region Constants


        /// <summary>
        /// The {0} placeholder in each of these keys is filled with the lineage's cached enum
        /// string, giving every lineage its own saved values.
        /// </summary>
        private const string SAVE_KEY_MAX_INCOME_PER_SECOND = "BuildingManager::MaxIncomePerSecond{0}";
        private const string SAVE_KEY_MAX_INCOME_PER_SECOND_NO_TIMED_BONUS  = "BuildingManager::MaxIncomePerSecondNoTimedBonus{0}";
        private const string SAVE_KEY_PREVIOUS_TICK_BALANCE    = "BuildingManager::PreviousSessionBalance{0}";
        private const string SAVE_KEY_PREVIOUS_TICK_INCOME_PER_SECOND = "BuildingManager::PreviousTickIncomePerSecond{0}";
        private const string SAVE_KEY_PREVIOUS_TICK_TIME  = "BuildingManager::PreviousTickTime{0}";

        #endregion


        #region Properties

        public LineageType LineageType
        {
            get;
            private set;
        }

        public double IncomePerSecond
        {
            get;
            set;
        }

        public double IncomePerSecondNoAdvisors
        {
            get;
            set;
        }

        public double IncomePerSecondNoTimedBonus
        {
            get;
            set;
        }

        /// <summary>
        /// Income credited on the last qualifying first tick; set only by process_first_tick.
        /// </summary>
        public double OfflineIncome
        {
            get;
            set;
        }

        /// <summary>
        /// Game time of the last offline-income event. Zero means no event has been sent since the
        /// last clear().
        /// </summary>
        public double TimeEventSent
        {
            get;
            set;
        }

        /// <summary>
        /// Stamped by the pause and lineage-change listeners. process_first_tick measures the
        /// offline gap from here.
        /// </summary>
        public double TimePaused
        {
            get;
            set;
        }

        /// <summary>
        /// True after construction, clear(), a pause, or switching away from this lineage. Update
        /// sets it to false at the end of every tick it runs.
        /// </summary>
        public bool IsFirstTick
        {
            get;
            set;
        }

        public double MaxIncomePerSecond
    {
            // Reads default to 0, so a lineage with no saved record starts at zero.
            get { return SaveSystem.get_double(m_save_key_max_income_per_second, 0); }
            set { SaveSystem.set_double(m_save_key_max_income_per_second, value); }
        }
        
        public double MaxIncomePerSecondNoTimedBonus
        {
            get { return SaveSystem.get_double(m_save_key_max_income_per_second_no_timed_bonus, 0); }
            set { SaveSystem.set_double(m_save_key_max_income_per_second_no_timed_bonus, value); }
        }

        public double PreviousTickBalance
        {
            get { return SaveSystem.get_double(m_save_key_previous_tick_balance, 0); }
            set { SaveSystem.set_double(m_save_key_previous_tick_balance, value); }
        }
        
        public double PreviousTickIncomePerSecond
        {
            get { return SaveSystem.get_double(m_save_key_previous_tick_income_per_second, 0); }
            set { SaveSystem.set_double(m_save_key_previous_tick_income_per_second, value); }
        }

        public double PreviousTickTime
        {
            // With no saved value the getter returns the current time, so Update sees zero elapsed
            // seconds on a lineage's very first tick.
            get { return SaveSystem.get_double(m_save_key_previous_tick_time, Main.CurrentTime); }
            // The stored time only moves forward and never goes below now. For example, with
            // stored 1000 and now 1200, setting 1100 is ignored because 1100 < 1200, while setting
            // 1200 is saved.
            set { if (value < Main.CurrentTime || value < PreviousTickTime) return; SaveSystem.set_double(m_save_key_previous_tick_time, value); }
        }

    #endregion


    #region Constructors

    /// <summary>
    /// Builds the five lineage-suffixed keys, migrates the tick time when needed, then resets the
    /// session fields.
    /// </summary>
    public IncomeInfo(LineageType lineage_type)
        {
            LineageType = lineage_type;

            m_save_key_max_income_per_second = string.Format(SAVE_KEY_MAX_INCOME_PER_SECOND, EnumCache.LINEAGE_TYPE[lineage_type]);
            m_save_key_max_income_per_second_no_timed_bonus = string.Format(SAVE_KEY_MAX_INCOME_PER_SECOND_NO_TIMED_BONUS, EnumCache.LINEAGE_TYPE[lineage_type]);
            m_save_key_previous_tick_balance = string.Format(SAVE_KEY_PREVIOUS_TICK_BALANCE, EnumCache.LINEAGE_TYPE[lineage_type]);
            m_save_key_previous_tick_income_per_second = string.Format(SAVE_KEY_PREVIOUS_TICK_INCOME_PER_SECOND, EnumCache.LINEAGE_TYPE[lineage_type]);
            m_save_key_previous_tick_time = string.Format(SAVE_KEY_PREVIOUS_TICK_TIME, EnumCache.LINEAGE_TYPE[lineage_type]);

            // Runs only when this lineage has no saved tick time. The value goes through the
            // property setter, so the forward-only rule above also applies to the migrated time.
            if (!SaveSystem.has_key(m_save_key_previous_tick_time, SaveKeyType.Other)) PreviousTickTime = SaveSystem.get_double(SAVE_KEY_PREVIOUS_TICK_TIME, Main.CurrentTime); // @temp -- migrating old data to new data structure

            // Resets only the session fields; the values persisted under the keys above are left
            // untouched.
            clear();
        }

        #endregion


        /// <summary>
        /// Zeroes the transient rates and timestamps and sets IsFirstTick, so the next Update for
        /// this lineage takes the first-tick path. Persisted maxima and previous-tick values are
        /// kept.
        /// </summary>
        public void clear()
        {
            IncomePerSecond = 0;
            IncomePerSecondNoAdvisors = 0;
            IncomePerSecondNoTimedBonus = 0;
            OfflineIncome = 0;
            TimeEventSent = 0;
            TimePaused = 0;
            IsFirstTick = true;
        }

        #region Fields

        /// <summary>
        /// Computed once in the constructor; all persisted properties read and write through these.
        /// </summary>
        private string m_save_key_max_income_per_second;
        private string m_save_key_max_income_per_second_no_timed_bonus;
        private string m_save_key_previous_tick_balance;
        private string m_save_key_previous_tick_income_per_second;
        private string m_save_key_previous_tick_time;

        #endregion
    }


    #endregion


    #region Built-in

    /// <summary>
    /// The order matters: listeners are attached, definitions get their incomes and costs, every
    /// cache is emptied, and then each lineage's slotted building list and IncomeInfo are built
    /// again.
    /// </summary>
    public static void setup()
    {
        // add_listeners unsubscribes first, so calling setup() more than once does not stack
        // handlers.
        add_listeners();
        setup_definitions();

        // Building ids continue across lineages. If Earth has 30 slots, the first Space building
        // gets id 30 plus its slot.
        int building_counter = 0; // one building counter across lineages so that instances don't overlap in weird ways

        s_lineage_income_info.Clear();
        s_lineage_buildings.Clear();
        s_kingdom_buildings.Clear();
        s_kingdom_franchises.Clear();
        s_previous_levels.Clear();

        // Index 0 of the lineage enum list is skipped, so Invalid gets no entry in any dictionary.
        for (int lineage_index = 1; lineage_index < EnumList.LINEAGE_TYPE.Length; ++lineage_index) // skip LineageType.Invalid
        {
            LineageType lineage_type = EnumList.LINEAGE_TYPE[lineage_index];

            s_lineage_income_info[lineage_type] = new IncomeInfo(lineage_type);
            // Creates the key with a null list, so later indexer reads such as rebuild_buildings
            // find an entry instead of throwing.
            s_previous_levels[lineage_type]       = null;

            List<BuildingBase> buildings   = new List<BuildingBase>(24);
            List<BuildingDefinitionHouse>     house_definitions     = MonoBehaviourSingletonTycoon<BuildingManager>.Data.m_definitions_house.Find(x => x.LineageType == lineage_type).Definitions;
            List<BuildingDefinitionFranchise> franchise_definitions = MonoBehaviourSingletonTycoon<BuildingManager>.Data.m_definitions_franchise.Find(x => x.LineageType == lineage_type).Definitions;

            // Pre-fills one null per definition so houses and franchises can be placed by slot
            // index; the list length equals houses plus franchises.
            for (int buildings_count = 0; buildings_count < (house_definitions.Count + franchise_definitions.Count); ++buildings_count)
                buildings.Add(null);

            int index = 0;
            for (int house_index = 0; house_index < house_definitions.Count; ++house_index)
            {
                // Houses take every fifth slot. With three houses they land at slots 0, 5 and 10.
                index = house_index * 5;

                // The building id is its slot plus the running offset from earlier lineages.
                BuildingHouse building = new BuildingHouse(house_definitions[house_index], index + building_counter);
                
                Statistics.patch_num_purchases(building); // @hack -- handling cases when a new building was released and our alpha/beta users rebuilt already, missing the new buildings. This is to account for them getting those new buildings/purchase counts they missed out on.

                buildings[index] = building;
            }

            // Franchises fill the remaining slots from slot 1 onward. With houses at 0 and 5, four
            // franchises take 1–4, the index then reaches 5, finds the house there, and moves to
            // 6.
            index = 1;
            for (int franchise_index = 0; franchise_index < franchise_definitions.Count; ++franchise_index)
            {
                // Only one slot is skipped, which is enough because houses are five slots apart
                // and never next to each other.
                if (buildings[index] != null)
                    index++;

                BuildingFranchise building   = new BuildingFranchise(franchise_definitions[franchise_index], index + building_counter);
                
                Statistics.patch_num_purchases(building); // @hack -- handling cases when a new building was released and our alpha/beta users rebuilt already, missing the new buildings. This is to account for them getting those new buildings/purchase counts they missed out on.

                buildings[index] = building;

                index++;
            }

            s_lineage_buildings[lineage_type] = buildings;
            // Moves the id offset past this lineage's slots before the next lineage is built.
            building_counter                += buildings.Count;

            // Goes through get_buildings, which fills s_kingdom_buildings again now that it has
            // been cleared, then lets each house recompute its level.
            var houses = get_houses(lineage_type);
            for (int i = 0; i < houses.Count; ++i)
                houses[i].update_level();
        }

        // Any Earth prestige ends the tutorial, written straight to SaveSystem with the same
        // effect as setting the property to false.
        if (Statistics.get_num_prestiges(LineageType.Earth) > 0)
            SaveSystem.set_bool(SAVE_KEY_TUTORIAL_CLEAR_BUILDINGS, false);
    }

    #endregion


    #region Public

    /// <summary>
    /// A null effect is ignored. A missing list for the resource type is created and stored before
    /// the effect is added to it.
    /// </summary>
    public static void add_timed_effect_coefficient(PlayerResourceType player_resource_type, TimedEffect timed_effect)
    {
        if (timed_effect == null) { return; }

        List<TimedEffect> multipliers = null;

        if (!s_timed_effects.TryGetValue(player_resource_type, out multipliers))
        {
            multipliers = new List<TimedEffect>();

            s_timed_effects[player_resource_type] = multipliers;
        }

        multipliers.add_unique(timed_effect);


        // Only income-multiplier types raise the event, so other resource types are stored
        // silently.
        if (PlayerResourceManager.is_income_multiplier(player_resource_type) &&
            on_timed_income_multiplier_added_event != null)
        {
            on_timed_income_multiplier_added_event(player_resource_type);
        }
    }
    

    /// <summary>
    /// Scans the active lineage in slot order and returns true at the first purchased franchise
    /// whose next upgrade info is valid. Houses and unpurchased franchises are skipped.
    /// </summary>
    public static bool can_upgrade_anything()
    {
        List<BuildingBase> buildings = get_active_buildings();
        for (int i = 0; i < buildings.Count; ++i)
        {
            if (buildings[i].BuildingType != BuildingType.Franchise)
                continue;
            
            BuildingFranchise franchise = buildings[i] as BuildingFranchise;

            if (franchise == null || !franchise.IsPurchased)
                continue;
            
            if (franchise.get_upgrade_info().IsValid)
                return true;
        }
        
        return false;
    }


    /// <summary>
    /// Returns false at once when the gold-empire balance is below 1. Otherwise it compares the
    /// cost of each purchased, not-maxed franchise's next gilded level with the balance. For
    /// example, at GildedLevel 2 the cost of level 3 is checked; a cost of 50 against a balance of
    /// 40 fails.
    /// </summary>
    public static bool can_upgrade_anything_gilded()
    {
        double amount_gilded = PlayerResourceManager.get_amount(PlayerResourceType.CurrencyGoldEmpire);
        if (amount_gilded < 1) { return false; }

        List<BuildingBase> buildings = get_active_buildings();
        for (int i = 0; i < buildings.Count; ++i)
        {
            if (buildings[i].BuildingType != BuildingType.Franchise) { continue; }

            BuildingFranchise franchise = buildings[i] as BuildingFranchise;
            if (franchise == null || !franchise.IsPurchased || franchise.IsMaxedGilded) { continue; }

            double cost = franchise.Definition.get_gilded_upgrade_cost(franchise.GildedLevel + 1);
            if (cost <= amount_gilded)
            { 
                return true;
            }
        }

        return false;
    }
    
    /// <summary>
    /// Records each slot's level (purchased buildings only, otherwise 0), then clears the buildings
    /// and rebuilds the starter house. Invalid is ignored.
    /// </summary>
    public static void clear_buildings(LineageType lineage_type)
    {
        if (lineage_type == LineageType.Invalid) { return; }

        List<BuildingBase> buildings = s_lineage_buildings[lineage_type];
        List<int> previous_levels = null;

        // A list is made when the entry is missing or null. The new list is stored under the
        // active lineage's entry, which is the one rebuild_buildings later reads.
        if (!s_previous_levels.TryGetValue(lineage_type, out previous_levels) || previous_levels == null)
        {
            previous_levels = new List<int>(buildings.Count);

            s_previous_levels[KingdomManager.ActiveLineage] = previous_levels;
        }

        for (int i = 0; i < buildings.Count; ++i)
        {
            // One entry is appended per slot before any skip, so positions in the list line up
            // with building slots.
            previous_levels.Add(0);

            if (buildings[i] == null) { continue; }

            BuildingBase building = buildings[i];

            if (building.IsPurchased)
            {
                previous_levels[i] = building.Level;
            }

            // During the Earth tutorial slots 1–4 keep their state, so clear_next_building can
            // clear them one by one later.
            if (IsTutorialClearBuildings && i >= 1 && i <= 4)
            {
                continue;
            }

            building.clear();
        }

        // The choir plays here only outside the tutorial; during the tutorial clear_next_building
        // plays it on each call.
        if (!IsTutorialClearBuildings)
            SoundManager.play_sound(SoundType.EventPrestigeChoir);

        // Slot 0 holds the first house after setup(), and it comes back at level 1 after every
        // clear.
        create_starter_buildings(lineage_type);
    }

    /// <summary>
    /// Active only while the tutorial flag is set and Earth is the active lineage. Each call clears
    /// the first purchased building among slots 1–3 and returns. When none of them is purchased it
    /// clears slot 4 and ends the tutorial. With slots 1 and 3 purchased: call one clears 1, call
    /// two clears 3, call three clears 4.
    /// </summary>
    public static void clear_next_building()
    {
        if (!IsTutorialClearBuildings ||
            KingdomManager.ActiveLineage != LineageType.Earth)
        {
            return;
        }

        SoundManager.play_sound(SoundType.EventPrestigeChoir);
        List<BuildingBase> buildings = get_active_buildings();
        for (int i = 1; i <= 3; i++)
        {
            var building = buildings[i];
            if (building.IsPurchased)
            {
                building.clear();
                return;
            }
        }

        buildings[4].clear();
        IsTutorialClearBuildings = false;
    }

    /// <summary>
    /// Rebuilds slot 0 at level 1 for the given lineage; Invalid is ignored.
    /// </summary>
    public static void create_starter_buildings(LineageType lineage_type)
    {
        if (lineage_type == LineageType.Invalid) { return; }

        s_lineage_buildings[lineage_type][0].rebuild(1);
    }

    /// <summary>
    /// Checks house slots 5, 10, 15, … (slot 0, the starter, is excluded) and returns the first
    /// unpurchased house with a valid upgrade. When num_franhise_upgrades &gt; 0, the house and
    /// that many upgrades of the next slot's franchise must be affordable together. With house cost
    /// 100, franchise cost 50 and a balance of 160 the house is returned; with 140 the search moves
    /// on.
    /// </summary>
    public static BuildingHouse get_affordable_house(LineageType lineage_type, int num_franhise_upgrades = 0)
    {
        if (lineage_type == LineageType.Invalid) { return null; }

        List<BuildingBase> buildings = s_lineage_buildings[lineage_type];

        for (int i = 5; i < buildings.Count; i += 5)
        {
            if (buildings[i].BuildingType != BuildingType.House) { continue; }

            BuildingHouse building = buildings[i] as BuildingHouse;
            if (building == null || building.IsPurchased) { continue; }

            BuildingBase.UpgradeInfo upgrade_info = building.get_upgrade_info();
            if (!upgrade_info.IsValid) { continue; }

            int franchise_index = i + 1;

            // With no franchise requirement, or when no slot follows the house, the house's own
            // valid upgrade is enough.
            if (num_franhise_upgrades <= 0 || !buildings.is_index_valid(franchise_index)) { return building; }

            BuildingFranchise franchise = buildings[franchise_index] as BuildingFranchise;

            BuildingBase.UpgradeInfo franchise_upgrade_info = franchise.get_upgrade_info(num_franhise_upgrades);
            // Skipped when the franchise cannot take the requested number of upgrades.
            if (franchise_upgrade_info.Count < num_franhise_upgrades) { continue; }

            // Combined cost is compared with the active lineage's soft currency, not with the
            // currency of the lineage passed in.
            if (upgrade_info.Cost.Amount
                + franchise_upgrade_info.Cost.Amount <= PlayerResourceManager.get_amount(KingdomManager.ActiveCurrencySoft))
            {
                return building;
            }
        }

        return null;
    }


    // @hack -- kind of a hack as a way to output affordable house for kingdom (to display whether a kingdom has an affordable building or not)
    public static BuildingHouse get_affordable_house(KingdomType kingdom_type)
    {
        // The kingdoms listed first never report an affordable house. Any other kingdom returns
        // its house only when it is unpurchased and its upgrade info is valid; unlike the lineage
        // overload there is no franchise check.
        switch(kingdom_type)
        {
            case KingdomType.Invalid:
            case KingdomType.DustValley:
            case KingdomType.SkyForceOne:
            case KingdomType.RioDeBonobo:
            case KingdomType.ComingSoon:
                {
                    return null;
                }
            default:
                {
                    BuildingHouse building = get_house(kingdom_type);

                    if (building == null || building.IsPurchased) { return null; }

                    BuildingBase.UpgradeInfo upgrade_info = building.get_upgrade_info();
                    if (!upgrade_info.IsValid) { return null; }

                    return building;
                }
        }
    }


    /// <summary>
    /// Returns the cached slice when one exists. Otherwise it copies up to five slots from the
    /// lineage list, starting at the kingdom's house index, so house index 5 gives slots 5–9.
    /// </summary>
    public static List<BuildingBase> get_buildings(KingdomType kingdom_type)
    {
        List<BuildingBase> buildings = null;
        if (s_kingdom_buildings.TryGetValue(kingdom_type, out buildings))
        {
            return buildings;
        }

        int max_count = 1 + 4; // one transition + 4 franchise
        buildings = new List<BuildingBase>(max_count);

        LineageType lineage_type = KingdomManager.get_lineage_type(kingdom_type);
        // A kingdom with no lineage gets an empty list that is not cached, so it is rebuilt on
        // every call.
        if (lineage_type == LineageType.Invalid) { return buildings; }

        int start_index = KingdomManager.get_house_index(kingdom_type);
        // The list-length bound cuts the slice short for a kingdom near the end of its lineage's
        // list.
        for (int i = start_index; i < (start_index + max_count) && i < s_lineage_buildings[lineage_type].Count; ++i)
        {
            buildings.Add(s_lineage_buildings[lineage_type][i]); 
        }

        // Cached until the next setup(); callers get the same list instance each time.
        s_kingdom_buildings[kingdom_type] = buildings;

        return buildings;
    }

    // @note -- this list is the same as if you took the above 'get_buildings()' function, skipping over the first (transition) item.
    public static List<BuildingFranchise> get_franchises(KingdomType kingdom_type)
    {
        List<BuildingFranchise> franchises = null;
        // The cache is filled on first request and cleared by setup().
        if (s_kingdom_franchises.TryGetValue(kingdom_type, out franchises))
        {
            return franchises;
        }

        byte num_franchises = 4;
        franchises = new List<BuildingFranchise>(num_franchises);

        List<BuildingBase> buildings = get_buildings(kingdom_type);

        // start at 1 to skip the transition
        for (int i = 1; i < buildings.Count; ++i)
        {
            // The `as` cast turns any slot that is not a franchise into a null entry instead of
            // throwing.
            franchises.Add(buildings[i] as BuildingFranchise);
        }

        s_kingdom_franchises[kingdom_type] = franchises;

        return franchises;
    }


    /// <summary>
    /// Maps the franchise type to its kingdom and scans that kingdom's franchises; returns null
    /// when none matches.
    /// </summary>
    public static BuildingFranchise get_franchise(FranchiseType franchise_type)
    {
        KingdomType kingdom_type  = KingdomManager.get_kingdom_type(franchise_type);
        List<BuildingFranchise> franchises = get_franchises(kingdom_type);
        for (int i = 0; i < franchises.Count; ++i)
        {
            BuildingFranchise franchise = franchises[i];

            if (franchise == null) { continue; }

            if (franchise.FranchiseType == franchise_type)
            {
                return franchise;
            }
        }

        return null;
    }

    /// <summary>
    /// Parsing ignores case. Null, empty or unparsable text gives Invalid. Enum.Parse also accepts
    /// numeric text, so "3" becomes value 3 whether or not that value is named.
    /// </summary>
    public static FranchiseType get_franchise_type(string franchise_type_string)
    {
        if (String.IsNullOrEmpty(franchise_type_string)) { return FranchiseType.Invalid; }

        try
        {
            return (FranchiseType)Enum.Parse(typeof(FranchiseType), franchise_type_string, true);
        }
        catch(Exception)
        {
            // Intentionally empty
        }

        return FranchiseType.Invalid;
    }

    /// <summary>
    /// Returns the largest Level among the lineage's buildings of that type, or 0 when the
    /// arguments are Invalid or nothing matches.
    /// </summary>
    public static int get_highest_level(LineageType lineage_type, BuildingType building_type)
    {
        if (lineage_type == LineageType.Invalid || building_type == BuildingType.Invalid) { return 0; }

        int level = 0;
        
        List<BuildingBase> buildings = s_lineage_buildings[lineage_type];
        for (int i = 0; i < buildings.Count; ++i)
        {
            BuildingBase building = buildings[i];
            if (building.BuildingType == building_type)
            {
                level = Math.Max(level, building.Level);
            }
        }

        return level;
    }

    /// <summary>
    /// The first slot of a kingdom slice is its house slot; null is returned for an empty slice or
    /// when that slot holds no house.
    /// </summary>
    public static BuildingHouse get_house(KingdomType kingdom_type)
    {
        List<BuildingBase> buildings = get_buildings(kingdom_type);

        return buildings.is_null_or_empty() ? null : buildings[0] as BuildingHouse;
    }

    /// <summary>
    /// Follows KingdomManager's kingdom order for the lineage and leaves out kingdoms that have no
    /// house.
    /// </summary>
    public static List<BuildingHouse> get_houses(LineageType lineage_type)
    {
        List<KingdomType> kingdoms = KingdomManager.KINGDOMS[lineage_type];

        List<BuildingHouse> houses = new List<BuildingHouse>(kingdoms.Count);
        for (int i = 0; i < kingdoms.Count; ++i)
        {
            BuildingHouse house = get_house(kingdoms[i]);
            if (house != null)
            {
                houses.Add(house);
            }
        }

        return houses;
    }

    /// <summary>
    /// Adds up live franchise rates for one kingdom, skipping null entries.
    /// </summary>
    public static double get_income_per_second(KingdomType kingdom_type)
    {
        double income = 0;

        List<BuildingFranchise> franchises = get_franchises(kingdom_type);
        for (int i = 0; i < franchises.Count; ++i)
        {
            BuildingFranchise franchise = franchises[i];
            if (franchise != null)
            {
                income += franchise.IncomePerSecond;
            }

            // 1e308 sits just under double's maximum of about 1.8e308. Once the sum passes it, the
            // value is pinned and the loop stops before a further add can overflow to infinity.
            if (income > 1e308)
            {
                income = 1e308;
                break;
            }
        }

        return income;
    }

    /// <summary>
    /// Same summation and clamp as above, but using each franchise's rate without timed bonuses.
    /// </summary>
    public static double get_income_per_second_no_timed_bonus(KingdomType kingdom_type)
    {
        double income = 0;

        List<BuildingFranchise> franchises = get_franchises(kingdom_type);
        for (int i = 0; i < franchises.Count; ++i)
        {
            BuildingFranchise franchise = franchises[i];
            if (franchise != null)
            {
                income += franchise.IncomePerSecondNoTimedBonus;
            }

            if (income > 1e308)
            {
                income = 1e308;
                break;
            }
        }

        return income;
    }

    /// <summary>
    /// Adds rather than multiplies: the stored amount counts only above 1, and so does the timed
    /// coefficient. Base 10 with timed 7 gives 17; base 10 with timed 1 gives 10; base 1 with timed
    /// 7 gives 7; if neither is above 1 the result is 1.
    /// </summary>
    public static double get_income_multiplier(PlayerResourceType player_resource_type, double time = 0)
    {
        // A time of zero or less means now.
        if (time <= 0) { time = Main.CurrentTime; }

        double multiplier = 0;

        double multiplier_base = PlayerResourceManager.get_amount(player_resource_type);
        if (multiplier_base > 1) { multiplier += multiplier_base; }

        double multiplier_timed = get_timed_effect_coefficient(player_resource_type, time);
        if (multiplier_timed > 1)  { multiplier += multiplier_timed; }

        if (multiplier <= 0) { return 1; }

        return multiplier;
    }

    /// <summary>
    /// Returns the rate stored by the last Update of that lineage, or 0 for Invalid.
    /// </summary>
    public static double get_income_per_second(LineageType lineage_type)
    {
        if (lineage_type == LineageType.Invalid) { return 0; }

        return s_lineage_income_info[lineage_type].IncomePerSecond;
    }

    public static double get_income_per_second_no_timed_bonus(LineageType lineage_type)
    {
        if (lineage_type == LineageType.Invalid) { return 0; }
        
        return s_lineage_income_info[lineage_type].IncomePerSecondNoTimedBonus;
    }

    /// <summary>
    /// Among the effects active at the given time (TimeBegin ≤ time ≤ TimeEnd) it returns the one
    /// with the smallest SecondsRemaining; on a tie the earlier entry wins. SecondsRemaining is the
    /// effect's own property, not a value worked out from the time argument.
    /// </summary>
    public static TimedEffect get_next_timed_effect(PlayerResourceType player_resource_type, double time = 0)
    {
        List<TimedEffect> timed_effects = null;

        if (!s_timed_effects.TryGetValue(player_resource_type, out timed_effects)) { return null; }
        if (timed_effects.is_null_or_empty()) { return null; }

        if (time <= 0) { time = Main.CurrentTime; }

        TimedEffect next_expiring_effect = null;

        for (int i = 0; i < timed_effects.Count; ++i)
        {
            // value_or_default is used for element access, and null entries are then skipped.
            TimedEffect effect = timed_effects.value_or_default(i);

            if (effect == null) { continue; }
            if (time < effect.TimeBegin || time > effect.TimeEnd) { continue; }

            if (next_expiring_effect == null)
            {
                next_expiring_effect = effect;
                continue;
            }

            if (effect.SecondsRemaining < next_expiring_effect.SecondsRemaining)
            {
                next_expiring_effect = effect;
            }
        }

        return next_expiring_effect;
    }
    
    /// <summary>
    /// Counts every slot in the lineage, houses included.
    /// </summary>
    public static int get_num_buildings(LineageType lineage_type)
    {
        if (lineage_type == LineageType.Invalid) { return 0; }

        return s_lineage_buildings[lineage_type].Count;
    }

    /// <summary>
    /// Only franchises above level 0 count. The `as` cast drops houses, and the largest
    /// AffectingAdvisors count is returned.
    /// </summary>
    public static int get_max_affecting_advisors_count(LineageType lineage_type)
    {
        if (lineage_type == LineageType.Invalid) { return 0; }

        int max_count = 0;
        List<BuildingBase> buildings = s_lineage_buildings[lineage_type];
        for (int i = 0; i < buildings.Count; ++i)
        {
            BuildingFranchise franchise = buildings[i] as BuildingFranchise;
            if (franchise == null || franchise.Level <= 0) { continue; }

            if (franchise.AffectingAdvisors.Count > max_count)
            {
                max_count = franchise.AffectingAdvisors.Count;
            }
        }

        return max_count;
    }

    public static double get_max_income_per_second(LineageType lineage_type)
    {
        if (lineage_type == LineageType.Invalid) { return 0; }

        return s_lineage_income_info[lineage_type].MaxIncomePerSecond;
    }

    /// <summary>
    /// CurrencySoftA maps to Earth, B to Space and C to Jungle; any other resource type returns 0.
    /// </summary>
    public static double get_max_income_per_second(PlayerResourceType player_resource_type)
    {
        switch(player_resource_type)
        {
            case PlayerResourceType.CurrencySoftA: return get_max_income_per_second(LineageType.Earth);
            case PlayerResourceType.CurrencySoftB: return get_max_income_per_second(LineageType.Space);
            case PlayerResourceType.CurrencySoftC: return get_max_income_per_second(LineageType.Jungle);
        }

        return 0;
    }

    public static double get_max_income_per_second_no_timed_bonus(LineageType lineage_type)
    {
        if (lineage_type == LineageType.Invalid) { return 0; }
        
        return s_lineage_income_info[lineage_type].MaxIncomePerSecondNoTimedBonus;
    }

    /// <summary>
    /// Same currency-to-lineage mapping, returning the persisted maximum without timed bonuses.
    /// </summary>
    public static double get_max_income_per_second_no_timed_bonus(PlayerResourceType player_resource_type)
    {
        switch(player_resource_type)
        {
            case PlayerResourceType.CurrencySoftA: return get_max_income_per_second_no_timed_bonus(LineageType.Earth);
            case PlayerResourceType.CurrencySoftB: return get_max_income_per_second_no_timed_bonus(LineageType.Space);
            case PlayerResourceType.CurrencySoftC: return get_max_income_per_second_no_timed_bonus(LineageType.Jungle);
        }

        return 0;
    }

    /// <summary>
    /// Counts purchased franchises in the active lineage whose next upgrade is a milestone. Passing
    /// false counts milestones whose upgrade info is not yet valid, and passing true counts those
    /// that are.
    /// </summary>
    public static int get_num_milestones(bool is_valid)
    {
        int count = 0;

        List<BuildingBase> buildings = get_active_buildings();
        for (int i = 0; i < buildings.Count; ++i)
        {
            if (buildings[i].BuildingType != BuildingType.Franchise)
                continue;
            
            BuildingFranchise franchise = buildings[i] as BuildingFranchise;

            if (franchise == null || !franchise.IsPurchased)
                continue;

            BuildingBase.UpgradeInfo info = franchise.get_upgrade_info();

            if (info.IsMilestone && info.IsValid == is_valid)
            {
                count++;
            }
        }

        return count;
    }

    /// <summary>
    /// Returns the value recorded by the last qualifying first tick; it stays 0 until one happens.
    /// </summary>
    public static double get_offline_income(LineageType lineage_type)
    {
        if (lineage_type == LineageType.Invalid) { return 0; }

        return s_lineage_income_info[lineage_type].OfflineIncome;
    }

    /// <summary>
    /// Counts purchased buildings of the requested type in the lineage, skipping null slots.
    /// </summary>
    public static int get_purchased_count(LineageType lineage_type, BuildingType building_type)
    {
        if (lineage_type == LineageType.Invalid) { return 0; }

        int count = 0;
        for (int i = 0; i < s_lineage_buildings[lineage_type].Count; ++i)
        {
            BuildingBase building = s_lineage_buildings[lineage_type][i];

            if (building == null) { continue; }
            if (building.BuildingType != building_type) { continue; }
            if (building.IsPurchased) { count++; }
        }

        return count;
    }

    /// <summary>
    /// The count includes the kingdom's house slot as well as its franchises.
    /// </summary>
    public static int get_purchased_count(KingdomType kingdom_type)
    {
        List<BuildingBase> buildings = get_buildings(kingdom_type);

        int count = 0;
        for (int i = 0; i < buildings.Count; ++i)
        {
            BuildingBase building = buildings[i];

            if (building == null) { continue; }
            if (building.IsPurchased) { count++; }
        }

        return count;
    }

    /// <summary>
    /// Returns the sprite of the first category definition matching the enum, or an empty string
    /// when none does.
    /// </summary>
    public static string get_sprite(FranchiseCategory franchise_category)
    {
        FranchiseCategoryDefinition definition = MonoBehaviourSingletonTycoon<BuildingManager>.Data.m_definitions_franchise_category.Find(x => x.FranchiseCategory == franchise_category);

        return definition != null ? definition.SpriteName : string.Empty;
    }

    /// <summary>
    /// Searches only the definition groups of the franchise's own lineage and returns the first
    /// matching definition's sprite, or an empty string.
    /// </summary>
    public static string get_sprite(FranchiseType franchise_type)
    {
        LineageType lineage_type = KingdomManager.get_lineage_type(franchise_type);

        List<BuildingDefinitionLineageFranchise> franchise_lineage_definitions = MonoBehaviourSingletonTycoon<BuildingManager>.Data.m_definitions_franchise;
        for (int f = 0; f < franchise_lineage_definitions.Count; ++f)
        {
            BuildingDefinitionLineageFranchise definitions = franchise_lineage_definitions[f];
            if (definitions.LineageType != lineage_type) { continue; }

            List<BuildingDefinitionFranchise> franchise_definitions = definitions.Definitions;
            for (int fd = 0; fd < franchise_definitions.Count; ++fd)
            {
                BuildingDefinitionFranchise definition = franchise_definitions[fd];
                if (definition.FranchiseType != franchise_type) { continue; }

                return definition.SpriteName;
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// With no list for the resource type the result is 1. Otherwise bonuses above 1 are summed,
    /// whatever the variable name says. Active effects of 5 and 10 give 15; once the first ends the
    /// result is 10; with none active max(1, 0) gives 1.
    /// </summary>
    public static double get_timed_effect_coefficient(PlayerResourceType player_resource_type, double time = 0)
    {
        List<TimedEffect> multipliers = null;

        if (!s_timed_effects.TryGetValue(player_resource_type, out multipliers)) { return 1; }

        double highest_multiplier = 0;

        if (time <= 0) { time = Main.CurrentTime; }

        for (int i = 0; i < multipliers.Count; ++i)
        {
            TimedEffect multiplier = multipliers.value_or_default(i);

            if (multiplier == null) { continue; }

            // get_bonus is asked for a base of 1 at the given time, and returns 1 or less when the
            // effect adds nothing then.
            double bonus = multiplier.get_bonus(1, time);
            if (bonus <= 1) { continue; }

            highest_multiplier = highest_multiplier + bonus;
        }

        return GameHelperTycoon.max<double>(1, highest_multiplier);
    }
    
    /// <summary>
    /// Returns the stored list itself, so changes by the caller change the stored effects. When
    /// nothing is stored, a new empty list is returned and not kept.
    /// </summary>
    public static List<TimedEffect> get_timed_effects(PlayerResourceType player_resource_type)
    {
        List<TimedEffect> multipliers = null;

        if (s_timed_effects.TryGetValue(player_resource_type, out multipliers))
        {
            return multipliers;
        }

        return new List<TimedEffect>();
    }
    
    /// <summary>
    /// Returns the first unpurchased building of the type in the active lineage's slot order, or
    /// null.
    /// </summary>
    public static BuildingBase get_unpurchased_building(BuildingType building_type)
    {
        List<BuildingBase> buildings = get_active_buildings();
        for (int i = 0; i < buildings.Count; ++i)
        {
            if (buildings[i].BuildingType != building_type)
                continue;
            
            if (buildings[i] != null && !buildings[i].IsPurchased)
            {
                return buildings[i];
            }
        }
        return null;
    }

    /// <summary>
    /// True when any effect for the type ends in the window from now to now + duration, as judged
    /// by the within extension. An effect ending in 24 seconds is expiring for a duration of 50.
    /// </summary>
    public static bool is_timed_multiplier_expiring(PlayerResourceType resource_type, double duration)
    {
        double max_time = Main.CurrentTime + duration;
        List<TimedEffect> multipliers;

        if (s_timed_effects.TryGetValue(resource_type, out multipliers))
        {
            for (int i = 0; i < multipliers.Count; ++i)
            {
                if (multipliers[i].TimeEnd.within(Main.CurrentTime, max_time))
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Restores the levels recorded by clear_buildings for the active lineage, but only when some
    /// are recorded and the premium price is paid first.
    /// </summary>
    public static void rebuild_buildings()
    {
        List<BuildingBase> buildings = s_lineage_buildings[KingdomManager.ActiveLineage];
        List<int> previous_levels = s_previous_levels[KingdomManager.ActiveLineage];

        // No recorded levels means there was no clear to undo, so nothing is charged.
        if (previous_levels.is_null_or_empty())
        {
            return;
        }

        PlayerResourceDelta cost = PlayerManager.PremiumPrestigePrice;

        // When the payment fails the recorded levels stay, so the rebuild can be tried again
        // later.
        if (!PlayerResourceManager.remove_amount(cost, PlayerResourceSource.PrestigeRebuild))
        {
            return;
        }
        
        for (int i = 0; i < buildings.Count; ++i)
        {
            // Slots whose recorded level is 0 were empty or unpurchased at clear time, so they
            // stay cleared.
            if (buildings[i] == null || previous_levels[i] == 0) { continue; }

            buildings[i].rebuild(previous_levels[i]);
        }

        // Emptying the list allows only one paid rebuild per clear.
        previous_levels.Clear();
        
        if (on_rebuild_event != null) { on_rebuild_event(cost); }
    }

#endregion


#region DEBUG

    /// <summary>
    /// Walks purchased franchises from the last slot down to slot 1 and pushes each to a milestone
    /// tier with a forced upgrade. The tier carries from one building to the next: starting at 0
    /// with a building at tier 2 and five tiers, it becomes 1, then max(1, 3) = 3, then min(3, 4) =
    /// 3.
    /// </summary>
    [Conditional("DEBUG"), Conditional("UNITY_EDITOR")]
    public static void debug_next_milestone_tier()
    {
        List<BuildingBase> buildings = get_active_buildings();
        int highest_tier = 0;
        
        for (int i = buildings.Count - 1; i > 0; --i)
        {
            if (buildings[i] == null ||
                buildings[i].BuildingType != BuildingType.Franchise ||
                !buildings[i].IsPurchased) { continue; }

            highest_tier++;
            highest_tier = Mathf.Max(highest_tier, buildings[i].Tier + 1);
            highest_tier = Mathf.Min(highest_tier, buildings[i].DefinitionBase.TiersBase.Length - 1);

            // The level count is the target tier's level minus the building's current level, and
            // it is passed with the forcing flag to get_upgrade_info.
            int level = buildings[i].DefinitionBase.TiersBase[highest_tier].Level - buildings[i].Level;
            BuildingBase.UpgradeInfo info = buildings[i].get_upgrade_info(level, true);
            buildings[i].upgrade(info);
        }
    }
    
    /// <summary>
    /// Performs the franchise lookup, which also fills the kingdom caches, then forces one Update
    /// pass on the singleton.
    /// </summary>
    [Conditional("DEBUG"), Conditional("UNITY_EDITOR")]
    public static void debug_set_level(FranchiseType franchise_type, int level)
    {
        get_franchise(franchise_type);

        MonoBehaviourSingletonTycoon<BuildingManager>.Data.Update();
    }

    /// <summary>
    /// Returns early for Invalid or when slot 1 holds no franchise; otherwise every slot of the
    /// lineage is ticked with time 0.
    /// </summary>
    [Conditional("DEBUG"), Conditional("UNITY_EDITOR")]
    public static void debug_set_max_affecting_advisors_count(LineageType lineage_type, int value)
    {
        if (lineage_type == LineageType.Invalid) { return; }
        List<BuildingBase> buildings = s_lineage_buildings[lineage_type];

        BuildingFranchise building = buildings[1] as BuildingFranchise;
        if (building == null) { return; }

        for (int i = 0; i < buildings.Count; ++i)
        {
            buildings[i].tick(0);
        }
    }

    /// <summary>
    /// Writes the persisted maximum straight through IncomeInfo, so the value survives sessions
    /// until a higher rate replaces it.
    /// </summary>
    [Conditional("DEBUG"), Conditional("UNITY_EDITOR")]
    public static void debug_set_max_income_per_second_no_timed_bonus(LineageType lineage_type, double value)
    {
        if (lineage_type == LineageType.Invalid) { return; }
        
        s_lineage_income_info[lineage_type].MaxIncomePerSecondNoTimedBonus = value;
    }

    /// <summary>
    /// Writes into IncomePerSecondNoTimedBonus; for the active lineage the next Update resets that
    /// value and computes it again.
    /// </summary>
    [Conditional("UNITY_EDITOR"), Conditional("DEBUG")]
    public static void debug_set_current_income_per_second(LineageType lineage_type, double value)
    {
        if (lineage_type == LineageType.Invalid) { return; }
        
        s_lineage_income_info[lineage_type].IncomePerSecondNoTimedBonus = value;
    }

    /// <summary>
    /// Returns early for Invalid or when slot 1 of the lineage holds no franchise.
    /// </summary>
    [Conditional("UNITY_EDITOR"), Conditional("DEBUG")]
    public static void debug_set_highest_level_franchise(LineageType lineage_type, int level)
    {
        if (lineage_type == LineageType.Invalid) { return; }
        List<BuildingBase> buildings = s_lineage_buildings[lineage_type];

        BuildingFranchise building = buildings[1] as BuildingFranchise;
        if (building == null) { return; }
    }

    /// <summary>
    /// Buys every unpurchased building in the active lineage with a forced one-level upgrade;
    /// BuildingType.Invalid means all types, any other value limits it to that type.
    /// </summary>
    [Conditional("UNITY_EDITOR"), Conditional("DEBUG")]
    public static void debug_unlock_all(BuildingType building_type = BuildingType.Invalid)
    {
        List<BuildingBase> buildings = get_active_buildings();
        for (int i = 0; i < buildings.Count; ++i)
        {
            BuildingBase building = buildings[i];
            if (building == null || building.IsPurchased) { continue; }

            if (building_type != BuildingType.Invalid && building.BuildingType != building_type) { continue; }

            BuildingBase.UpgradeInfo upgrade_info = building.get_upgrade_info(1, true);
            building.upgrade(upgrade_info);
        }
    }

    /// <summary>
    /// Resets the shared tick key and runs Update once. In this class that key is otherwise read
    /// only by IncomeInfo's constructor.
    /// </summary>
    [Conditional("UNITY_EDITOR"), Conditional("DEBUG")]
    public static void debug_update()
    {
        SaveSystem.set_double(SAVE_KEY_PREVIOUS_TICK_TIME, 0);

        MonoBehaviourSingletonTycoon<BuildingManager>.Data.Update();
    }

#endregion


#region Private

    /// <summary>
    /// Marks the asset database dirty, then orders categories by enum and franchise groups by
    /// lineage. It copies any definition filed in another group but belonging to this group's
    /// lineage into this group, then strips each group of other-lineage and "DELETE_ME" entries and
    /// sorts it by franchise or kingdom type.
    /// </summary>
    public override void editor_validate()
    {
        GameHelperTycoon.set_asset_database_dirty();

        m_definitions_franchise_category.ForEach(x => { return; });
        m_definitions_franchise_category.Sort((x, y) =>
        {
            return x.FranchiseCategory.CompareTo(y.FranchiseCategory);
        });

        m_definitions_franchise.Sort((x, y) =>
        {
            return x.LineageType.CompareTo(y.LineageType);
        });

        // Copying comes before removal, so a misplaced entry is moved rather than lost. A Space
        // definition sitting in the Earth group is first appended to the Space group and is then
        // removed from Earth.
        for (int i = 0; i < m_definitions_franchise.Count; ++i)
        {
            for (int j = 0; j < m_definitions_franchise.Count; ++j)
            {
                if (m_definitions_franchise[i] != m_definitions_franchise[j]) 
                {
                    // aggregate definitions -- done for organizational/reability purposes (reduce (1) having to muck around foldouts before making edits and (2) the mess of #lifes and extra lists it creates -- just makes things cleaner in the inspector)
                    m_definitions_franchise[i].Definitions.AddRange(m_definitions_franchise[j].Definitions.FindAll(x => x.LineageType == m_definitions_franchise[i].LineageType));
                }
            }
        }

        for (int i = 0; i < m_definitions_house.Count; ++i)
        {
            for (int j = 0; j < m_definitions_house.Count; ++j)
            {
                if (m_definitions_house[i] != m_definitions_house[j]) 
                {
                    // aggregate definitions -- done for organizational/reability purposes (reduce (1) having to muck around foldouts before making edits and (2) the mess of #lifes and extra lists it creates -- just makes things cleaner in the inspector)
                    m_definitions_house[i].Definitions.AddRange(m_definitions_house[j].Definitions.FindAll(x => x.LineageType == m_definitions_house[i].LineageType));
                }
            }
        }
        
        for (int i = 0; i < m_definitions_franchise.Count; ++i)
        {
            // Removal uses each group's own lineage, so only the copies that belong in the group
            // survive.
            m_definitions_franchise[i].Definitions.RemoveAll(x => (x.LineageType != m_definitions_franchise[i].LineageType || x.UniqueID == "DELETE_ME"));
            m_definitions_franchise[i].Definitions.Sort((x, y) =>
            {
                return x.FranchiseType.CompareTo(y.FranchiseType);
            });
        }
        
        for (int i = 0; i < m_definitions_house.Count; ++i)
        {
            m_definitions_house[i].Definitions.RemoveAll(x => (x.LineageType != m_definitions_house[i].LineageType || x.UniqueID == "DELETE_ME"));
            m_definitions_house[i].Definitions.Sort((x, y) =>
            {
                return x.KingdomType.CompareTo(y.KingdomType);
            });

        }
    }

    /// <summary>
    /// Flattens all franchise groups into one new list, in group order.
    /// </summary>
    public List<BuildingDefinitionFranchise> editor_fetch_all_definitions_franchise()
    {
        List<BuildingDefinitionFranchise> all_definitions = new List<BuildingDefinitionFranchise>(25 /* franchises per lineage */ * 4 /* 4 lineages */);

        for (int i = 0; i < m_definitions_franchise.Count; ++i)
        {
            all_definitions.AddRange(m_definitions_franchise[i].Definitions);
        }

        return all_definitions;
    }

    /// <summary>
    /// Removing the handlers first makes repeated calls leave exactly one subscription for each
    /// event.
    /// </summary>
    private static void add_listeners()
    {
        remove_listeners();
        
        KingdomManager.on_lineage_changed_event += on_lineage_changed_listener;
        Main.on_game_pause_event += on_game_paused_listener;
    }

    private static void remove_listeners()
    {
        KingdomManager.on_lineage_changed_event -= on_lineage_changed_listener;
        Main.on_game_pause_event -= on_game_paused_listener;
    }

    /// <summary>
    /// Returns the live slotted list of the active lineage, not a copy.
    /// </summary>
    private static List<BuildingBase> get_active_buildings()
    {
         return s_lineage_buildings[KingdomManager.ActiveLineage];
    }

    /// <summary>
    /// Sends the offline-income event only when every gate passes: a non-null info still on its
    /// first tick, at least 90 seconds since TimePaused, and, if an event was already sent, at
    /// least 90 seconds since that one. Paused at 1000, an Update at 1050 sends nothing; at 1100 it
    /// records the income and raises the event.
    /// </summary>
    private static void process_first_tick(IncomeInfo income_info, double income, double time_delta)
    {
        if (income_info == null || !income_info.IsFirstTick)    { return; }

        // After clear() TimePaused is 0, so on a fresh start this gap is large and this gate
        // passes.
        if (Main.CurrentTime - income_info.TimePaused < SECONDS_THRESHOLD) { return; }

        if (income_info.TimeEventSent > 0 &&
            Main.CurrentTime - income_info.TimeEventSent < SECONDS_THRESHOLD)
        {
            return;
        }

        income_info.OfflineIncome = income;
        income_info.TimeEventSent = Main.CurrentTime;

        if (on_offline_income_event != null)
        {
            on_offline_income_event(income_info.LineageType, income_info.OfflineIncome, time_delta);
        }
    }

    /// <summary>
    /// Runs the matching overload for each franchise group and then each house group, in list
    /// order.
    /// </summary>
    private static void setup_definitions()
    {
        List<BuildingDefinitionLineageFranchise> franchise_definitions = MonoBehaviourSingletonTycoon<BuildingManager>.Data.m_definitions_franchise;
        for (int i = 0; i < franchise_definitions.Count; ++i)
        {
            BuildingDefinitionLineageFranchise definition = franchise_definitions[i];

            setup_definitions(definition.Definitions, definition.LineageType);
        }
       
        List<BuildingDefinitionLineageHouse> house_definitions = MonoBehaviourSingletonTycoon<BuildingManager>.Data.m_definitions_house;
        for (int k = 0; k < house_definitions.Count; ++k)
        {
            BuildingDefinitionLineageHouse definition = house_definitions[k];

            setup_definitions(definition.Definitions, definition.LineageType);
        }
    }

    /// <summary>
    /// Chains incomes in weight order: the first definition gets the AB base income, and each later
    /// one gets coefficient × its MaturationBase × (previous income / previous MaturationBase).
    /// With base 1, coefficient 2 and maturations 1, 3, 6 the incomes are 1, 6, then 2 × 6 × (6 /
    /// 3) = 24.
    /// </summary>
    private static void setup_definitions(List<BuildingDefinitionFranchise> definitions, LineageType lineage_type)
    {
        if (DebugManager.IsReleaseBuild)
        {
            // Release builds drop definitions tagged with the Invalid lineage, before sorting,
            // from the serialized list itself.
            definitions.RemoveAll(x => x.LineageType == LineageType.Invalid);
        }

        // With no definitions left there is no base entry to seed the chain.
        if (definitions.Count == 0) { return; }
        
        SortingHelper.sort(definitions, SortType.Weight, isAscending: true);

        // The base will always be the first id.
        double new_income = GameHelperTycoon.get_float(ABVariables.GAME_BALANCE_FRANCHISE_INCOME_BASE, lineage_type);
        // Sets up index 0 with the base income, which every later income is derived from.
        definitions[0].setup(0, new_income);

        for (int i = 1; i < definitions.Count; ++i)
        {
            double coefficient = GameHelperTycoon.get_float(ABVariables.GAME_BALANCE_FRANCHISE_INCOME_COEFFICIENT, lineage_type);

            new_income = coefficient * definitions[i].MaturationBase * (new_income / definitions[i - 1].MaturationBase);

            definitions[i].setup(i, new_income);
        }
    }

    /// <summary>
    /// Gives the i-th weight-sorted house the i-th cost from a '|'-separated AB string. It stops at
    /// the first missing or unparsable entry, so "0|1000|x" sets costs 0 and 1000 and leaves the
    /// third house and any later ones unset.
    /// </summary>
    private static void setup_definitions(List<BuildingDefinitionHouse> definitions, LineageType lineage_type)
    {
        if (DebugManager.IsReleaseBuild)
        {
            definitions.RemoveAll(x => x.LineageType == LineageType.Invalid);
        }

        SortingHelper.sort(definitions, SortType.Weight, isAscending: true);

        ABVariableString ab_costs = GameHelperTycoon.get_abv_string(ABVariables.GAME_BALANCE_HOUSE_COSTS, lineage_type);

        string[] costs = ab_costs.Value.Split('|');
        
        for (int i = 0; i < definitions.Count; ++i)
        {
            if (!costs.is_index_valid(i)) { break; }

            double value = 0;
            // double.TryParse reads the text using the current culture's number format.
            if (!double.TryParse(costs[i], out value)) { break; }

            definitions[i].setup(value);
        }
    }
    
    [Conditional("DEBUG"), Conditional("UNITY_EDITOR")]
    private static void debug_validate_franchise_income(BuildingFranchise franchise)
    {
        // A previous-tick income of zero or less gives no baseline to compare against.
        if (franchise.PreviousTickIncomePerSecond <= 0) { return; }

        string direction = null;
        if (franchise.IncomePerSecondNoTimedBonus > franchise.PreviousTickIncomePerSecond)
        {
            direction = "UP";
        }
        else if (franchise.IncomePerSecondNoTimedBonus < franchise.PreviousTickIncomePerSecond)
        {
            direction = "DOWN";
        }
        else
        {
            return;
        }
    }

    [Conditional("UNITY_EDITOR"), Conditional("DEBUG")]
    private static void debug_validate_lineage_income(IncomeInfo income_info)
    {
        // Same baseline rule as above, applied at lineage level to the persisted previous-tick
        // rate.
        if (income_info.PreviousTickIncomePerSecond <= 0) { return; }

        string direction = null;
        if (income_info.IncomePerSecondNoTimedBonus > income_info.PreviousTickIncomePerSecond)
        {
            direction = "UP";
        }
        else if (income_info.IncomePerSecondNoTimedBonus < income_info.PreviousTickIncomePerSecond)
        {
            direction = "DOWN";
        }
        else
        {
            return;
        }
    }

    /// <summary>
    /// Marks every lineage, not only the active one, as on its first tick and stamps the pause
    /// time, so the next Update of whichever lineage is active can report offline income.
    /// </summary>
    private static void on_game_paused_listener()
    {
        for (int i = 1; i < EnumList.LINEAGE_TYPE.Length; ++i)
        {
            LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
            IncomeInfo info = s_lineage_income_info[lineage_type];

            info.IsFirstTick = true;
            info.TimePaused = Main.CurrentTime;
        }
    }

    /// <summary>
    /// Only the lineage being left is marked; a previous value of Invalid has no IncomeInfo and is
    /// ignored.
    /// </summary>
    private static void on_lineage_changed_listener(LineageType previous_lineage_type, LineageType new_lineage_type)
    {
        if (previous_lineage_type == LineageType.Invalid) { return; }

        IncomeInfo info = s_lineage_income_info[previous_lineage_type];

        info.IsFirstTick = true;
        info.TimePaused = Main.CurrentTime;
    }

    /// <summary>
    /// Ticks the active lineage once per frame. It is skipped while paused, before the game is
    /// initialized, or while a prestige is running, and in those cases no tick time is saved.
    /// </summary>
    private void Update()
    {
        if (s_lineage_buildings     == null ||
            s_lineage_income_info   == null ||
            Main.IsPaused ||
            !Main.IsGameInitialized ||
            PlayerManager.IsPrestigeOccurring)
        {
            return;
        }

        LineageType lineage_type            = KingdomManager.ActiveLineage;
        IncomeInfo info                     = s_lineage_income_info[lineage_type];
        PlayerResourceType resource_type    = KingdomManager.CURRENCY_SOFT[lineage_type];
        List<BuildingBase> buildings        = s_lineage_buildings[lineage_type];
        int building_count                  = buildings.Count;

        double money = 0;

        double true_current_time = Main.CurrentTime;
        // When the time-cheater flag is set, the earlier of device time and game time is used, so
        // the clock cannot be pushed ahead to earn more.
        if (Main.IsTimeCheater)
        {
            true_current_time = Math.Min(Main.CurrentTimeDevice, Main.CurrentTime);
        }
        // Clamped at zero so a tick time ahead of now never gives a negative gap.
        double seconds_since_last_tick  = Math.Max(0d, true_current_time - info.PreviousTickTime);
        List<double> tick_segments      = new List<double>();

        double timeEnd = ProfitBoostManager.get_time_end(lineage_type);
        // The profit boost's end becomes a boundary only if it fell between the previous tick and
        // now.
        if (timeEnd < true_current_time && timeEnd > info.PreviousTickTime)
        {
            tick_segments.Add(timeEnd - TIMED_EFFECT_ERROR_MARGIN);
        }

        // Timed effects are read for the active income-multiplier type; each end time inside the
        // same window adds a boundary.
        List<TimedEffect> effects = get_timed_effects(KingdomManager.ActiveIncomeMultipler);
        for (int i = 0, length = effects.Count; i < length; ++i)
        {
            TimedEffect effect = effects[i];

            if (effect.TimeEnd < true_current_time && effect.TimeEnd > info.PreviousTickTime)
            {
                tick_segments.Add(effect.TimeEnd - TIMED_EFFECT_ERROR_MARGIN);
            }
        }

        // The last boundary is always now. Boundaries stay in the order added: profit boost first,
        // then effects in list order.
        tick_segments.Add(true_current_time);

        // @optimization We are already iterating over BuildingManager.s_lineage_buildings, we do not need to call a function to do it again, it's faster to iterate in place here
        info.IncomePerSecond            = 0;
        info.IncomePerSecondNoAdvisors  = 0;
        info.IncomePerSecondNoTimedBonus  = 0;
        // Each purchased building is ticked at every boundary in turn, and the tick's return value
        // is added to money. Rates are reset first so only this tick's franchise rates are summed.
        for (int i = 0; i < building_count; ++i)
        {
            BuildingBase building = buildings[i];

            if (building == null || !building.IsPurchased) { continue; }
            
            int count = tick_segments.Count;
            int final_tick = count - 1;

            for (int t = 0; t < count; ++t)
            {
                double seconds = tick_segments[t];

                money += building.tick(seconds);

                // Every boundary except the last marks the building dirty, so its next tick
                // recomputes under the effects in force at the later time.
                if (t != final_tick)
                {
                    building.set_dirty();
                }
            }

            // Houses add their tick earnings to money but are left out of the lineage's income
            // rates.
            if (building.BuildingType != BuildingType.Franchise) { continue; }
            
            BuildingFranchise franchise = building as BuildingFranchise;

            if (franchise == null) { continue; }

            info.IncomePerSecond += franchise.IncomePerSecond;
            info.IncomePerSecondNoAdvisors += franchise.IncomePerSecondNoAdvisors;
            info.IncomePerSecondNoTimedBonus += franchise.IncomePerSecondNoTimedBonus;

            // The previous-tick snapshot is saved only when the franchise flags it as dirty.
            if (franchise.IsPreviousDirty)
                franchise.save_previous_tick();
        }

        // On the first tick any positive gap earns the VIP offline bonus; otherwise the gap must
        // be over 90 seconds. Money 1000 with coefficient 0.5 after 120 seconds becomes 1500.
        double seconds_threshold = info.IsFirstTick ? 0 : SECONDS_THRESHOLD;
        if (seconds_since_last_tick > seconds_threshold &&
            money < 1e308)
        {
            // The money < 1e308 check stops the bonus from being applied to an amount that is
            // already at the cap.
            money += money * VIPManager.CoefficientOfflineIncome;
        }

        // Money and all three rates are pinned at 1e308 to keep them finite.
        money = Math.Min(1e308, money);
        info.IncomePerSecond = Math.Min(info.IncomePerSecond, 1e308);
        info.IncomePerSecondNoAdvisors  = Math.Min(info.IncomePerSecondNoAdvisors, 1e308);
        info.IncomePerSecondNoTimedBonus  = Math.Min(info.IncomePerSecondNoTimedBonus, 1e308);

        // Goes through the forward-only setter.
        info.PreviousTickTime = true_current_time;

        // First-tick rates never set a new maximum.
        if (info.IncomePerSecond > info.MaxIncomePerSecond && !info.IsFirstTick)
        {
            info.MaxIncomePerSecond = info.IncomePerSecond;
        }

        if (info.IncomePerSecondNoTimedBonus > info.MaxIncomePerSecondNoTimedBonus && !info.IsFirstTick)
        {
            info.MaxIncomePerSecondNoTimedBonus = info.IncomePerSecondNoTimedBonus;
        }

        // Check for overflow
        if (!PlayerResourceManager.is_amount_maxed(resource_type))
        {
            // Nothing is credited once the currency is maxed, and the balance and rate snapshots
            // are then left as they were.
            PlayerResourceManager.add_amount(resource_type, money, PlayerResourceSource.Franchise);

            info.PreviousTickBalance            = PlayerResourceManager.get_amount(resource_type);
            info.PreviousTickIncomePerSecond    = info.IncomePerSecondNoTimedBonus;
        }

        // Runs the offline-income check with this tick's money and the gap, while IsFirstTick is
        // still true.
        if (info.IsFirstTick)
        {
            process_first_tick(info, money, seconds_since_last_tick);
        }

        // Cleared after every run, so only one tick per pause or switch takes the first-tick path.
        info.IsFirstTick = false;
    }

#endregion

#region UNIT_TEST

    /// <summary>
    /// Writes the active lineage's IncomeInfo and checks that the static property reads the same
    /// value back.
    /// </summary>
    private static bool unit_test_IncomePerSecond()
    {
        IncomeInfo info = s_lineage_income_info[KingdomManager.ActiveLineage];

        info.IncomePerSecond = 0;
        Unit.test(IncomePerSecond == 0);

        info.IncomePerSecond = 1;
        Unit.test(IncomePerSecond == (1));

        return true;
    }

    /// <summary>
    /// Same check for the rate without advisors: the static property mirrors the active lineage's
    /// field.
    /// </summary>
    private static bool unit_test_IncomePerSecondNoAdvisors()
    {
        IncomeInfo info = s_lineage_income_info[KingdomManager.ActiveLineage];

        info.IncomePerSecondNoAdvisors = 0;
        Unit.test(IncomePerSecondNoAdvisors == 0);

        info.IncomePerSecondNoAdvisors = 2;
        Unit.test(IncomePerSecondNoAdvisors == (2));

        return true;
    }

    /// <summary>
    /// Same check for the rate without timed bonus.
    /// </summary>
    private static bool unit_test_IncomePerSecondNoTimedBonus()
    {
        IncomeInfo info = s_lineage_income_info[KingdomManager.ActiveLineage];
        
        info.IncomePerSecondNoTimedBonus = 0;
        Unit.test(IncomePerSecondNoTimedBonus == 0);

        info.IncomePerSecondNoTimedBonus = 3;
        Unit.test(IncomePerSecondNoTimedBonus == (3));
        
        return true;
    }

    /// <summary>
    /// Assumes no saved flag, so the default reads true. Assigning true changes nothing, and
    /// assigning false is persisted and read back.
    /// </summary>
    private static bool unit_test_IsTutorialClearBuildings()
    {
        Unit.test(IsTutorialClearBuildings);

        IsTutorialClearBuildings = true;
        Unit.test(IsTutorialClearBuildings);

        IsTutorialClearBuildings = false;
        Unit.test(!IsTutorialClearBuildings);

        return true;
    }

    /// <summary>
    /// The value goes through SaveSystem and is read back through the static property.
    /// </summary>
    private static bool unit_test_MaxIncomePerSecond()
    {
        IncomeInfo info = s_lineage_income_info[KingdomManager.ActiveLineage];

        info.MaxIncomePerSecond = 0;
        Unit.test(MaxIncomePerSecond == 0);

        info.MaxIncomePerSecond = 4;
        Unit.test(MaxIncomePerSecond == (4));

        return true;
    }

    private static bool unit_test_MaxIncomePerSecondNoTimedBonus()
    {
        IncomeInfo info = s_lineage_income_info[KingdomManager.ActiveLineage];

        info.MaxIncomePerSecondNoTimedBonus = 0;
        Unit.test(MaxIncomePerSecondNoTimedBonus == 0);

        info.MaxIncomePerSecondNoTimedBonus = 4;
        Unit.test(MaxIncomePerSecondNoTimedBonus == (4));

        return true;
    }

    /// <summary>
    /// Reruns setup() and checks that every non-Invalid lineage has an IncomeInfo and a non-empty
    /// building list. With no Earth prestige the tutorial key, read with default false, must read
    /// false.
    /// </summary>
    private static bool unit_test_setup()
    {
        setup();

        for (int i = 1; i < EnumList.LINEAGE_TYPE.Length; ++i)
        {
            LineageType lineage_type = EnumList.LINEAGE_TYPE[i];

            Unit.test(s_lineage_income_info[lineage_type] != null);
            Unit.test(!s_lineage_buildings[lineage_type].is_null_or_empty());
        }

        Unit.test(Statistics.get_num_prestiges(LineageType.Earth) == 0);
        Unit.test(!SaveSystem.get_bool(SAVE_KEY_TUTORIAL_CLEAR_BUILDINGS, false));

        return true;
    }

    /// <summary>
    /// A null effect adds nothing. One real effect creates one list with one entry that keeps its
    /// multiplier 11 and 222 seconds. The effect and the dictionary are reset afterwards.
    /// </summary>
    private static bool unit_test_add_timed_effect_coefficient()
    {
        s_timed_effects.Clear();

        Unit.test(s_timed_effects.Count == 0);

        add_timed_effect_coefficient(PlayerResourceType.IncomeMultiplierA, null);
        Unit.test(s_timed_effects.Count == 0);

        TimedEffect timed_effect = new TimedEffect("UNIT_TEST", 11);
        timed_effect.add_time(222);

        add_timed_effect_coefficient(PlayerResourceType.IncomeMultiplierA, timed_effect);
        Unit.test(s_timed_effects.Count == 1);

        List<TimedEffect> effect_list = s_timed_effects[PlayerResourceType.IncomeMultiplierA];
        Unit.test(effect_list.Count == 1);

        timed_effect = effect_list[0];
        Unit.test(timed_effect.Multiplier == 11);
        Unit.test(timed_effect.SecondsRemaining == 222);

        timed_effect.clear();
        s_timed_effects.Clear();

        return true;
    }

    /// <summary>
    /// Checks can_upgrade_anything before and after granting the cost of one franchise upgrade in
    /// the active currency.
    /// </summary>
    private static bool unit_test_can_upgrade_anything()
    {
        Unit.test(can_upgrade_anything() == false);

        BuildingFranchise franchise = get_franchise(FranchiseType.FireworkFoundry);
        Unit.test(can_upgrade_anything());

        Unit.test(can_upgrade_anything() == false);

        BuildingBase.UpgradeInfo info = franchise.get_upgrade_info(UpgradeMode.One);
        PlayerResourceManager.add_amount(info.Cost, PlayerResourceSource.UnitTest);

        Unit.test(can_upgrade_anything());

        return true;
    }

    /// <summary>
    /// Gilded upgrades stay unavailable with soft currency alone and become available once 1000
    /// gold-empire currency is granted.
    /// </summary>
    private static bool unit_test_can_upgrade_anything_gilded()
    {
        Unit.test(can_upgrade_anything_gilded() == false);
        Unit.test(can_upgrade_anything_gilded() == false);

        PlayerResourceManager.add_amount(KingdomManager.ActiveCurrencySoft, 1000, PlayerResourceSource.UnitTest);
        Unit.test(can_upgrade_anything_gilded() == false);

        PlayerResourceManager.add_amount(PlayerResourceType.CurrencyGoldEmpire, 1000, PlayerResourceSource.UnitTest);
        Unit.test(can_upgrade_anything_gilded());
        
        return true;
    }    

    /// <summary>
    /// After clear_buildings, each lineage is expected to have slot 0 purchased, slots 1–4 kept by
    /// the tutorial rule, and slots from 5 onward cleared.
    /// </summary>
    private static bool unit_test_clear_buildings()
    {
        for (int i = 1; i < EnumList.LINEAGE_TYPE.Length; ++i)
        {
            LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
            List<BuildingBase> buildings = s_lineage_buildings[lineage_type];

            Unit.test(!buildings.is_null_or_empty());

            clear_buildings(lineage_type);

            Unit.test(buildings[0].IsPurchased);

            for (int bi = 0; bi < buildings.Count; ++bi)
            {
                bool result = (bi > 4 && bi < buildings.Count);
                Unit.test(buildings[bi].IsPurchased != result);
            }
        }

        Unit.test(s_previous_levels.is_null_or_empty() == false);

        return true;
    }

    /// <summary>
    /// Four calls to clear_next_building empty Earth slots 1 to 4 in order and end the tutorial.
    /// </summary>
    private static bool unit_test_clear_next_building()
    {
        List<BuildingBase> buildings = s_lineage_buildings[LineageType.Earth];
        Unit.test(!buildings.is_null_or_empty());

        for (int i = 1; i <= 4; ++i)
        {
            clear_next_building();
            Unit.test(buildings[i].IsPurchased == false);
        }

        Unit.test(!IsTutorialClearBuildings);

        return true;
    }

    /// <summary>
    /// create_starter_buildings must leave slot 0 purchased in every lineage.
    /// </summary>
    private static bool unit_test_create_starter_buildings()
    {
        for (int i = 1; i < EnumList.LINEAGE_TYPE.Length; ++i)
        {
            LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
            List<BuildingBase> buildings = s_lineage_buildings[lineage_type];

            Unit.test(!buildings.is_null_or_empty());

            create_starter_buildings(lineage_type);

            Unit.test(buildings[0].IsPurchased);
        }

        return true;
    }

    /// <summary>
    /// With no money no house is affordable; after granting 1e200 of the lineage's currency one
    /// must be. The kingdom overload is checked against the same excluded kingdom list it uses.
    /// </summary>
    private static bool unit_test_get_affordable_house()
    {
        Unit.test(get_affordable_house(LineageType.Invalid, 0) == null);

        for (int i = 1; i < EnumList.LINEAGE_TYPE.Length; ++i)
        {
            LineageType lineage_type = EnumList.LINEAGE_TYPE[i];

            Unit.test(get_affordable_house(lineage_type, 0) == null);
            PlayerResourceManager.add_amount(KingdomManager.CURRENCY_SOFT[lineage_type], 1e200, PlayerResourceSource.UnitTest);
            Unit.test(get_affordable_house(lineage_type, 0) != null);
        }

        Unit.test(get_affordable_house(KingdomType.Invalid) == null);
        Unit.test(get_affordable_house(KingdomType.ComingSoon) == null);

        for (int i = 0; i < EnumList.KINGDOM_TYPE.Length; ++i)
        {
            KingdomType kingdom_type = EnumList.KINGDOM_TYPE[i];
            switch(kingdom_type)
            {
                case KingdomType.Invalid:
                case KingdomType.DustValley:
                case KingdomType.SkyForceOne:
                case KingdomType.RioDeBonobo:
                case KingdomType.ComingSoon:
                    Unit.test(get_affordable_house(kingdom_type) == null);
                    break;
                default:
                    Unit.test(get_affordable_house(kingdom_type) != null);
                    break;
            }
        }

        return true;
    }

    /// <summary>
    /// Every building in a kingdom's slice must be non-null and belong to that kingdom.
    /// </summary>
    private static bool unit_test_get_buildings()
    {
        Unit.test(get_franchises(KingdomType.Invalid).is_null_or_empty());
        Unit.test(get_franchises(KingdomType.ComingSoon).is_null_or_empty());

        for (int i = 1; i < EnumList.KINGDOM_TYPE.Length - 1; ++i) // skip Invalid and ComingSoon
        {
            KingdomType kingdom_type = EnumList.KINGDOM_TYPE[i];
            List<BuildingBase> buildings = get_buildings(kingdom_type);
            Unit.test(!buildings.is_null_or_empty());

            for (int j = 0; j < buildings.Count; ++j)
            {
                BuildingBase building = buildings[j];

                Unit.test(building != null);
                Unit.test(building.KingdomType == kingdom_type);
            }
        }

        return true;
    }

    /// <summary>
    /// Transition kingdoms are expected to have no franchises; every other kingdom's franchises
    /// must exist and belong to it.
    /// </summary>
    private static bool unit_test_get_franchises()
    {
        Unit.test(get_franchises(KingdomType.Invalid).is_null_or_empty());
        Unit.test(get_franchises(KingdomType.ComingSoon).is_null_or_empty());

        for (int i = 1; i < EnumList.KINGDOM_TYPE.Length - 1; ++i) // skip Invalid and ComingSoon
        {
            KingdomType kingdom_type = EnumList.KINGDOM_TYPE[i];
            List<BuildingFranchise> franchises = get_franchises(kingdom_type);

            if (KingdomManager.is_transition(kingdom_type))
            {
                Unit.test(franchises.is_null_or_empty());
            }
            else
            {
                Unit.test(!franchises.is_null_or_empty());

                for (int j = 0; j < franchises.Count; ++j)
                {
                    BuildingFranchise franchise = franchises[j];

                    Unit.test(franchise != null);
                    Unit.test(franchise.KingdomType == kingdom_type);
                }
            }
        }

        return true;
    }

    /// <summary>
    /// get_franchise must find every non-Invalid franchise type, and Invalid must give null.
    /// </summary>
    private static bool unit_test_get_franchise()
    {
        Unit.test(get_franchise(FranchiseType.Invalid) == null);

        for (int i = 1; i < EnumList.FRANCHISE_TYPE.Length; ++i)
        {
            FranchiseType franchise_type = EnumList.FRANCHISE_TYPE[i];
            BuildingFranchise franchise = get_franchise(franchise_type);

            Unit.test(franchise != null);
            Unit.test(franchise.FranchiseType == franchise_type);
        }

        return true;
    }
    
    /// <summary>
    /// Each enum value's cached string must parse back to the same value; null must give Invalid.
    /// </summary>
    private static bool unit_test_get_franchise_type()
    {
        Unit.test(get_franchise_type(null) == FranchiseType.Invalid);

        for (int i = 0; i < EnumList.FRANCHISE_TYPE.Length; ++i)
        {
            FranchiseType franchise_type = EnumList.FRANCHISE_TYPE[i];
            Unit.test(get_franchise_type(EnumCache.FRANCHISE_TYPE[franchise_type]) == franchise_type);
        }

        return true;
    }

    private static bool unit_test_get_highest_level()
    {
        // Invalid arguments short-circuit to 0 before any list is read.
        Unit.test(get_highest_level(LineageType.Invalid, BuildingType.Franchise) == 0);
        Unit.test(get_highest_level(LineageType.Earth, BuildingType.Invalid) == 0);

        for (int i = 1; i < EnumList.LINEAGE_TYPE.Length; ++i)
        {
            LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
            KingdomType kingdom_type = KingdomManager.KINGDOMS[lineage_type].get_random_entry();
            BuildingFranchise franchise = get_franchises(kingdom_type).get_random_entry();
            Unit.test(franchise != null);

            int level = Random.Range(1, 100);

            Unit.test(get_highest_level(lineage_type, BuildingType.Franchise) == level);
        }

        return true;
    }

    /// <summary>
    /// Invalid and ComingSoon must give no house; every other kingdom must have one.
    /// </summary>
    private static bool unit_test_get_house()
    {
        Unit.test(get_house(KingdomType.Invalid) == null);
        Unit.test(get_house(KingdomType.ComingSoon) == null);

        for (int i = 1; i < EnumList.KINGDOM_TYPE.Length - 1; ++i) // skip Invalid and ComingSoon
        {
            KingdomType kingdom_type = EnumList.KINGDOM_TYPE[i];
            BuildingHouse building = get_house(kingdom_type);

            Unit.test(building != null);
        }

        return true;
    }

    /// <summary>
    /// Every house listed for a lineage must carry that lineage.
    /// </summary>
    private static bool unit_test_get_houses()
    {
        Unit.test(get_houses(LineageType.Invalid).is_null_or_empty());

        for (int i = 1; i < EnumList.LINEAGE_TYPE.Length - 1; ++i) // skip Invalid
        {
            LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
            List<BuildingHouse> houses = get_houses(lineage_type);

            Unit.test(!houses.is_null_or_empty());

            for (int j = 0; j < houses.Count; ++j)
            {
                BuildingHouse house = houses[j];

                Unit.test(house != null);
                Unit.test(house.LineageType == lineage_type);
            }
        }

        return true;
    }

    /// <summary>
    /// A base of 10 alone gives 10, and adding a 7× timed effect gives 17 now. At the explicit
    /// times 100 and 555 only the base 10 is expected.
    /// </summary>
    private static bool unit_test_get_income_multiplier()
    {
        Unit.test(get_income_multiplier(PlayerResourceType.IncomeMultiplierA, 0) == 1);
        PlayerResourceManager.add_amount(PlayerResourceType.IncomeMultiplierA, 10, PlayerResourceSource.Debug);
        Unit.test(get_income_multiplier(PlayerResourceType.IncomeMultiplierA, 0) == 10);

        TimedEffect timed_effect = new TimedEffect("UNIT_TEST", 7);
        timed_effect.add_time(100);
        add_timed_effect_coefficient(PlayerResourceType.IncomeMultiplierA, timed_effect);
        timed_effect = get_next_timed_effect(PlayerResourceType.IncomeMultiplierA, 0);

        Unit.test(get_income_multiplier(PlayerResourceType.IncomeMultiplierA, 0) == 17);
        Unit.test(get_income_multiplier(PlayerResourceType.IncomeMultiplierA, 100) == 10);
        Unit.test(get_income_multiplier(PlayerResourceType.IncomeMultiplierA, 555) == 10);

        timed_effect.clear();
        s_timed_effects.Clear();

        return true;
    }

    /// <summary>
    /// Checks lineage rates read from IncomeInfo, expecting a positive rate only for the active
    /// lineage.
    /// </summary>
    private static bool unit_test_get_income_per_second()
    {
        Unit.test(get_income_per_second(LineageType.Invalid) == 0);

        for (int i = 1; i < EnumList.LINEAGE_TYPE.Length - 1; ++i)
        {
            LineageType lineage_type = EnumList.LINEAGE_TYPE[i];

            double value = get_income_per_second(lineage_type);
            Unit.test(value == 0);

            List<BuildingBase> buildings = s_lineage_buildings[lineage_type];
            Unit.test(!buildings.is_null_or_empty());

            value = get_income_per_second(lineage_type);
            Unit.test(value == 0);

            value = get_income_per_second(lineage_type);
            if (lineage_type == KingdomManager.ActiveLineage)
            {
                Unit.test(value > 0);
            }
            else
            {
                Unit.test(value == 0);
            }
        }

        return true;
    }

    /// <summary>
    /// Same pattern for the rate without timed bonus, with the final check made on the full rate.
    /// </summary>
    private static bool unit_test_get_income_per_second_no_timed_bonus()
    {
        Unit.test(get_income_per_second_no_timed_bonus(LineageType.Invalid) == 0);

        for (int i = 1; i < EnumList.LINEAGE_TYPE.Length - 1; ++i)
        {
            LineageType lineage_type = EnumList.LINEAGE_TYPE[i];

            double value = get_income_per_second_no_timed_bonus(lineage_type);
            Unit.test(value == 0);

            List<BuildingBase> buildings = s_lineage_buildings[lineage_type];
            Unit.test(!buildings.is_null_or_empty());

            value = get_income_per_second_no_timed_bonus(lineage_type);
            Unit.test(value == 0);

            value = get_income_per_second(lineage_type);
            if (lineage_type == KingdomManager.ActiveLineage)
            {
                Unit.test(value > 0);
            }
            else
            {
                Unit.test(value == 0);
            }
        }

        return true;
    }

    /// <summary>
    /// An empty dictionary gives null; after one effect is added it is returned with multiplier 22
    /// and 333 seconds left.
    /// </summary>
    private static bool unit_test_get_next_timed_effect()
    {
        s_timed_effects.Clear();

        // no matching resource type
        TimedEffect effect = get_next_timed_effect(PlayerResourceType.IncomeMultiplierA, 0);
        Unit.test(effect == null);

        effect = new TimedEffect("UNIT_TEST", 22);
        effect.add_time(333);

        add_timed_effect_coefficient(PlayerResourceType.IncomeMultiplierA, effect);

        effect = get_next_timed_effect(PlayerResourceType.IncomeMultiplierA, 0);

        Unit.test(effect != null);

        Unit.test(effect.Multiplier == 22);
        Unit.test(effect.SecondsRemaining == 333);

        effect.clear();

        return true;
    }

    /// <summary>
    /// Effects of 5 for 100 seconds and 10 for 200 seconds sum to 15 up to 100 seconds from now,
    /// give 10 just after, and give 1 just after 200 seconds.
    /// </summary>
    private static bool unit_test_get_timed_effect_coefficient()
    {
        s_timed_effects.Clear();

        Unit.test(get_timed_effect_coefficient(PlayerResourceType.CurrencySoftB, 0) == 1d);
    
        TimedEffect timed_effect = new TimedEffect("UNIT_TEST_0", 5);
        timed_effect.add_time(100);
        add_timed_effect_coefficient(PlayerResourceType.IncomeMultiplierB, timed_effect);

        TimedEffect timed_effect2 = new TimedEffect("UNIT_TEST_1", 10);
        timed_effect2.add_time(200);
        add_timed_effect_coefficient(PlayerResourceType.IncomeMultiplierB, timed_effect2);
        
        Unit.test(get_timed_effect_coefficient(PlayerResourceType.IncomeMultiplierB, 0) == 15);
        Unit.test(get_timed_effect_coefficient(PlayerResourceType.IncomeMultiplierB, Main.CurrentTime + 100) == 15);
        Unit.test(get_timed_effect_coefficient(PlayerResourceType.IncomeMultiplierB, Main.CurrentTime + 100.1) == 10);
        Unit.test(get_timed_effect_coefficient(PlayerResourceType.IncomeMultiplierB, Main.CurrentTime + 200.1) == 1);
        
        timed_effect.clear();
        timed_effect2.clear();
        s_timed_effects.Clear();

        return true;
    }

    /// <summary>
    /// An unknown type gives an empty list; two effects added to one type come back in insertion
    /// order with their values.
    /// </summary>
    private static bool unit_test_get_timed_effects()
    {
        s_timed_effects.Clear();

        List<TimedEffect> effects = get_timed_effects(PlayerResourceType.IncomeMultiplierA);

        Unit.test(effects != null);
        Unit.test(effects.Count == 0);

        TimedEffect timed_effect = new TimedEffect("UNIT_TEST_0", 33);
        timed_effect.add_time(444);
        add_timed_effect_coefficient(PlayerResourceType.IncomeMultiplierB, timed_effect);

        timed_effect = new TimedEffect("UNIT_TEST_1", 44);
        timed_effect.add_time(555);
        add_timed_effect_coefficient(PlayerResourceType.IncomeMultiplierB, timed_effect);


        effects = get_timed_effects(PlayerResourceType.IncomeMultiplierB);

        Unit.test(effects != null);
        Unit.test(effects.Count == 2);

        Unit.test(effects[0] != null);
        Unit.test(effects[0].Multiplier == 33);
        Unit.test(effects[0].SecondsRemaining == 444);
        effects[0].clear();

        Unit.test(effects[1] != null);
        Unit.test(effects[1].Multiplier == 44);
        Unit.test(effects[1].SecondsRemaining == 555);
        effects[1].clear();

        s_timed_effects.Clear();

        return true;
    }

    /// <summary>
    /// Every non-Invalid lineage checked must have at least one slot.
    /// </summary>
    private static bool unit_test_get_num_buildings()
    {
        Unit.test(get_num_buildings(LineageType.Invalid) == 0);

        for (int i = 1; i < EnumList.LINEAGE_TYPE.Length - 1; ++i)
        {
            LineageType lineage_type = EnumList.LINEAGE_TYPE[i];

            Unit.test(get_num_buildings(lineage_type) > 0);
        }

        return true;
    }

    /// <summary>
    /// Calls get_max_affecting_advisors_count for Invalid and Earth and checks the returned counts.
    /// </summary>
    private static bool unit_test_get_max_affecting_advisors_count()
    {
        Unit.test(get_max_affecting_advisors_count(LineageType.Invalid) == 0);
        Unit.test(get_max_affecting_advisors_count(LineageType.Earth) == 0);

        Unit.test(get_max_affecting_advisors_count(LineageType.Earth) != 0);

        return true;
    }

    /// <summary>
    /// Lineage and currency overloads must both return the persisted value of the mapped lineage.
    /// </summary>
    private static bool unit_test_get_max_income_per_second()
    {
        Unit.test(get_max_income_per_second(LineageType.Invalid) == 0);

        for (int i = 1; i < EnumList.LINEAGE_TYPE.Length - 1; ++i)
        {
            LineageType lineage_type = EnumList.LINEAGE_TYPE[i];

            Unit.test(get_max_income_per_second(lineage_type) == s_lineage_income_info[lineage_type].MaxIncomePerSecond);
        }

        Unit.test(get_max_income_per_second(PlayerResourceType.CurrencySoftA) == s_lineage_income_info[LineageType.Earth].MaxIncomePerSecond);
        Unit.test(get_max_income_per_second(PlayerResourceType.CurrencySoftB) == s_lineage_income_info[LineageType.Space].MaxIncomePerSecond);
        Unit.test(get_max_income_per_second(PlayerResourceType.CurrencySoftC) == s_lineage_income_info[LineageType.Jungle].MaxIncomePerSecond);

        return true;
    }

    /// <summary>
    /// Same mapping check for the maxima without timed bonus.
    /// </summary>
    private static bool unit_test_get_max_income_per_second_no_timed_bonus()
    {
        Unit.test(get_max_income_per_second_no_timed_bonus(LineageType.Invalid) == 0);

        for (int i = 1; i < EnumList.LINEAGE_TYPE.Length - 1; ++i)
        {
            LineageType lineage_type = EnumList.LINEAGE_TYPE[i];

            Unit.test(get_max_income_per_second_no_timed_bonus(lineage_type) == s_lineage_income_info[lineage_type].MaxIncomePerSecondNoTimedBonus);
        }

        Unit.test(get_max_income_per_second_no_timed_bonus(PlayerResourceType.CurrencySoftA) == s_lineage_income_info[LineageType.Earth].MaxIncomePerSecondNoTimedBonus);
        Unit.test(get_max_income_per_second_no_timed_bonus(PlayerResourceType.CurrencySoftB) == s_lineage_income_info[LineageType.Space].MaxIncomePerSecondNoTimedBonus);
        Unit.test(get_max_income_per_second_no_timed_bonus(PlayerResourceType.CurrencySoftC) == s_lineage_income_info[LineageType.Jungle].MaxIncomePerSecondNoTimedBonus);

        return true;
    }

    /// <summary>
    /// Milestone counts are checked with no money and again after 1e200 of CurrencySoftA is
    /// granted.
    /// </summary>
    private static bool unit_test_get_num_milestones()
    {
        Unit.test(get_num_milestones(false) == 0);
        Unit.test(get_num_milestones(true) == 0);

        BuildingFranchise franchise = get_franchise(FranchiseType.FireworkFoundry);
        Unit.test(franchise != null);

        Unit.test(get_num_milestones(false) > 0);
        Unit.test(get_num_milestones(true) == 0);

        PlayerResourceManager.add_amount(PlayerResourceType.CurrencySoftA, 1e200, PlayerResourceSource.UnitTest);

        Unit.test(get_num_milestones(true) > 0);

        return true;
    }

    /// <summary>
    /// The getter must mirror each lineage's OfflineIncome field.
    /// </summary>
    private static bool unit_test_get_offline_income()
    {
        Unit.test(get_offline_income(LineageType.Invalid) == 0);

        for (int i = 1; i < EnumList.LINEAGE_TYPE.Length - 1; ++i)
        {
            LineageType lineage_type = EnumList.LINEAGE_TYPE[i];

            Unit.test(get_offline_income(lineage_type) == s_lineage_income_info[lineage_type].OfflineIncome);
        }

        return true;
    }

    /// <summary>
    /// Expects no purchased franchises in any lineage and no purchases in kingdoms from index 2 of
    /// the enum list onward.
    /// </summary>
    private static bool unit_test_get_purchased_count()
    {
        Unit.test(get_purchased_count(LineageType.Invalid, BuildingType.Franchise) == 0);
        Unit.test(get_purchased_count(LineageType.Earth, BuildingType.Invalid) == 0);

        for (int i = 1; i < EnumList.LINEAGE_TYPE.Length - 1; ++i)
        {
            LineageType lineage_type = EnumList.LINEAGE_TYPE[i];

            Unit.test(get_purchased_count(lineage_type, BuildingType.Franchise) == 0);
        }

        for (int i = 2; i < EnumList.KINGDOM_TYPE.Length - 1; ++i) // skip (1) 'Invalid' and 'ComingSoon' and (2) 'Transition' kingdoms
        {
            KingdomType kingdom_type = EnumList.KINGDOM_TYPE[i];

            Unit.test(get_purchased_count(kingdom_type) == 0);
        }

        return true;
    }

    /// <summary>
    /// Invalid inputs must give empty sprites; every real category and franchise type must have
    /// one.
    /// </summary>
    private static bool unit_test_get_sprite()
    {
        Unit.test(string.IsNullOrEmpty(get_sprite(FranchiseCategory.Invalid)));
        Unit.test(string.IsNullOrEmpty(get_sprite(FranchiseType.Invalid)));

        for (int i = 1; i < EnumList.FRANCHISE_CATEGORY.Length; ++i)
        {
            FranchiseCategory franchise_category = EnumList.FRANCHISE_CATEGORY[i];

            Unit.test(!string.IsNullOrEmpty(get_sprite(franchise_category)));
        }

        for (int i = 1; i < EnumList.FRANCHISE_TYPE.Length; ++i)
        {
            FranchiseType franchise_type = EnumList.FRANCHISE_TYPE[i];

            Unit.test(!string.IsNullOrEmpty(get_sprite(franchise_type)));
        }

        return true;
    }

    /// <summary>
    /// The active lineage must still hold an unpurchased house and an unpurchased franchise.
    /// </summary>
    private static bool unit_test_get_unpurchased_building()
    {
        BuildingBase building = get_unpurchased_building(BuildingType.House);

        Unit.test(building != null);
        Unit.test(building.BuildingType == BuildingType.House);

        building = get_unpurchased_building(BuildingType.Franchise);

        Unit.test(building != null);
        Unit.test(building.BuildingType == BuildingType.Franchise);

        return true;
    }

    /// <summary>
    /// For an effect lasting 24 seconds, windows of 10 and 24 seconds are expected not to count as
    /// expiring, while a 50-second window is.
    /// </summary>
    private static bool unit_test_is_timed_multiplier_expiring()
    {
        s_timed_effects.Clear();

        Unit.test(!is_timed_multiplier_expiring(PlayerResourceType.IncomeMultiplierC, 10d));

        TimedEffect timed_effect = new TimedEffect("UNIT_TEST", 12);
        timed_effect.add_time(24);

        add_timed_effect_coefficient(PlayerResourceType.IncomeMultiplierC, timed_effect);
        Unit.test(!is_timed_multiplier_expiring(PlayerResourceType.IncomeMultiplierC, 10));
        Unit.test(!is_timed_multiplier_expiring(PlayerResourceType.IncomeMultiplierC, 24));
        Unit.test(is_timed_multiplier_expiring(PlayerResourceType.IncomeMultiplierC, 50));

        timed_effect.clear();
        s_timed_effects.Clear();

        return true;
    }

    /// <summary>
    /// An empty list does nothing. With a level recorded for every slot but no premium currency,
    /// slot 1 stays unpurchased. After granting the price, slot 1 is rebuilt and the list is
    /// emptied.
    /// </summary>
    private static bool unit_test_rebuild_buildings()
    {
        List<BuildingBase> buildings = s_lineage_buildings[KingdomManager.ActiveLineage];
        List<int>          previous_levels = s_previous_levels[KingdomManager.ActiveLineage];

        previous_levels.Clear();
        rebuild_buildings();
        Unit.test(previous_levels.Count == 0);

        for (int b = 0; b < buildings.Count; ++b)
        {
            previous_levels.Add(1);
        }

        rebuild_buildings();
        Unit.test(buildings[1].IsPurchased == false);

        PlayerResourceManager.add_amount(PlayerManager.PremiumPrestigePrice, PlayerResourceSource.UnitTest);
        
        rebuild_buildings();
        Unit.test(buildings[1].IsPurchased);
        Unit.test(previous_levels.Count == 0);

        return true;
    }

    private static bool unit_test_get_active_buildings()
    {
        // The helper must return the very list stored for the active lineage.
        Unit.test(get_active_buildings() == s_lineage_buildings[KingdomManager.ActiveLineage]);

        return true;
    }

    private static bool unit_test_process_first_tick()
    {
        // A null info returns at the first gate.
        process_first_tick(null, 0, 0);

        for (int i = 1; i < EnumList.LINEAGE_TYPE.Length; ++i)
        {
            LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
            IncomeInfo info = s_lineage_income_info[lineage_type];

            // The first call records 5 and stamps the time. The second call comes 0 seconds after
            // that event, fails the 90-second gate, and leaves 5 in place.
            process_first_tick(info, 5, 1);
            Unit.test(info.OfflineIncome == 5);
            Unit.test(info.TimeEventSent == Main.CurrentTime);

            process_first_tick(info, 10, 10);
            Unit.test(info.OfflineIncome == 5);
            Unit.test(info.TimeEventSent == Main.CurrentTime);
        }

        return true;
    }

    /// <summary>
    /// Reruns definition setup. Every franchise must end up with non-zero cost and income and valid
    /// enums; houses must have zero cost in the three listed kingdoms and positive cost elsewhere.
    /// </summary>
    private static bool unit_test_setup_definitions()
    {
        setup_definitions();

        List<BuildingDefinitionLineageFranchise> franchise_lineage_definitions = MonoBehaviourSingletonTycoon<BuildingManager>.Data.m_definitions_franchise;
        for (int fl = 0; fl < franchise_lineage_definitions.Count; ++fl)
        {
            BuildingDefinitionLineageFranchise franchise_lineage_definition = franchise_lineage_definitions[fl];

            List<BuildingDefinitionFranchise> franchise_definitions = franchise_lineage_definition.Definitions;
            for (int fd = 0; fd < franchise_definitions.Count; ++fd)
            {
                BuildingDefinitionFranchise franchise_definition = franchise_definitions[fd];

                Unit.test(franchise_definition.BuildingType == BuildingType.Franchise);
                Unit.test(franchise_definition.CostBase.Amount != 0);
                Unit.test(franchise_definition.FranchiseCategory != FranchiseCategory.Invalid);
                Unit.test(franchise_definition.FranchiseType != FranchiseType.Invalid);
                Unit.test(franchise_definition.IncomeBase != 0);
            }
        }

        List<BuildingDefinitionLineageHouse> house_lineage_definitions = MonoBehaviourSingletonTycoon<BuildingManager>.Data.m_definitions_house;
        for (int hl = 0; hl < house_lineage_definitions.Count; ++hl)
        {
            BuildingDefinitionLineageHouse house_lineage_definition = house_lineage_definitions[hl];

            List<BuildingDefinitionHouse> house_definitions = house_lineage_definition.Definitions;
            for (int hd = 0; hd < house_definitions.Count; ++hd)
            {
                BuildingDefinitionHouse house_definition = house_definitions[hd];

                Unit.test(house_definition.BuildingType == BuildingType.House);
                switch(house_definition.KingdomType)
                {
                    case KingdomType.DustValley:
                    case KingdomType.SkyForceOne:
                    case KingdomType.RioDeBonobo:
                        Unit.test(house_definition.CostBase.Amount == 0);
                        break;
                    default:
                        Unit.test(house_definition.CostBase.Amount > 0);
                        break;
                }
            }
        }

        return true;
    }





    private static bool unit_test_on_game_paused_listener()
    {
        // Passes the pause listener to Unit.test.
        Unit.test(on_game_paused_listener);

        return true;
    }

    /// <summary>
    /// Tries every pair of lineages; each non-Invalid previous lineage must end up on its first
    /// tick with TimePaused equal to now.
    /// </summary>
    private static bool unit_test_on_lineage_changed_listener()
    {
        bool is_first_tick = true;
        for (int i = 0; i < EnumList.LINEAGE_TYPE.Length; ++i)
        {
            for (int j = 0; j < EnumList.LINEAGE_TYPE.Length; ++j)
            {
                LineageType previous_lineage_type = EnumList.LINEAGE_TYPE[i];
                LineageType next_lineage_type = EnumList.LINEAGE_TYPE[j];

                on_lineage_changed_listener(previous_lineage_type, next_lineage_type);
                if (previous_lineage_type == LineageType.Invalid) { continue; }

                IncomeInfo info = s_lineage_income_info[previous_lineage_type];

                Unit.test(info.IsFirstTick == is_first_tick);
                Unit.test(info.TimePaused == Main.CurrentTime);
            }
        }

        return true;
    }

    /// <summary>
    /// Runs Update twice per lineage with the shared tick key reset, expecting rates and timestamps
    /// to change only for the active lineage.
    /// </summary>
    private static bool unit_test_Update()
    {
        // skip LineageType.Invalid (aka. index 0) and KingdomType.Transition (aka. last index)

        for (int i = 1; i < EnumList.LINEAGE_TYPE.Length - 1; ++i)
        {
            LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
            IncomeInfo info = s_lineage_income_info[lineage_type];

            SaveSystem.set_double(SAVE_KEY_PREVIOUS_TICK_TIME, 0);
            MonoBehaviourSingletonTycoon<BuildingManager>.Data.Update();

            Unit.test(info.IncomePerSecond == 0);

            // make sure money is added (different flow) and check for results of money add (this Update() only runs when current kingdom belongs to lineage)
            KingdomType kingdom_type = KingdomManager.KINGDOMS[lineage_type].first();
            BuildingFranchise franchise = get_franchises(kingdom_type).first();
            Unit.test(franchise != null);

            SaveSystem.set_double(SAVE_KEY_PREVIOUS_TICK_TIME, 0);
            MonoBehaviourSingletonTycoon<BuildingManager>.Data.Update();

            if (lineage_type == KingdomManager.ActiveLineage)
            {
                Unit.test(info.IncomePerSecond > 0);
                Unit.test(info.IncomePerSecond > 0);
                Unit.test(info.IncomePerSecondNoAdvisors > 0);
                Unit.test(info.IncomePerSecondNoTimedBonus > 0);
                Unit.test(info.PreviousTickTime == Main.CurrentTime);
                Unit.test(info.TimeEventSent == Main.CurrentTime);
                Unit.test(info.IsFirstTick == false);
            }
            else
            {
                Unit.test(info.IncomePerSecond == 0);
                Unit.test(info.IncomePerSecond == 0);
                Unit.test(info.IncomePerSecondNoAdvisors == 0);
                Unit.test(info.IncomePerSecondNoTimedBonus == 0);
                Unit.test(info.TimeEventSent == 0);
                Unit.test(info.IsFirstTick == true);
            }
        }

        return true;
    }



    /// <summary>
    /// Removing before adding keeps a single subscription however often this runs.
    /// </summary>
    private static void unit_test_add_listener()
    {
        UnitTestManager.on_unit_test_start_event -= on_unit_test_start_listener;
        UnitTestManager.on_unit_test_start_event += on_unit_test_start_listener;
    }

    /// <summary>
    /// Stops the singleton's coroutines, resets each lineage's session income state, gives it an
    /// empty previous-level list, and rebuilds Earth's starter house so tests start from a known
    /// layout.
    /// </summary>
    private static void on_unit_test_start_listener()
    {
        MonoBehaviourSingletonTycoon<BuildingManager>.stop_all_coroutines();

        for (int i = 1; i < EnumList.LINEAGE_TYPE.Length; ++i)
        {
            LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
            s_lineage_income_info[lineage_type].clear();
            s_previous_levels[lineage_type] = new List<int>();
            List<BuildingBase> buildings = s_lineage_buildings[lineage_type];

            buildings.ForEach(x =>
            {
                return;
            });
        }

        create_starter_buildings(LineageType.Earth);
    }

#endregion
}
