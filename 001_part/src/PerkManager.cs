/*
 * Builds per-lineage lookup tables of prestige perks from the serialized lineage lists, then
 * answers queries over them: combined perk values, whether a perk type is active, counts,
 * affordability and the cost of buying everything plus the next perk. setup must run before any
 * query, since every query indexes the static dictionaries it fills. setup patches save keys
 * first, so IsActive reads the migrated flags. One table holds the serialized lists sorted in
 * place by weight; the other holds copies sorted by raw cost for the purchase and affordability
 * scans. The editor methods regroup perks by lineage and drop duplicates, and the unit_test
 * methods exercise the queries against live data.
 */
using System.Diagnostics;
using System.Collections.Generic;

public class PerkManager : MonoBehaviourSingletonTycoon<PerkManager>
{
    /// <summary>
    /// Copies of each lineage list, ordered by raw cost. The capacity of 2 is only a sizing hint.
    /// </summary>
    static Dictionary<LineageType, List<PerkPrestige>> s_lineage_perks_cost_sorted = new Dictionary<LineageType, List<PerkPrestige>>(2);
    /// <summary>
    /// Holds the serialized lists themselves, so filtering or sorting these lists also changes the
    /// data they came from.
    /// </summary>
    static Dictionary<LineageType, List<PerkPrestige>> s_lineage_perks = new Dictionary<LineageType, List<PerkPrestige>>(2);

    [UnityEngine.SerializeField]
    List<PerkDefinitionLineage> m_perks;

    public static void setup()
    {
        // Patching copies flags from deprecated save keys, so it has to come before any IsActive
        // read.
        patch();

        s_lineage_perks.Clear();
        s_lineage_perks_cost_sorted.Clear();

        var perks = Data.m_perks;
        for (int i = 0; i < perks.Count; ++i)
        {
            var perk = perks[i];
            var lineage_type = perk.LineageType;

            // The removal changes the serialized list before it is stored or copied, so in release
            // builds debug-only perks are missing from both tables.
            if (DebugManager.IsReleaseBuild)
                perk.Perks.RemoveAll(x => x.IsDebugOnly);

            s_lineage_perks[lineage_type] = perk.Perks;
            // A separate copy lets the weight sort and the cost sort order the same perks
            // independently.
            s_lineage_perks_cost_sorted[lineage_type] = new List<PerkPrestige>(perk.Perks);

            SortingHelper.sort(s_lineage_perks[lineage_type], SortType.Weight);
            // Sorting on get_cost(false) keeps the order independent of advisor discounts.
            s_lineage_perks_cost_sorted[lineage_type].Sort((x, y) => x.get_cost(false).Amount.CompareTo(y.get_cost(false).Amount));
        }

        // Force lineage type invalid to be empty because it has no perks but needs a list for various systems.
        s_lineage_perks[LineageType.Invalid] = new List<PerkPrestige>();
        s_lineage_perks_cost_sorted[LineageType.Invalid] = new List<PerkPrestige>();
    }

    /// <summary>
    /// Walks the lineage's perks cheapest first. It adds the discounted cost of every perk paid in
    /// player_resource_type, owned or not, and stops at the first perk not yet active. That perk's
    /// requirement is added too when currency_prestige is below it. Example: costs 10 (active), 20
    /// (inactive, requirement 50) and 30, with currency_prestige 40, give 10 + 20 + 50 = 80; the 30
    /// perk is never reached. When every matching perk is active, the result is the sum of their
    /// costs.
    /// </summary>
    public static double calculate_cost_purchase_all_plus_one(PlayerResourceType player_resource_type, double currency_prestige)
    {

        double cost = 0;

        List<PerkPrestige> perks_sorted_by_cost = s_lineage_perks_cost_sorted[KingdomManager.get_lineage_type(player_resource_type)];
        for (int i = 0; i < perks_sorted_by_cost.Count; ++i)
        {
            PerkPrestige perk = perks_sorted_by_cost[i];
            // Perks paid in another resource are skipped, so a resource that no perk uses yields
            // 0.
            if (perk.PlayerResourceType != player_resource_type) continue;

            cost += perk.get_cost(true).Amount;
            if (perk.IsActive) continue;

            // Required to know what we would be unable to afford with this all purchase plus one
            PlayerResourceDelta requirement = perk.get_requirement(true);
            if (currency_prestige < requirement.Amount)
                cost += requirement.Amount;
            break;
        }

        return cost;
    }

