/*
 * A purchasable prestige perk whose owned state lives in the save system under its save key, not
 * on the object. activate sets that flag once and raises on_perk_activated_event. get_cost and
 * get_requirement apply advisor discounts. editor_validate rebuilds the save key from the lineage
 * and marks duplicates for removal.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

[Serializable]
public class PerkPrestige : PerkBase
{
    public static event Action<PerkPrestige> on_perk_activated_event;

    /// <summary>
    /// Null until editor_clear_unique_id_dictionary runs, which must happen before editor_validate;
    /// otherwise ContainsKey is called on null.
    /// </summary>
    public static Dictionary<string, bool> s_editor_unique_id_flag = null;

    [HideInInspector]
    [SerializeField]
    string m_save_key_deprecated;
    [SerializeField]
    string m_display_name;
    [SerializeField]
    string m_save_key_id;
    [SerializeField]
    int m_sort_weight;
    [SerializeField]
    bool m_debug_only;

    [SerializeField]
    PlayerResourceDelta m_requirement;
    [SerializeField]
    PlayerResourceDelta m_cost;

    public override string DisplayName
    {
        get { return m_display_name; }
    }

    public override int SortWeight
    {
        get { return m_sort_weight; }
        set { }
    }

    public override string UniqueID
    {
        get { return m_save_key_id; }
    }

    public PlayerResourceType PlayerResourceType
    {
        get { return m_cost.PlayerResourceType; }
    }

    public bool IsActive
    {
        // Reads and writes go straight to the save system, so the flag persists and is shared by
        // any perk with the same key. Only activate sets it.
        get { return SaveSystem.get_bool(m_save_key_id); }
        private set { SaveSystem.set_bool(m_save_key_id, value); }
    }

    public bool IsDebugOnly
    {
        get { return m_debug_only; }
    }

    public override LineageType LineageType
    {
        // Derived from the cost's resource, so changing the cost currency moves the perk to
        // another lineage. Assignments are ignored.
        get { return KingdomManager.get_lineage_type(PlayerResourceType); }
        set { }
    }

    public static void editor_clear_unique_id_dictionary()
    {
        s_editor_unique_id_flag = new Dictionary<string, bool>(100);
    }

    public void editor_validate(LineageType lineage_type)
    {
        // Strips every "Perk" and every occurrence of the lineage name, then rebuilds the key, so
        // repeated runs give the same result. With a lineage named Alpha, "PerkAlphaIncome"
        // becomes "Income", then "PerkAlphaIncome" again.
        var backward_compatible_name = m_save_key_id.Replace("Perk", string.Empty).Replace(EnumCache.LINEAGE_TYPE[lineage_type], string.Empty);
        m_save_key_id = string.Format("Perk{0}{1}", EnumCache.LINEAGE_TYPE[lineage_type], backward_compatible_name);

        m_editor_display_name = string.Format("[{0}] {1}", backward_compatible_name, m_editor_display_name);

        // A later perk whose rebuilt key is already taken is renamed DELETE_ME so it can be
        // dropped.
        if (s_editor_unique_id_flag.ContainsKey(UniqueID))
            m_save_key_id = DELETE_ME;
        else
            s_editor_unique_id_flag[UniqueID] = true;
    }

    public void activate()
    {
        // Returning early means the event fires only when the perk goes from inactive to active.
        if (IsActive) return;

        IsActive = true;

        if (on_perk_activated_event != null)
            on_perk_activated_event(this);
    }

    public PlayerResourceDelta get_cost(bool apply_coefficients = true)
    {
        if (!apply_coefficients) return m_cost;

        var amount = m_cost.Amount;

        // The coefficient applies only when strictly between 0 and 1, and the result rounds up:
        // 100 at 0.75 gives 75, and 10 at 0.333 gives 4.
        var coefficient = AdvisorManager.get_total_value(PerkType.PerkCost, LineageType, KingdomType);
        if (coefficient > 0 && coefficient < 1) amount *= coefficient;

        return new PlayerResourceDelta(PlayerResourceType, Math.Ceiling(amount));
    }

    public PlayerResourceDelta get_requirement(bool apply_coefficients = true)
    {
        if (!apply_coefficients) return m_requirement;

        var amount = m_requirement.Amount;

        var coefficient = AdvisorManager.get_total_value(PerkType.PerkRequirement, LineageType, KingdomType);
        if (coefficient > 0 && coefficient < 1) amount *= coefficient;

        // The requirement keeps its own resource, which can differ from the cost's.
        return new PlayerResourceDelta(m_requirement.PlayerResourceType, Math.Ceiling(amount));
    }

    public void patch()
    {
        // Copies the old flag to the new key only when a deprecated key was serialized.
        if (!string.IsNullOrEmpty(m_save_key_deprecated))
            SaveSystem.patch_bool(m_save_key_deprecated, m_save_key_id, SavePatchType.CopyOld);
    }
}
