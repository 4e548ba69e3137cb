/*
 * A weighted loot table component made of a variant, its own weight for choosing between tables,
 * and a serialized list of entries. Each entry grants one or more resource changes and has its own
 * weight. Entry.setup copies the serialized weight into an adjusted weight, drops Invalid
 * resources and scales the weight up for entries granting premium currency. Weight returns this
 * adjusted value, while zero_out_weight sets it to 0 until setup runs again.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class LootTable : MonoBehaviour, IWeightedObject
{
    [SerializeField] private LootTableVariant m_variant = LootTableVariant.Invalid;
    [SerializeField] private List<Entry>      m_entries = new List<Entry>();

    [SerializeField]
    private int m_weight;

    public LootTableVariant LootTableVariant
    {
        get
        {
            return m_variant;
        }
    }

    public int Weight
    {
        get
        {
            return m_weight;
        }
    }

    // The weight is fixed by the serialized value; this exists only to satisfy IWeightedObject.
    public void cache_weight() { }

    public List<Entry> Entries
    {
        get
        {
            return m_entries;
        }
    }

    public List<Entry> get_entries(PlayerResourceType player_resource_type)
    {
        // Keeps an entry if any of its resources matches the type, not just the dominant one. The
        // result is a new list, so callers cannot alter m_entries through it.
        List<Entry> entries = new List<Entry>(m_entries.Count);
        foreach (Entry entry in m_entries)
            if (entry.PlayerResources.Find(x => (x.PlayerResourceType == player_resource_type)) != null)
                entries.Add(entry);
        return entries;
    }

    public void setup()
    {
        m_entries.ForEach(x => x.setup());
    }

    /// <summary>
    /// Zeroes the adjusted weight of every entry that grants this resource. The serialized weight
    /// is untouched, so the next setup restores it.
    /// </summary>
    public void zero_out_weight(PlayerResourceType player_resource_type)
    {
        foreach (Entry entry in m_entries)
            if (entry.PlayerResources.Find(x => (x.PlayerResourceType == player_resource_type)) != null)
                entry.zero_out_weight();
    }

    [Serializable]
    public class Entry : IWeightedObject
    {
        [SerializeField]
        private List<PlayerResourceChangeData> m_player_resources;

        [SerializeField]
        private int m_weight;

        private int m_adjusted_weight;

        public Entry(PlayerResourceChangeData player_resource, int weight)
        {
            m_player_resources = new List<PlayerResourceChangeData>() { player_resource };
            m_weight = weight;
            // Runs setup at once so an entry built in code has its adjusted weight ready
            // immediately. Serialized entries instead wait for LootTable.setup.
            this.setup();
        }

        public List<PlayerResourceChangeData> PlayerResources
        {
            get
            {
                return m_player_resources;
            }
        }

        public int Weight
        {
            get
            {
                return m_adjusted_weight;
            }
        }

        // The adjusted weight is set by setup and zero_out_weight; nothing to refresh here.
        public void cache_weight() { }

        public int DefaultWeight
        {
            get
            {
                return m_weight;
            }
        }

        public override string ToString()
        {
            return string.Format("[Entry: DominantPlayerResource={0}, Weight={1}]",
                this.get_dominant_player_resource_type(),
                this.Weight
            );
        }

        public PlayerResourceType get_dominant_player_resource_type()
        {
            if (m_player_resources.Count == 0)
                return PlayerResourceType.Invalid;
            // Sorts the stored list in place by Amount, largest first, so reading the dominant
            // type also reorders the entry's resources.
            m_player_resources.Sort(delegate(PlayerResourceChangeData x, PlayerResourceChangeData y) {
                return y.Amount.CompareTo(x.Amount);
            });
            return m_player_resources[0].PlayerResourceType;
        }

        public void setup()
        {
            m_adjusted_weight = m_weight;
            m_player_resources.RemoveAll(x => (x.PlayerResourceType == PlayerResourceType.Invalid));

            // Example: a weight of 10 with a multiplier of 1.25 gives 12.5, rounded up to 13. Any
            // remaining premium-currency resource in the entry triggers this scaling.
            if (m_player_resources.Exists(x => (x.PlayerResourceType == PlayerResourceType.CurrencyPremium)))
                m_adjusted_weight = Mathf.CeilToInt(m_adjusted_weight * ABVariables.CURRENCY_PREMIUM_SPAWN_RATE_MULTIPLIER.Value);
        }

        public void zero_out_weight()
        {
            m_adjusted_weight = 0;
        }
    }
}
