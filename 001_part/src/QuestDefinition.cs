using System;

using UnityEngine;

//*************************** Definition Structure ***************************
/// <summary>
/// One quest: its balance data is serialized, its progress kept in SaveSystem under
/// "Quest::<UniqueID>::" keys. Filters left Invalid match any event; a quest completes when its
/// progress reaches Goal, by play, by skipping (quest token, else premium currency) or by video.
/// </summary>
[Serializable]
public class QuestDefinition : DefinitionBase, IWeightedObject
{
    public static event Action<QuestDefinition> on_quest_activated_event;
    public static event Action<QuestDefinition> on_quest_progress_complete_event;
    public static event Action<QuestDefinition> on_quest_progress_notice_event;
    public static event Action<QuestDefinition> on_quest_rewards_claimed_event;

    private const string SAVE_KEY_FORMAT = "Quest::{0}::{1}";
    private const string KEY_PREFIX_DISPLAY_NAME = "QUEST_NAME_";

    [SerializeField]    QuestType m_quest_type = QuestType.Invalid;
    [SerializeField]    QuestCategory m_quest_category = QuestCategory.Invalid;
    [SerializeField]    LineageType m_lineage_type = LineageType.Invalid;
    [SerializeField]    string m_localization_key = string.Empty;

    //Goal
    [SerializeField]    double m_goal = 0;
    /// <summary>
    /// Seconds the quest stays open after activation; 0 or less never expires.
    /// </summary>
    [SerializeField]    double m_seconds_duration = 0;
    [SerializeField]    PlayerResourceDelta m_complete_now_price = null;

    //Filters
    [SerializeField]    KingdomType m_kingdom_type = KingdomType.Invalid;
    [SerializeField]    BuildingType m_building_type = BuildingType.Invalid;
    [SerializeField]    FranchiseCategory m_franchise_category = FranchiseCategory.Invalid;
    [SerializeField]    FranchiseType m_franchise_type = FranchiseType.Invalid;
    [SerializeField]    TierType m_tier_type = TierType.Invalid;
    [SerializeField]    PlayerResourceType m_player_resource_type = PlayerResourceType.Invalid;
    [SerializeField]    string m_advisor_id = string.Empty;

    //Reward
    [SerializeField]    string m_reward_id = string.Empty;

    //Weighting
    [SerializeField]    int m_weight = 0;
    [SerializeField]    int m_sort_weight = 0;

    string m_unique_id;
    string m_save_key_progress;
    string m_save_key_progress_last_seen;
    string m_save_key_time_activated;
    string m_save_key_completion_type;
    string m_description;
    string m_display_name;
    RewardBase m_reward;

    public QuestType QuestType { get { return m_quest_type; } }
    public QuestCategory QuestCategory { get { return m_quest_category; } }
    public LineageType LineageType { get { return m_lineage_type; } }
    public KingdomType KingdomType { get { return m_kingdom_type; } }
    public FranchiseType FranchiseType { get { return m_franchise_type; } }
    public TierType TierType { get { return m_tier_type; } }
    public PlayerResourceType PlayerResourceType { get { return m_player_resource_type; } }
    public string AdvisorID { get { return m_advisor_id; } }
    public string RewardID { get { return m_reward_id; } }
    public string LocalizationKey { get { return m_localization_key; } }

    public double Goal { get { return m_goal; } }
    public PlayerResourceDelta CompleteNowPrice { get { return m_complete_now_price; } }
    public string Description { get { return m_description ?? QuestLocalization.get_description(this); } }
    public override string DisplayName { get { return m_display_name ?? Localization.Get(KEY_PREFIX_DISPLAY_NAME + m_quest_type); } }

    /// <summary>
    /// Runtime weight, set by cache_weight: the authored weight while the quest can be done, else 0.
    /// </summary>
    public int Weight { get; private set; }

    public override int SortWeight
    {
        get { return m_sort_weight; }
        set { m_sort_weight = value; }
    }

    public override string UniqueID
    {
        get
        {
            if (string.IsNullOrEmpty(m_unique_id))
            {
                m_unique_id = string.Format("{0}_{1}_{2}_{3}", EnumCache.QUEST_CATEGORY[m_quest_category], EnumCache.LINEAGE_TYPE[m_lineage_type], EnumCache.QUEST_TYPE[m_quest_type], m_sort_weight);
            }
            return m_unique_id;
        }
    }

