/*
 * Names the loot table variant and resource type an object draws from. It keeps the last entry
 * rolled for it in PendingLootEntry by asking the LootManager singleton.
 */
using System;

using UnityEngine;

public class LootTableEntryData : MonoBehaviour
{
    [SerializeField] LootTableVariant m_loot_table_variant           = LootTableVariant.Invalid;
    [SerializeField] PlayerResourceType m_player_resource_type       = PlayerResourceType.Invalid;

    public LootTable.Entry PendingLootEntry { get; private set; }

    public LootTableVariant LootTableVariant
    {
        get
        {
            return m_loot_table_variant;
        }

        set
        {
            // Writes take effect only in the editor outside play mode; at runtime the assignment
            // is silently ignored.
            if (Application.isEditor && !Application.isPlaying)
                m_loot_table_variant = value;
        }
    }

    public PlayerResourceType PlayerResourceType
    {
        get
        {
            return m_player_resource_type;
        }
    }

    public override String ToString()
    {
        return String.Format("[LootTableEntryData: PendingLootEntry={0}, Variant={1}, PlayerResourceType={2}]",
            this.PendingLootEntry,
            this.LootTableVariant,
            this.PlayerResourceType
        );
    }

    public bool improve_pending_loot(PlayerResourceType player_resource_type)
    {
        LootTable.Entry random_loot_table_entry = MonoBehaviourSingleton<LootManager>.Instance.get_random_entry(this, player_resource_type);
        // A failed roll returns false and keeps the previous pending entry rather than clearing
        // it. An Invalid resource type falls back to a pick by variant alone.
        if (random_loot_table_entry == null)
            return false;
        this.PendingLootEntry = random_loot_table_entry;
        return true;
    }
}