    public static List<PerkPrestige> get_perks(LineageType lineage_type)
    {
        // Returns the weight-sorted list itself, not a copy. A lineage missing from the table
        // throws KeyNotFoundException, so setup must have run.
        return s_lineage_perks[lineage_type];
    }

    public static int get_num_perks(PlayerResourceType player_resource_type, bool is_active)
    {
        // Non-prestige resources return 0 without touching the tables.
        if(!PlayerResourceManager.is_currency_prestige(player_resource_type))
            return 0;

        return get_num_perks(KingdomManager.get_lineage_type(player_resource_type), is_active);
    }

    public static int get_num_perks(LineageType lineage_type, bool is_active)
    {
        var perks = s_lineage_perks[lineage_type];

        int count = 0;
        for (int i = 0; i < perks.Count; ++i)
        {
            if (perks[i].IsActive == is_active)
                ++count;
        }

        return count;
    }

    /// <summary>
    /// Puts the active perks of perk_type that is_relevant accepts into four buckets, chosen by the
    /// perk's most specific filter: kingdom first, then franchise type, then franchise category,
    /// otherwise the tier/global bucket. Reduction types start each bucket at 1 and multiply by (1
    /// - value); other types start at 0 and add the value. With no matching perks the result is 1
    /// for reductions and 0 for other types.
    /// </summary>
    public static double get_total_value(PerkType perk_type, LineageType lineage_type, KingdomType kingdom_type = KingdomType.Invalid, BuildingDefinitionFranchise franchise_definition = null, TierType tier_type = TierType.Invalid)
    {
        if (perk_type == PerkType.Invalid) return 0;

        bool is_reduction = PerkBase.is_reduction(perk_type);

        double result = is_reduction ? 1 : 0;

        double kingdom_perk = result;
        double franchise_category_perk = result;
        double franchise_type_perk = result;
        double tier_perk = result;

        List<PerkPrestige> perks = s_lineage_perks[lineage_type];
        for (int i = 0; i < perks.Count; ++i)
        {
            PerkPrestige perk = perks[i];
            if (!perk.IsActive || !perk.is_relevant(perk_type, kingdom_type, franchise_definition, tier_type)) continue;

            double value = perk.Value;
            if (perk.KingdomType != KingdomType.Invalid)
                kingdom_perk = is_reduction ? kingdom_perk * (1 - value) : kingdom_perk + value;
            else if (perk.FranchiseType != FranchiseType.Invalid)
                franchise_type_perk = is_reduction ? franchise_type_perk * (1 - value) : franchise_type_perk + value;
            else if (perk.FranchiseCategory != FranchiseCategory.Invalid)
                franchise_category_perk = is_reduction ? franchise_category_perk * (1 - value) : franchise_category_perk + value;
            else
                tier_perk = is_reduction ? tier_perk * (1 - value) : tier_perk + value;
        }

        double final_result = tier_perk;
        // When any specific bucket is non-zero, an empty tier bucket counts as 1 so it does not
        // wipe out the product. Reduction example: a kingdom perk of 0.2 and a global perk of 0.1
        // give 0.9 * 0.8 = 0.72. Additive example: a lone kingdom perk of 0.5 gives 1 * 0.5 = 0.5.
        if (kingdom_perk > 0 || franchise_type_perk > 0 || franchise_category_perk > 0) final_result = tier_perk == 0 ? 1 : tier_perk;

        // Buckets still at 0 are skipped rather than multiplied in, so an additive bucket with no
        // perks leaves the product unchanged.
        if (kingdom_perk > 0) final_result *= kingdom_perk;
        if (franchise_type_perk > 0) final_result *= franchise_type_perk;
        if (franchise_category_perk > 0) final_result *= franchise_category_perk;

        return final_result;
    }