    public double Progress
    {
        get { return SaveSystem.get_double(m_save_key_progress); }
        private set { SaveSystem.set_double(m_save_key_progress, value); }
    }

    /// <summary>
    /// The progress the player last saw; -1 until the quest is seen once.
    /// </summary>
    public double ProgressLastSeen
    {
        get { return SaveSystem.get_double(m_save_key_progress_last_seen, -1d); }
        set { SaveSystem.set_double(m_save_key_progress_last_seen, value); }
    }

    public double TimeActivated
    {
        get { return SaveSystem.get_double(m_save_key_time_activated); }
        private set { SaveSystem.set_double(m_save_key_time_activated, value); }
    }

    public QuestCompletionType QuestCompletionType
    {
        get { return SaveSystem.get_enum(m_save_key_completion_type, QuestCompletionType.Invalid); }
        private set { SaveSystem.set_enum(m_save_key_completion_type, value); }
    }

    public bool IsTimed { get { return m_seconds_duration > 0; } }
    public bool IsExpired { get { return IsTimed && SecondsRemaining <= 0; } }

    public double SecondsRemaining
    {
        get { return IsTimed ? Math.Max(0d, TimeActivated + m_seconds_duration - Main.CurrentTime) : 0d; }
    }

    /// <summary>
    /// The category's quest points, paid with the reward.
    /// </summary>
    public PlayerResourceDelta QuestPoints
    {
        get { return new PlayerResourceDelta(PlayerResourceType.QuestPoint, QuestManager.get_quest_points(m_quest_category)); }
    }

    /// <summary>
    /// Picked when the quest is activated, or on first use after a restart.
    /// </summary>
    public RewardBase Reward
    {
        get
        {
            if (m_reward == null)
            {
                m_reward = QuestManager.get_reward(this);
            }
            return m_reward;
        }
    }

    public void setup()
    {
        m_unique_id = null;
        m_save_key_progress = string.Format(SAVE_KEY_FORMAT, UniqueID, "Progress");
        m_save_key_progress_last_seen = string.Format(SAVE_KEY_FORMAT, UniqueID, "ProgressLastSeen");
        m_save_key_time_activated = string.Format(SAVE_KEY_FORMAT, UniqueID, "TimeActivated");
        m_save_key_completion_type = string.Format(SAVE_KEY_FORMAT, UniqueID, "CompletionType");
    }

    /// <summary>
    /// Starts the quest afresh: no progress, never seen, a new reward.
    /// </summary>
    public void activate()
    {
        Progress = 0;
        ProgressLastSeen = -1d;
        TimeActivated = Main.CurrentTime;
        QuestCompletionType = QuestCompletionType.Invalid;
        m_reward = QuestManager.get_reward(this);

        if (on_quest_activated_event != null)
        {
            on_quest_activated_event(this);
        }
    }

    public void localize_strings()
    {
        m_display_name = Localization.Get(KEY_PREFIX_DISPLAY_NAME + m_quest_type);
        m_description = QuestLocalization.get_description(this);
    }

    public void cache_weight()
    {
        Weight = is_available() ? m_weight : 0;
    }

    public void cache_progress_seen()
    {
        ProgressLastSeen = Progress;
    }

    /// <summary>
    /// Whether the quest can be worked on now: its lineage, kingdom and feature are open, and a
    /// franchise it names is owned (or, to buy it, not yet owned).
    /// </summary>
    public bool is_available()
    {
        if (m_goal <= 0)
        {
            return false;
        }
        if (m_lineage_type != LineageType.Invalid && !KingdomManager.is_lineage_unlocked(m_lineage_type))
        {
            return false;
        }
        if (m_kingdom_type != KingdomType.Invalid && !KingdomManager.is_kingdom_unlocked(m_kingdom_type))
        {
            return false;
        }
        if (m_franchise_type != FranchiseType.Invalid)
        {
            BuildingFranchise franchise = BuildingManager.get_franchise(m_franchise_type);
            if (franchise == null || !KingdomManager.is_kingdom_unlocked(franchise.KingdomType))
            {
                return false;
            }
            if (franchise.IsPurchased == (m_quest_type == QuestType.PurchaseBuilding))
            {
                return false;
            }
        }

        switch (m_quest_type)
        {
            case QuestType.AcquireCurrencyFestival:
            case QuestType.RewardViaFestival:
            case QuestType.TapCurrencyFestival:
                return FestivalManager.FeatureState == FeatureState.Active;
            case QuestType.AcquireCurrencyGoldEmpire:
            case QuestType.SpendCurrencyGoldEmpire:
            case QuestType.TapCurrencyGoldEmpire:
                return GoldEmpireManager.IsAvailable;
            case QuestType.RewardViaVideoEvent:
                return VideoEventManager.FeatureState == FeatureState.Active;
            case QuestType.TournamentEnroll:
                return TournamentManager.IsAvailable;
        }
        return true;
    }

