/*
 * A serializable reward definition with a weight, which turns a min/max range into a concrete
 * resource grant that can be paid out once. build_player_resource picks a random amount in the
 * range, scales soft currencies by the matching lineage's max income per second, rounds up and
 * stores the result. claim then passes that data and the stored source to PlayerResourceManager
 * and raises the static event. Weight returns zero whenever current game state should exclude the
 * reward.
 */
using System;
using UnityEngine;


[System.Serializable]
public class Reward : DefinitionBase, IWeightedObject
{
    /// <summary>
    /// Static, so subscribers hear about claims from every Reward instance; it is raised only after
    /// the amount has been added.
    /// </summary>
    public static event Action<Reward> on_reward_claim_event;
    public PlayerResourceChangeData PlayerResourceChangeData { get; private set; }
    public PlayerResourceSource Source { get; private set; }
    public int Tier { get; private set; }
    public bool Claimed { get; private set; }
    [SerializeField] private float m_min_value;
    [SerializeField] private float m_max_value;
    [SerializeField] private int m_weight;
    [SerializeField] private PlayerResourceType m_player_resource_type = PlayerResourceType.Invalid;
    public PlayerResourceType PlayerResourceType { get { return m_player_resource_type; } }
    public override string DisplayName
    {
        get
        {
            return string.Format("{0} [{1}-{2}]", EnumCache.PLAYER_RESOURCE_TYPE[m_player_resource_type],
                                 StringDefinitions.double_to_string(m_min_value, 2, true),
                                 StringDefinitions.double_to_string(m_max_value, 2, true));
        }
    }
    /// <summary>
    /// Built from display name and weight, so rewards with the same type, range and weight get the
    /// same ID.
    /// </summary>
    public override string UniqueID { get { return DisplayName + m_weight; } }
    /// <summary>
    /// The setter discards assignments; sort order always follows the serialized weight.
    /// </summary>
    public override int SortWeight { get { return m_weight; } set { } }
    /// <summary>
    /// Recomputed on every read against live manager and statistics state; any matching exclusion
    /// check yields 0, otherwise the serialized weight.
    /// </summary>
    public int Weight {
        get {
            // HACK: Exclude Boost Refills if boosts not unlocked
            if (m_player_resource_type == PlayerResourceType.ProfitBoostRefill && MonoBehaviourSingleton<KingdomManager>.Instance.get_max_kingdom_unlocked(LineageType.Earth) == StaticWorldDataStructures.KingdomId.NONE) { return 0; }
            // HACK: Exclude Ascension Token Drops if player hasn't ascended yet
            if (m_player_resource_type == PlayerResourceType.PrestigeWithoutReset && Statistics.get_num_prestiges() == 0) { return 0; }
            if (m_player_resource_type == PlayerResourceType.QuestCompletion && Statistics.NumQuestRewards == 0) { return 0; }
            // HACK: Exclude VIP Time if VIP is not activated
            if (m_player_resource_type == PlayerResourceType.VIPTime)
                if (MonoBehaviourSingleton<VIPManager>.Instance.Level == 0 || MonoBehaviourSingleton<VIPManager>.Instance.SecondsRemaining > 0) { return 0; }
            // HACK: Exclude Gold Empire rewards
            if (m_player_resource_type == PlayerResourceType.CurrencyGoldEmpire && MonoBehaviourSingleton<GoldEmpireManager>.Instance.IsAvailable == false) { return 0; }

            // HACK: Exclude rewards whose advisors are all at max level
            if (MonoBehaviourSingleton<AdvisorManager>.Instance.is_every_advisor_maxed(m_player_resource_type)) return 0;

            LineageType lineage = KingdomManager.get_lineage_type(m_player_resource_type);
            // Invalid means the resource belongs to no lineage, so it passes this check.
            if (lineage != LineageType.Invalid && lineage != KingdomManager.ActiveLineage) return 0;
            return m_weight;
        }
    }

    public Reward(PlayerResourceType player_resource_type, double amount, PlayerResourceSource source)
    {
        m_player_resource_type = player_resource_type;
        // Equal bounds make the roll in build_player_resource return exactly this amount before
        // scaling and rounding.
        this.m_min_value = this.m_max_value = (float)amount;
        build_player_resource(0, source);
    }

    public void build_player_resource(int tier, PlayerResourceSource source)
    {
        Tier = tier;
        Source = source;
        Claimed = false;

        double amount = UnityEngine.Random.Range(m_min_value, m_max_value);
        if (PlayerResourceManager.is_currency_soft(m_player_resource_type))
        {
            LineageType type = KingdomManager.get_lineage_type(m_player_resource_type); 
            // For example, a roll of 0.73 with MaxIncomePerSecond 40 gives 29.2.
            amount *= MonoBehaviourSingleton<BuildingManager>.Instance.LineageIncomeInfo[type].MaxIncomePerSecond;
        }
        // Any fractional part rounds up, so 29.2 becomes 30.
        amount = System.Math.Ceiling(amount);

        this.PlayerResourceChangeData = new PlayerResourceChangeData(m_player_resource_type, amount);
    }

    // This returns true if we claimed reward, false if reward was already claimed or has no data.
    public bool claim()
    {
        if (Claimed) return false;
        if (PlayerResourceChangeData == null) return false;

        // Claimed is set before paying out, so a repeat call made during add_amount or an event
        // handler returns false.
        Claimed = true;
        MonoBehaviourSingleton<PlayerResourceManager>.Instance.add_amount(PlayerResourceChangeData, Source);

        if (on_reward_claim_event != null) on_reward_claim_event(this);
        return true;
    }
}
