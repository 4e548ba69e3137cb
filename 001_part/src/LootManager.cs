/*
 * Holds the scene's loot tables and picks random loot entries from them. The LootTables property
 * fills its list lazily through GameHelper.get_sorted_component_list and runs setup on every
 * table, which recomputes entry weights. Each get_random_entry overload narrows the search by
 * resource type and variant. When either is Invalid it falls back to a broader overload, then
 * makes a weighted pick of a table followed by a weighted pick of an entry inside that table.
 */
using System.Collections.Generic;

using UnityEngine;

public class LootManager : MonoBehaviourSingleton<LootManager>
{
    private List<LootTable> m_loot_tables;

    public List<LootTable> LootTables
    {
        get
        {
            // In play mode the tables are set up once. Outside play mode every access reruns
            // setup_loot_tables, so entry weights are recomputed and any zeroed weights are reset
            // each time.
            if (m_loot_tables == null || m_loot_tables.Count == 0 || !Application.isPlaying)
                setup_loot_tables();
            return m_loot_tables;
        }
    }

    public List<LootTable.Entry> fetch_matching_entries(LootTableVariant loot_table_variant, List<PlayerResourceType> player_resources)
    {
        List<LootTable.Entry> random_loot_table_entry = new List<LootTable.Entry>(10);
        // Only the first table with this variant is used; other tables sharing the variant are
        // ignored here.
        LootTable random_loot_table = LootTables.Find(x => (x.LootTableVariant == loot_table_variant));
        if (random_loot_table == null)
            return random_loot_table_entry;

        // Matches on each entry's dominant resource, not on every resource the entry lists. A type
        // repeated in player_resources adds its entries again.
        foreach (PlayerResourceType player_resource_type in player_resources)
            random_loot_table_entry.AddRange(random_loot_table.Entries.FindAll(x => (x.get_dominant_player_resource_type() == player_resource_type)));

        return random_loot_table_entry;
    }

    public LootTable.Entry get_random_entry(LootTableEntryData loot_data)
    {
        if (loot_data == null)
            return null;
        return get_random_entry(loot_data.PlayerResourceType, loot_data.LootTableVariant);
    }

    public LootTable.Entry get_random_entry(LootTableEntryData loot_data, PlayerResourceType player_resource_type)
    {
        if (loot_data == null)
            return null;
        return get_random_entry(player_resource_type, loot_data.LootTableVariant);
    }

    public LootTable.Entry get_random_entry(PlayerResourceType player_resource_type, LootTableVariant loot_table_variant)
    {
        // With no resource type the request falls back to the variant-only pick, and from there to
        // any table when the variant is Invalid too.
        if (player_resource_type == PlayerResourceType.Invalid)
            return get_random_entry(loot_table_variant);

        // Tables are weighted by their own Weight. Only tables holding at least one entry for this
        // resource are candidates, so the second pick draws from a non-empty entry list.
        LootTable random_loot_table = WeightedObjectHelper.get_random_weighted_entry(get_tables(player_resource_type, loot_table_variant));
        if (random_loot_table == null)
            return null;
        return WeightedObjectHelper.get_random_weighted_entry(random_loot_table.get_entries(player_resource_type));
    }

    public LootTable.Entry get_random_entry(LootTableVariant loot_table_variant)
    {
        if (loot_table_variant == LootTableVariant.Invalid)
            return get_random_entry();

        LootTable random_loot_table = WeightedObjectHelper.get_random_weighted_entry(LootTables.FindAll(x => (x.LootTableVariant == loot_table_variant)));
        if (random_loot_table == null)
            return null;
        return WeightedObjectHelper.get_random_weighted_entry(random_loot_table.Entries);
    }

    private LootTable.Entry get_random_entry()
    {
        LootTable random_loot_table = WeightedObjectHelper.get_random_weighted_entry(LootTables);
        if (random_loot_table == null)
            return null;
        return WeightedObjectHelper.get_random_weighted_entry(random_loot_table.Entries);
    }

    private List<LootTable> get_tables(PlayerResourceType player_resource_type, LootTableVariant loot_table_variant)
    {
        List<LootTable> loot_table_stage = (loot_table_variant == LootTableVariant.Invalid) ? LootTables : LootTables.FindAll(x => (x.LootTableVariant == loot_table_variant));
        List<LootTable> loot_tables = new List<LootTable>();
        foreach (LootTable loot_table in loot_table_stage)
            if (loot_table.get_entries(player_resource_type).Count > 0)
                loot_tables.Add(loot_table);
        return loot_tables;
    }

    private void setup_loot_tables()
    {
        if (m_loot_tables == null)
            m_loot_tables = new List<LootTable>();
        // Components are gathered only while the list is empty, so repeated calls don't duplicate
        // tables. Setup still runs on every table on each call.
        if (m_loot_tables.Count == 0)
            m_loot_tables.AddRange(GameHelper.get_sorted_component_list<LootTable>(this));
        m_loot_tables.ForEach(x => x.setup());
    }

    #region Cached MonoBehavior Methods
    private void Awake()
    {
        MonoBehaviourSingleton<LootManager>.Instance = this;
    }
    #endregion
}