    /// <summary>
    /// Whether an event counts toward this quest: same quest type, and every filter the quest sets
    /// matches the event's value.
    /// </summary>
    public bool is_relevant(QuestMetaData data)
    {
        if (data.QuestType != m_quest_type)
        {
            return false;
        }
        if (m_lineage_type != LineageType.Invalid && data.LineageType != m_lineage_type)
        {
            return false;
        }
        if (m_kingdom_type != KingdomType.Invalid && data.KingdomType != m_kingdom_type)
        {
            return false;
        }
        if (m_building_type != BuildingType.Invalid && data.BuildingType != m_building_type)
        {
            return false;
        }
        if (m_franchise_category != FranchiseCategory.Invalid && data.FranchiseCategory != m_franchise_category)
        {
            return false;
        }
        if (m_franchise_type != FranchiseType.Invalid && data.FranchiseType != m_franchise_type)
        {
            return false;
        }
        if (QuestManager.is_festival(m_quest_category) && data.FestivalType != QuestManager.get_festival_type(m_quest_category))
        {
            return false;
        }
        if (!string.IsNullOrEmpty(m_advisor_id) && (data.Advisor == null || data.Advisor.UniqueID != m_advisor_id))
        {
            return false;
        }
        if (m_tier_type != TierType.Invalid)
        {
            // Advisor events are matched by rarity: one star is Bronze up to four stars Platinum.
            TierType tier_type = (data.Advisor != null) ? (TierType)(int)data.Advisor.Rarity : data.TierType;
            if (tier_type != m_tier_type)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Adds progress up to Goal; reaching it completes the quest by play.
    /// </summary>
    public void update_progress(double delta)
    {
        if (delta <= 0 || Progress >= m_goal)
        {
            return;
        }

        Progress = Math.Min(m_goal, Progress + delta);

        if (Progress >= m_goal)
        {
            complete(QuestCompletionType.Gameplay);
        }
        else if (on_quest_progress_notice_event != null)
        {
            on_quest_progress_notice_event(this);
        }
    }

    /// <summary>
    /// Completes the quest for a quest token, or else for CompleteNowPrice; does nothing when
    /// neither can be paid.
    /// </summary>
    public void skip()
    {
        if (Progress >= m_goal)
        {
            return;
        }

        if (PlayerResourceManager.remove_amount(PlayerResourceType.TokenQuest, 1, PlayerResourceSource.QuestSkip))
        {
            complete(QuestCompletionType.TokenQuest);
        }
        else if (m_complete_now_price != null && PlayerResourceManager.remove_amount(m_complete_now_price, PlayerResourceSource.QuestSkip))
        {
            complete(QuestCompletionType.CurrencyPremium);
        }
    }

    public void complete_now_video()
    {
        if (Progress < m_goal)
        {
            complete(QuestCompletionType.Video);
        }
    }

    /// <summary>
    /// Pays the quest points and the reward of a completed quest.
    /// </summary>
    public void claim_rewards()
    {
        if (Progress < m_goal)
        {
            return;
        }

        PlayerResourceManager.add_amount(QuestPoints, PlayerResourceSource.Quest);
        if (Reward != null)
        {
            Reward.claim();
        }
        m_reward = null;

        if (on_quest_rewards_claimed_event != null)
        {
            on_quest_rewards_claimed_event(this);
        }
    }

    private void complete(QuestCompletionType completion_type)
    {
        Progress = m_goal;
        QuestCompletionType = completion_type;

        if (on_quest_progress_complete_event != null)
        {
            on_quest_progress_complete_event(this);
        }
    }

    //************************ Editor ***********************
    public void editor_validate(QuestCategory quest_category, LineageType lineage_type)
    {
        m_quest_category = quest_category;
        m_lineage_type = lineage_type;
        m_unique_id = null;
        base.editor_validate();
    }

    public void editor_increment_sort_weight()
    {
        ++m_sort_weight;
        m_unique_id = null;
    }
}