    /// <summary>
    /// Returns true at the first listed type that has an active relevant perk; later types are not
    /// checked.
    /// </summary>
    public static bool is_perk_active(PerkType[] perk_types, LineageType lineage_type, KingdomType kingdom_type = KingdomType.Invalid, BuildingDefinitionFranchise franchise_definition = null, TierType tier_type = TierType.Invalid)
    {
        if (perk_types.is_null_or_empty()) return false;

        for (int i = 0; i < perk_types.Length; ++i)
        {
            double throwaway = get_total_value(perk_types[i], lineage_type, kingdom_type, franchise_definition, tier_type);
            // 0 and 1 are the neutral results. A combined result of exactly 1 is checked against
            // the perks themselves.
            if (throwaway != 0 && throwaway != 1) return true;
            // Exactly 1 can be a neutral reduction product or a real additive total, such as a
            // single perk of 1.0, so only a direct scan can tell. A result of 0 is treated as
            // inactive without a scan.
            if (throwaway == 1)
            {
                var perks = s_lineage_perks[lineage_type];
                for (int j = 0; j < perks.Count; ++j)
                    if (perks[j].IsActive && perks[j].is_relevant(perk_types[i], kingdom_type, franchise_definition, tier_type)) return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Scans the cost-sorted copy and returns true for the first inactive perk whose discounted
    /// requirement and cost the player both holds. Failing a requirement does not end the scan, so
    /// a pricier perk later in the list can still qualify.
    /// </summary>
    public static bool is_perk_affordable(LineageType lineage_type)
    {
        var perks = s_lineage_perks_cost_sorted[lineage_type];
        for (int i = 0; i < perks.Count; ++i)
        {
            PerkPrestige perk = perks[i];
            if (perk.IsActive) continue;
            if (!PlayerResourceManager.has_amount(perk.get_requirement(true))) continue;
            if (PlayerResourceManager.has_amount(perk.get_cost(true))) return true;
        }

        return false;
    }

    /// <summary>
    /// Calls to this method are dropped from builds where UNITY_EDITOR is not defined.
    /// </summary>
    [Conditional("UNITY_EDITOR")]
    public void editor_sort(SortType sort_type)
    {
        for(int i = 0; i < m_perks.Count; ++i)
            SortingHelper.sort(m_perks[i].Perks, sort_type);
    }

    public override void editor_validate()
    {
        // Resets the unique-id dictionary so PerkPrestige.editor_validate detects duplicate save
        // keys against a fresh set.
        PerkPrestige.editor_clear_unique_id_dictionary();

        // The first pass copies every perk whose derived lineage matches list i out of the other
        // lists into list i. The second pass then removes from each list the perks of other
        // lineages and those named DELETE_ME. Together they move each perk under the list for its
        // own lineage.
        for (int i = 0; i < m_perks.Count; ++i)
        {
            for (int j = 0; j < m_perks.Count; ++j)
            {
                if (m_perks[i] != m_perks[j])
                    m_perks[i].Perks.AddRange(m_perks[j].Perks.FindAll(x => x.LineageType == m_perks[i].LineageType));
            }
        }

        // Removal must follow the full copy pass; otherwise a perk could be dropped from its old
        // list before it is copied to its new one.
        for (int i = 0; i < m_perks.Count; ++i)
            m_perks[i].Perks.RemoveAll(x => x.LineageType != m_perks[i].LineageType || x.UniqueID == "DELETE_ME");
    }

    /// <summary>
    /// Migrates deprecated save keys for every perk in every lineage list.
    /// </summary>
    static void patch()
    {
        var perks = Data.m_perks;
        for (int i = 0; i < perks.Count; ++i)
            perks[i].patch();
    }

    static bool unit_test_setup()
    {
        setup();

        // Starts at index 1, skipping the first enumerated lineage, and requires both tables to
        // hold perks for every other lineage.
        for(int i = 1; i < EnumList.LINEAGE_TYPE.Length; ++i)
        {
            var lineage_type = EnumList.LINEAGE_TYPE[i];
            Unit.test(!s_lineage_perks[lineage_type].is_null_or_empty());
            Unit.test(!s_lineage_perks_cost_sorted[lineage_type].is_null_or_empty());
        }

        return true;
    }

    static bool unit_test_calculate_cost_purchase_all_plus_one()
    {
        for (int i = 0; i < EnumList.PLAYER_RESOURCE_TYPE.Length; ++i)
        {
            PlayerResourceType player_resource_type = EnumList.PLAYER_RESOURCE_TYPE[i];
            if (PlayerResourceManager.is_currency_prestige(player_resource_type)) continue;
            Unit.test(calculate_cost_purchase_all_plus_one(player_resource_type, 0) == 0);
        }

        for(int i = 0; i < EnumList.PLAYER_RESOURCE_TYPE.Length; ++i)
        {
            PlayerResourceType player_resource_type = EnumList.PLAYER_RESOURCE_TYPE[i];
            if (!PlayerResourceManager.is_currency_prestige(player_resource_type)) continue;
            
            // With no prestige currency, the next perk's requirement is added on top, so the total
            // must be positive.
            double unable_to_afford = calculate_cost_purchase_all_plus_one(player_resource_type, 0);
            Unit.test(unable_to_afford > 0);

            // With 1e100 currency no requirement is added, so the total must fall below the
            // zero-currency case.
            double affordable = calculate_cost_purchase_all_plus_one(player_resource_type, 1e100);
            Unit.test(unable_to_afford > affordable);
        }

        return true;
    }

    static bool unit_test_get_perks()
    {
        for (int i = 0; i < EnumList.LINEAGE_TYPE.Length; ++i)
        {
            var lineage_type = EnumList.LINEAGE_TYPE[i];
            Unit.test(get_perks(lineage_type) == s_lineage_perks[lineage_type]);
        }

        return true;
    }

    static bool unit_test_get_num_perks()
    {
        // setup forces the Invalid lineage to empty lists, so both counts must be 0.
        Unit.test(get_num_perks(LineageType.Invalid, false) == 0);
        Unit.test(get_num_perks(LineageType.Invalid, true) == 0);

        for (int i = 0; i < EnumList.PLAYER_RESOURCE_TYPE.Length; ++i)
        {
            var player_resource_type = EnumList.PLAYER_RESOURCE_TYPE[i];
            if (PlayerResourceManager.is_currency_prestige(player_resource_type))
            {
                Unit.test(get_num_perks(player_resource_type, false) > 0);
                Unit.test(get_num_perks(player_resource_type, true) == 0);
            }
            else
            {
                Unit.test(get_num_perks(player_resource_type, false) == 0);
                Unit.test(get_num_perks(player_resource_type, true) == 0);
            }
        }

        for (int i = 1; i < EnumList.LINEAGE_TYPE.Length; ++i)
        {
            var lineage_type = EnumList.LINEAGE_TYPE[i];

            Unit.test(get_num_perks(lineage_type, false) > 0);
            Unit.test(get_num_perks(lineage_type, true) == 0);

            // Activating writes to the save system, so this perk stays active for the rest of the
            // run.
            s_lineage_perks[lineage_type].first().activate();
            Unit.test(get_num_perks(lineage_type, true) > 0);
        }

        return true;
    }

    static bool unit_test_get_total_value()
    {
        for (int li = 0; li < EnumList.LINEAGE_TYPE.Length; ++li)
        {
            var lineage_type = EnumList.LINEAGE_TYPE[li];

            for (int pi = 0; pi < EnumList.PERK_TYPE.Length; ++pi)
            {
                var perk_type = EnumList.PERK_TYPE[pi];
                var is_reduction = PerkBase.is_reduction(perk_type);
                var expected_value = is_reduction ? 1 : 0;
                // Before its perk is activated, each type must return its neutral value: 1 for
                // reductions, 0 otherwise.
                Unit.test(get_total_value(perk_type, lineage_type) == expected_value);

                PerkPrestige perk = s_lineage_perks[lineage_type].Find(x => x.PerkType == perk_type);
                if (perk == null) continue;
                Unit.test(perk_type != PerkType.Invalid);
                Unit.test(lineage_type != LineageType.Invalid);

                perk.activate();
                var franchise = BuildingManager.get_franchise(perk.FranchiseType);
                var definition = franchise != null ? franchise.Definition : null;

                // After activation, each query that the perk's filters make relevant must move
                // away from the neutral value.
                if (perk.KingdomType == KingdomType.Invalid) Unit.test(get_total_value(perk_type, lineage_type, KingdomType.Invalid, null, TierType.Invalid) != expected_value);
                if (perk.KingdomType != KingdomType.Invalid) Unit.test(get_total_value(perk_type, lineage_type, perk.KingdomType, null, TierType.Invalid) != expected_value);
                if (definition != null) Unit.test(get_total_value(perk_type, lineage_type, perk.KingdomType, definition, perk.TierType) != expected_value);
                if (perk.TierType != TierType.Invalid) Unit.test(get_total_value(perk_type, lineage_type, perk.KingdomType, definition, perk.TierType) != expected_value);
            }
        }

        return true;
    }

    static bool unit_test_is_perk_active()
    {
        for (int li = 0; li < EnumList.LINEAGE_TYPE.Length; ++li)
        {
            var lineage_type = EnumList.LINEAGE_TYPE[li];

            Unit.test(!is_perk_active(null, lineage_type, KingdomType.Invalid, null, TierType.Invalid));

            for (int pi = 0; pi < EnumList.PERK_TYPE.Length; ++pi)
            {
                var perk_type = EnumList.PERK_TYPE[pi];

                var single = new PerkType[] { perk_type };
                Unit.test(!is_perk_active(single, lineage_type, KingdomType.Invalid, null, TierType.Invalid));

                PerkPrestige perk = s_lineage_perks[lineage_type].Find(x => x.PerkType == perk_type);
                if (perk == null) continue;

                perk.activate();
                var franchise = BuildingManager.get_franchise(perk.FranchiseType);
                var definition = franchise != null ? franchise.Definition : null;

                if (perk.KingdomType == KingdomType.Invalid) Unit.test(is_perk_active(single, lineage_type, KingdomType.Invalid, null, TierType.Invalid));
                if (perk.KingdomType != KingdomType.Invalid) Unit.test(is_perk_active(single, lineage_type, perk.KingdomType, null, TierType.Invalid));
                if (definition != null) Unit.test(is_perk_active(single, lineage_type, perk.KingdomType, definition, perk.TierType));
                if (perk.TierType != TierType.Invalid) Unit.test(is_perk_active(single, lineage_type, perk.KingdomType, definition, perk.TierType));
            }
        }

        return true;
    }

    static bool unit_test_is_perk_affordable()
    {
        for (int i = 1; i < EnumList.LINEAGE_TYPE.Length; ++i)
        {
            var lineage_type = EnumList.LINEAGE_TYPE[i];

            Unit.test(!is_perk_affordable(lineage_type));
            // Granting 1e100 of the lineage's prestige currency covers the requirement and cost of
            // at least one inactive perk.
            PlayerResourceManager.add_amount(KingdomManager.CURRENCY_PRESTIGE[lineage_type], 1e100, PlayerResourceSource.UnitTest);

            Unit.test(is_perk_affordable(lineage_type));
        }

        return true;
    }

    static bool unit_test_patch()
    {
        Unit.test(patch);

        return true;
    }

    static void unit_test_add_listener()
    {
        // Unsubscribing first keeps the listener from being registered twice when this runs again.
        UnitTestManager.on_unit_test_start_event -= on_unit_test_start_listener;
        UnitTestManager.on_unit_test_start_event += on_unit_test_start_listener;
    }

    static void on_unit_test_start_listener()
    {
        PerkManager.stop_all_coroutines();
    }
}
