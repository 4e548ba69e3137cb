/*
 * Runs a quest system that unlocks after an ArchBurger franchise purchase. build_data turns
 * serialized category definitions into static quest tables. setup restores the active list from
 * saved slot IDs. assign_quests fills free slots per category, by weighted random pick or by a
 * saved index for linear categories, then reschedules itself through one coroutine handle at the
 * nearest deadline. Game event listeners turn events into a QuestType plus arguments and feed
 * every relevant active quest through one shared QuestMetaData. Refresh, rare, daily reward and
 * acceleration timers are absolute times kept in SaveSystem, and claims advance indices and
 * counters before a new pass.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class QuestManager : MonoBehaviourSingletonTycoon<QuestManager>
{
    /// <summary>
    /// Raised from on_quest_point_changed_listener when the player's quest points reach the amount
    /// required for the current reward tier; handlers get no arguments.
    /// </summary>
    public static event Action on_quests_reward_available_event = null;
    /// <summary>
    /// Raised at the end of each assign_quests pass and after debug_cycle_quest_type, once the
    /// active list has been updated and saved.
    /// </summary>
    public static event Action on_quests_selected_event = null;

    public const FranchiseType FRANCHISE_REQUIRED = FranchiseType.ArchBurger;
    /// <summary>
    /// Number of save slots for active quests. setup reads and save_active_quests writes exactly
    /// this many keys, so quests beyond the twelfth in ActiveQuests aren't persisted.
    /// </summary>
    public const int MAX_QUEST_COUNT = 12;
    public const int MAX_QUEST_COUNT_STANDARD = 4;

    /// <summary>
    /// Format string for the per-slot save key. Slot numbers are formatted with two digits, so slot
    /// 3 becomes "QuestManager::ActiveQuest03".
    /// </summary>
    private const string SAVE_KEY_ACTIVE_QUESTS = "QuestManager::ActiveQuest{0}";
    private const string SAVE_KEY_CURRENT_DAILY_REWARD = "QuestManager::CurrentDailyReward";
    private const string SAVE_KEY_CURRENT_INDEX_EVENT = "QuestManager::CurrentIndexEvent";
    private const string SAVE_KEY_CURRENT_INDEX_FESTIVAL = "QuestManager::CurrentIndexFestival";
    private const string SAVE_KEY_CURRENT_INDEX_STORY = "QuestManager::CurrentIndexStory";
    private const string SAVE_KEY_NUM_ACCELERATE_QUEST_REFRESH = "QuestManager::NumAccelerateQuestRefresh";
    private const string SAVE_KEY_NUM_ACCELERATE_REWARD_DAILY = "QuestManager::NumAccelerateRewardDaily";
    private const string SAVE_KEY_NUM_QUESTS_COMPLETE_STANDARD = "QuestManager::NumQuestsCompleteStandard";
    private const string SAVE_KEY_NUM_REFRESH_LIFETIME = "QuestManager::NumRefreshLifetime";
    private const string SAVE_KEY_NUM_REWARDS_COLLECTED = "QuestManager::NumRewardsCollected";
    private const string SAVE_KEY_POINTS = "QuestManager::Points";
    private const string SAVE_KEY_TIER_TYPE_REWARD = "QuestManager::TierTypeReward";
    private const string SAVE_KEY_TIME_ACCELERATE_RESET = "QuestManager::TimeAccelerateReset";
    private const string SAVE_KEY_TIME_DAILY_AVAILABLE = "QuestManager::TimeDailyAvailable";
    private const string SAVE_KEY_TIME_DAILY_RESET = "QuestManager::TimeDailyReset";
    private const string SAVE_KEY_TIME_QUEST_RARE = "QuestManager::TimeQuestRare";
    private const string SAVE_KEY_TIME_QUEST_REFRESH = "QuestManager::TimeQuestRefresh";
    private const string SAVE_KEY_USED_CURRENCY_PREMIUM = "QuestManager::UsedCurrencyPremium";
    private const string SAVE_KEY_USED_TOKEN_QUEST = "QuestManager::UsedTokenQuest";
    private const string SAVE_KEY_USED_TOKEN_QUEST_REFRESH = "QuestManager::UsedTokenQuestRefresh";

    /// <summary>
    /// Delay in seconds passed to queue_assign_quests by setup and the state-change listeners. It
    /// replaces the timer-based delay, so the next assignment pass runs almost at once.
    /// </summary>
    private const double DELAY_OVERRIDE = 0.1;
    private const int COOLDOWN = 2;
    /// <summary>
    /// Range in days for the rare quest cooldown set by set_time_available_rare. With Unity's
    /// integer Random.Range the upper bound is exclusive, so the wait is 5 to 9 days.
    /// </summary>
    private const int COOLDOWN_RARE_MIN = 5;
    private const int COOLDOWN_RARE_MAX = 10;

    /// <summary>
    /// Refresh cost when the player owns at least one refresh token; otherwise get_refresh_price
    /// returns REFRESH_PRICE, 15 premium currency.
    /// </summary>
    private static readonly PlayerResourceDelta TOKEN_REFRESH = new PlayerResourceDelta(PlayerResourceType.TokenQuestRefresh, 1);
    private static readonly PlayerResourceDelta REFRESH_PRICE = new PlayerResourceDelta(PlayerResourceType.CurrencyPremium, 15);

    /// <summary>
    /// Installs older than this date have the story line marked complete in setup.
    /// </summary>
    private static readonly DateTime DATE_LEGACY = new DateTime(2018, 7, 4);

    /// <summary>
    /// Reward tier chosen in update_reward_data, indexed by NumRewardsCollected after it's
    /// incremented. The first collected reward sets Bronze (index 1), the second Silver and the
    /// third Gold. From the fourth on, the index is out of range and the tier is a weighted pick
    /// from m_quest_tiers.
    /// </summary>
    private static readonly TierType[] FIRST_TIER_TYPE = new TierType[]
    {
        TierType.Bronze,
        TierType.Bronze,
        TierType.Silver,
        TierType.Gold
    };

    /// <summary>
    /// Quests currently offered to the player, restored from save slots in setup and rebuilt by
    /// assign_quests. Many members iterate it without a null check, so setup must have set it
    /// before they run.
    /// </summary>
    public static List<QuestDefinition> ActiveQuests { get; private set; }
    /// <summary>
    /// Debug overrides. Each is Invalid in normal play, and only the debug cycle methods change
    /// them.
    /// </summary>
    public static QuestCategory DebugQuestCategoryRare { get; private set; }
    public static QuestType DebugQuestType { get; private set; }
    public static TierType DebugTierType { get; private set; }
    /// <summary>
    /// Index of the next daily reward in the current day: 0, 1 or 2, or -1 once all daily rewards
    /// for the day are taken. Every read and write goes straight to SaveSystem.
    /// </summary>
    public static int CurrentDailyReward
    {
        get
        {
            return SaveSystem.get_int(SAVE_KEY_CURRENT_DAILY_REWARD);
        }
        private set
        {
            SaveSystem.set_int(SAVE_KEY_CURRENT_DAILY_REWARD, value);
        }
    }
    /// <summary>
    /// Saved positions in the linear quest lists for the video event and festival categories.
    /// fetch_quest_linear reads them, the claim listener advances them, and they're reset to 0 when
    /// the matching feature state becomes Invalid.
    /// </summary>
    public static int CurrentIndexEvent
    {
        get
        {
            return SaveSystem.get_int(SAVE_KEY_CURRENT_INDEX_EVENT);
        }
        private set
        {
            SaveSystem.set_int(SAVE_KEY_CURRENT_INDEX_EVENT, value);
        }
    }
    public static int CurrentIndexFestival
    {
        get
        {
            return SaveSystem.get_int(SAVE_KEY_CURRENT_INDEX_FESTIVAL);
        }
        private set
        {
            SaveSystem.set_int(SAVE_KEY_CURRENT_INDEX_FESTIVAL, value);
        }
    }
    /// <summary>
    /// Saved position in the story quest list. Once it reaches the list length, IsStoryComplete is
    /// true and the story category yields no further quest.
    /// </summary>
    public static int CurrentIndexStory
    {
        get
        {
            return SaveSystem.get_int(SAVE_KEY_CURRENT_INDEX_STORY);
        }
        private set
        {
            SaveSystem.set_int(SAVE_KEY_CURRENT_INDEX_STORY, value);
        }
    }
    /// <summary>
    /// Empty while the feature is unlocked, otherwise the localized locked text.
    /// </summary>
    public static string DescriptionUnavailable
    {
        get
        {
            if(IsAvailable)
            {
                return string.Empty;
            }
            return Localization.Get("DESCRIPTION_LOCKED_KEEP_PLAYING");
        }
    }
    /// <summary>
    /// The quest feature unlocks once the player has bought at least one ArchBurger franchise.
    /// Assignment, refresh, progress and rewards all return early while this is false.
    /// </summary>
    public static bool IsAvailable
    {
        get
        {
            return (Statistics.get_num_purchases(FranchiseType.ArchBurger) > 0);
        }
    }
    /// <summary>
    /// The getter first runs refresh_daily_timers, so the daily counters are reset if the reset
    /// time has passed. It then compares the count with the serialized daily limit and also
    /// requires a network connection. Example: with a limit of 3 and 3 accelerations used today, it
    /// returns false until the next reset.
    /// </summary>
    public static bool IsAvailableAccelerateQuestRefresh
    {
        get
        {
            refresh_daily_timers();
            return (IsAvailable && NetworkStateManager.isConnected && NumAccelerateQuestRefresh < MonoBehaviourSingletonTycoon<QuestManager>.Data.m_limit_quest_refresh);
        }
    }
    /// <summary>
    /// Same pattern as the quest refresh check, using m_limit_reward_reward as the daily cap for
    /// daily reward accelerations.
    /// </summary>
    public static bool IsAvailableAccelerateRewardDaily
    {
        get
        {
            refresh_daily_timers();
            return (IsAvailable && NetworkStateManager.isConnected && NumAccelerateRewardDaily < MonoBehaviourSingletonTycoon<QuestManager>.Data.m_limit_reward_reward);
        }
    }
    /// <summary>
    /// True when owned quest points meet the goal for the current reward tier. Example: with
    /// TierTypeReward Silver and a silver goal of 500, 500 points or more is enough.
    /// </summary>
    public static bool IsRewardAvailable
    {
        get
        {
            return (IsAvailable && PlayerResourceManager.get_amount(PlayerResourceType.QuestPoint) >= s_quest_point_goals[TierTypeReward]);
        }
    }
    /// <summary>
    /// Needs a valid daily index (-1 means all three rewards were taken today) and an elapsed wait.
    /// Reading SecondsRemainingRewardDaily also runs refresh_daily_timers, which can reset the
    /// index to 0 at the day boundary.
    /// </summary>
    public static bool IsRewardDailyAvailable
    {
        get
        {
            return (IsAvailable && CurrentDailyReward != -1 && SecondsRemainingRewardDaily <= 0);
        }
    }
    /// <summary>
    /// Compares against the length of the sorted story array built by build_data, so setting
    /// CurrentIndexStory to that length marks the story finished.
    /// </summary>
    public static bool IsStoryComplete
    {
        get
        {
            return (CurrentIndexStory >= s_quests_category[QuestCategory.Story].Length);
        }
    }
    /// <summary>
    /// Number of standard quests claimed in the current refresh period. assign_quests subtracts it
    /// from the standard slot count and resets it to 0 when the refresh timer runs out.
    /// </summary>
    public static int NumQuestsCompleteStandard
    {
        get
        {
            return SaveSystem.get_int(SAVE_KEY_NUM_QUESTS_COMPLETE_STANDARD);
        }
        private set
        {
            SaveSystem.set_int(SAVE_KEY_NUM_QUESTS_COMPLETE_STANDARD, value);
        }
    }
    public static int NumQuestPointDaily
    {
        get
        {
            return MonoBehaviourSingletonTycoon<QuestManager>.Data.m_rewards_daily_points;
        }
    }
    /// <summary>
    /// Lifetime count of quest crate rewards collected. update_reward_data increments it and uses
    /// it to index FIRST_TIER_TYPE.
    /// </summary>
    public static int NumRewardsCollected
    {
        get
        {
            return SaveSystem.get_int(SAVE_KEY_NUM_REWARDS_COLLECTED);
        }
        private set
        {
            SaveSystem.set_int(SAVE_KEY_NUM_REWARDS_COLLECTED, value);
        }
    }
    public static int NumRefreshesLifetime
    {
        get
        {
            return SaveSystem.get_int(SAVE_KEY_NUM_REFRESH_LIFETIME);
        }
        private set
        {
            SaveSystem.set_int(SAVE_KEY_NUM_REFRESH_LIFETIME, value);
        }
    }
    /// <summary>
    /// Accelerations used since the last daily reset; refresh_daily_timers zeroes both counters
    /// once TimeAccelerateReset has passed.
    /// </summary>
    public static int NumAccelerateQuestRefresh
    {
        get
        {
            return SaveSystem.get_int(SAVE_KEY_NUM_ACCELERATE_QUEST_REFRESH);
        }
        private set
        {
            SaveSystem.set_int(SAVE_KEY_NUM_ACCELERATE_QUEST_REFRESH, value);
        }
    }
    public static int NumAccelerateRewardDaily
    {
        get
        {
            return SaveSystem.get_int(SAVE_KEY_NUM_ACCELERATE_REWARD_DAILY);
        }
        private set
        {
            SaveSystem.set_int(SAVE_KEY_NUM_ACCELERATE_REWARD_DAILY, value);
        }
    }
    /// <summary>
    /// Runs refresh_daily_timers before reading, so a crossed day boundary makes the reward
    /// available immediately. The result is clamped at 0, so a past time reads as 0 rather than
    /// negative.
    /// </summary>
    public static double SecondsRemainingRewardDaily
    {
        get
        {
            refresh_daily_timers();
            return Math.Max(0d, (TimeDailyRewardAvailable - Main.CurrentTime));
        }
    }
    public static double SecondsAccelerateRefresh
    {
        get
        {
            return MonoBehaviourSingletonTycoon<QuestManager>.Data.m_seconds_accelerate_refresh;
        }
    }
    public static double SecondsAccelerateReward
    {
        get
        {
            return MonoBehaviourSingletonTycoon<QuestManager>.Data.m_seconds_accelerate_reward;
        }
    }
    /// <summary>
    /// Remaining wait before a rare quest may be assigned, never negative. With no saved value, the
    /// TimeRareAvailable getter yields a time one year ahead, so this reads about 31536000 on fresh
    /// data.
    /// </summary>
    public static double SecondsRemainingQuestRare
    {
        get
        {
            return Math.Max(0d, (TimeRareAvailable - Main.CurrentTime));
        }
    }
    public static double SecondsRemainingQuestRefresh
    {
        get
        {
            return Math.Max(0d, (TimeQuestRefresh - Main.CurrentTime));
        }
    }
    /// <summary>
    /// Tier of the next quest crate reward, with Bronze passed as the value for a missing key.
    /// </summary>
    public static TierType TierTypeReward
    {
        get
        {
            return SaveSystem.get_enum<TierType>(SAVE_KEY_TIER_TYPE_REWARD, TierType.Bronze);
        }
        private set
        {
            SaveSystem.set_enum(SAVE_KEY_TIER_TYPE_REWARD, value);
        }
    }
    /// <summary>
    /// Returns the tier of the first rare quest found in the active list, or Invalid when none is
    /// active.
    /// </summary>
    public static TierType TierTypeRare
    {
        get
        {
            int num = ActiveQuests.Count;
            for(int i = 0; i < num; i++)
            {
                switch(ActiveQuests[i].QuestCategory)
                {
                    case QuestCategory.RareBronze: return TierType.Bronze;
                    case QuestCategory.RareSilver: return TierType.Silver;
                    case QuestCategory.RareGold: return TierType.Gold;
                    case QuestCategory.RarePlatinum: return TierType.Platinum;
                }
            }
            return TierType.Invalid;
        }
    }
    /// <summary>
    /// Absolute times in the units of Main.CurrentTime; the Seconds* properties subtract
    /// Main.CurrentTime from them.
    /// </summary>
    public static double TimeDailyRewardAvailable
    {
        get
        {
            return SaveSystem.get_double(SAVE_KEY_TIME_DAILY_AVAILABLE);
        }
        private set
        {
            SaveSystem.set_double(SAVE_KEY_TIME_DAILY_AVAILABLE, value);
        }
    }
    public static double TimeDailyRewardReset
    {
        get
        {
            return SaveSystem.get_double(SAVE_KEY_TIME_DAILY_RESET);
        }
        private set
        {
            SaveSystem.set_double(SAVE_KEY_TIME_DAILY_RESET, value);
        }
    }
    public static double TimeQuestRefresh
    {
        get
        {
            return SaveSystem.get_double(SAVE_KEY_TIME_QUEST_REFRESH);
        }
        private set
        {
            SaveSystem.set_double(SAVE_KEY_TIME_QUEST_REFRESH, value);
        }
    }
    /// <summary>
    /// The second argument is the value used when the key is missing: current time plus 31536000
    /// seconds (365 days). This keeps rare quests locked until set_time_available_rare stores a
    /// real time.
    /// </summary>
    public static double TimeRareAvailable
    {
        get
        {
            return SaveSystem.get_double(SAVE_KEY_TIME_QUEST_RARE, Main.CurrentTime + 31536000d);
        }
        private set
        {
            SaveSystem.set_double(SAVE_KEY_TIME_QUEST_RARE, value);
        }
    }
    public static double TimeAccelerateReset
    {
        get
        {
            return SaveSystem.get_double(SAVE_KEY_TIME_ACCELERATE_RESET);
        }
        private set
        {
            SaveSystem.set_double(SAVE_KEY_TIME_ACCELERATE_RESET, value);
        }
    }
    /// <summary>
    /// Ratio of summed progress to summed goal across active quests, skipping nulls. Example: goals
    /// 10 and 20 with progress 5 and 10 give 15 / 30 = 0.5. The divisor is at least 1, so an empty
    /// list gives 0.
    /// </summary>
    public static double TotalProgressPercent
    {
        get
        {
            double goal = 0f;
            double progress = 0f;

            for(int i = 0; i < ActiveQuests.Count; i++)
            {
                QuestDefinition quest = ActiveQuests[i];

                if(quest == null) continue;

                goal += quest.Goal;
                progress += quest.Progress;
            }

            return (progress / Math.Max(1, goal));
        }
    }
    /// <summary>
    /// Set when quests were completed or refreshed with premium currency or tokens since the last
    /// crate reward. get_reward excludes the matching resource from the crate, and
    /// update_reward_data clears all three flags.
    /// </summary>
    public static bool UsedCurrencyPremium
    {
        get
        {
            return SaveSystem.get_bool(SAVE_KEY_USED_CURRENCY_PREMIUM);
        }
        private set
        {
            SaveSystem.set_bool(SAVE_KEY_USED_CURRENCY_PREMIUM, value);
        }
    }
    public static bool UsedTokenQuest
    {
        get
        {
            return SaveSystem.get_bool(SAVE_KEY_USED_TOKEN_QUEST);
        }
        private set
        {
            SaveSystem.set_bool(SAVE_KEY_USED_TOKEN_QUEST, value);
        }
    }
    public static bool UsedTokenQuestRefresh
    {
        get
        {
            return SaveSystem.get_bool(SAVE_KEY_USED_TOKEN_QUEST_REFRESH);
        }
        private set
        {
            SaveSystem.set_bool(SAVE_KEY_USED_TOKEN_QUEST_REFRESH, value);
        }
    }

    /// <summary>
    /// Static tables built by build_data from the serialized definitions: quests per category
    /// sorted by weight, quest points per category, point goals per tier, the rare category
    /// definitions for the weighted pick, and the flat list of all quests.
    /// </summary>
    private static Dictionary<QuestCategory, QuestDefinition[]> s_quests_category = null;
    private static Dictionary<QuestCategory, double> s_quest_points = null;
    private static Dictionary<TierType, double> s_quest_point_goals = null;
    private static QuestDefinitionCategory[] s_category_rare = null;
    private static QuestDefinition[] s_quests = null;

    /// <summary>
    /// Save keys for each active-quest slot, filled by setup before save_active_quests can use
    /// them.
    /// </summary>
    private static string[] s_save_keys_active_quests = new string[MAX_QUEST_COUNT];
    /// <summary>
    /// Single shared event description, filled by update_quest_progress, read by each quest and
    /// cleared afterwards.
    /// </summary>
    private static QuestMetaData s_meta_data = new QuestMetaData();
    /// <summary>
    /// Handle for the pending assign_quests call. It is passed by reference to wait_to_call and set
    /// to null in on_stop_all_coroutines.
    /// </summary>
    private static Coroutine s_coroutine_assign_quests = null;

    /// <summary>
    /// Serialized data on the singleton instance; static members reach it through
    /// MonoBehaviourSingletonTycoon&lt;QuestManager&gt;.Data.
    /// </summary>
    [SerializeField] private List<QuestDefinitionCategory> m_definitions = null;
    [SerializeField] private List<RewardTierDefinition> m_rewards_daily = null;
    [SerializeField] private List<QuestTier> m_quest_tiers = null;
    
    [SerializeField] private int m_limit_quest_refresh = 0;
    [SerializeField] private int m_limit_reward_reward = 0;
    [SerializeField] private int m_rewards_daily_points = 0;
    [SerializeField] private int m_quest_points_bronze = 0;
    [SerializeField] private int m_quest_points_silver = 0;
    [SerializeField] private int m_quest_points_gold = 0;
    [SerializeField] private int m_seconds_accelerate_refresh = 0;
    [SerializeField] private int m_seconds_accelerate_reward = 0;
    [SerializeField] private int m_seconds_quest_refresh = 0;

    /// <summary>
    /// Returns the live story array, so editor code that changes its elements changes the table
    /// used at run time.
    /// </summary>
    public QuestDefinition[] editor_get_quests_story()
    {
        return s_quests_category[QuestCategory.Story];
    }

    /// <summary>
    /// Setup order matters. Listeners come first, then build_data must fill s_quests and
    /// s_quests_category before the per-quest setup loop and the story and slot lookups read them.
    /// </summary>
    public static void setup()
    {
        add_listeners();
        MonoBehaviourSingletonTycoon<QuestManager>.Data.build_data();

        DebugQuestCategoryRare = QuestCategory.Invalid;
        DebugQuestType = QuestType.Invalid;
        DebugTierType = TierType.Invalid;
        // Initial capacity 6 (MAX_QUEST_COUNT shifted right by one); the list still grows past
        // that if needed.
        ActiveQuests = new List<QuestDefinition>(QuestManager.MAX_QUEST_COUNT >> 1);

        for(int i = 0; i < s_quests.Length; i++)
        {
            s_quests[i].setup();
        }

        // Older installs skip the story line by jumping the index to its end.
        if(Main.InstallDate < DATE_LEGACY && !IsStoryComplete)
        {
            CurrentIndexStory = s_quests_category[QuestCategory.Story].Length;
        }

        // Once the story is done, any rare wait longer than 864000 seconds (10 days), such as the
        // one-year default, is replaced by a new 5 to 9 day cooldown.
        if(IsStoryComplete && SecondsRemainingQuestRare > 864000d)
        {
            set_time_available_rare();
        }

        for(int i = 0; i < MAX_QUEST_COUNT; i++)
        {
            // Builds the key for slot i and loads its saved quest ID. Empty slots and IDs no
            // longer found in s_quests are skipped, so the restored list keeps slot order but can
            // be shorter than the number of saved IDs.
            s_save_keys_active_quests[i] = string.Format(SAVE_KEY_ACTIVE_QUESTS, i.ToString("00"));
            string quest_id = SaveSystem.get_string(s_save_keys_active_quests[i]);

            if(string.IsNullOrEmpty(quest_id))
            {
                continue;
            }

            QuestDefinition quest = Array.Find(s_quests, x => (x.UniqueID == quest_id));

            if(quest != null)
            {
                ActiveQuests.Add(quest);
            }
        }

        // Video event progress restarts from the first quest when the feature is Invalid at
        // startup.
        if(VideoEventManager.FeatureState == FeatureState.Invalid)
        {
            CurrentIndexEvent = 0;
        }

        // Runs the first assignment pass after the short DELAY_OVERRIDE delay instead of calling
        // it directly.
        queue_assign_quests(DELAY_OVERRIDE);
    }
    
    /// <summary>
    /// Removes every handler before adding it, so calling setup again doesn't subscribe twice; in
    /// C#, removing a handler that isn't subscribed does nothing.
    /// </summary>
    private static void add_listeners()
    {
        remove_listeners();

        AdvisorBase.on_advisor_count_changed_event        += on_advisor_count_changed_listener;
        BuildingBase.on_building_purchase_event           += on_building_purchase_listener;
        BuildingBase.on_building_upgraded_event           += on_building_upgraded_listener;
        BuildingHouse.on_house_tap_event                  += on_house_tap_listener;
        FestivalManager.on_festival_asset_bundles_on_disk_event += on_festival_asset_bundles_on_disk_listener;
        FestivalManager.on_festival_state_changed_event   += on_festival_state_changed_listener;
        LuckyEventManager.on_lucky_event_accepted_event   += on_lucky_event_accepted_listener;
        Main.on_game_unpause_event                        += on_game_unpause_listener;
        PerkPrestige.on_perk_activated_event              += on_perk_activated_listener;
        PlayerManager.on_player_prestige_complete_event   += on_player_prestige_complete_listener;
        PlayerResource.on_crate_key_changed_event         += on_crate_key_changed_listener;
        PlayerResource.on_currency_gold_empire_changed_event   += on_currency_gold_empire_changed_listener;
        PlayerResource.on_currency_festival_changed_event += on_currency_festival_changed_listener;
        PlayerResource.on_currency_premium_changed_event  += on_currency_premium_changed_listener;
        PlayerResource.on_quest_point_changed_event       += on_quest_point_changed_listener;
        ProfitBoostManager.on_profit_boost_activated_event += on_profit_boost_activated_listener;
        ProfitBoostManager.on_profit_boost_upgraded_event += on_profit_boost_upgraded_listener;
        QuestDefinition.on_quest_progress_complete_event  += on_quest_progress_complete_listener;
        QuestDefinition.on_quest_rewards_claimed_event    += on_quest_rewards_claimed_listener;
        RewardBase.on_reward_claim_event                  += on_reward_claim_listener;
        TournamentManager.on_tournament_enroll_event      += on_tournament_enroll_listener;
        TournamentManager.on_tournament_state_changed_event += on_tournament_state_changed_listener;
        VideoEventManager.on_video_event_state_changed_event += on_video_event_state_changed_listener;
    }

    private static void remove_listeners()
    {
        AdvisorBase.on_advisor_count_changed_event        -= on_advisor_count_changed_listener;
        BuildingBase.on_building_purchase_event           -= on_building_purchase_listener;
        BuildingBase.on_building_upgraded_event           -= on_building_upgraded_listener;
        BuildingHouse.on_house_tap_event                  -= on_house_tap_listener;
        FestivalManager.on_festival_asset_bundles_on_disk_event -= on_festival_asset_bundles_on_disk_listener;
        FestivalManager.on_festival_state_changed_event   -= on_festival_state_changed_listener;
        LuckyEventManager.on_lucky_event_accepted_event   -= on_lucky_event_accepted_listener;
        Main.on_game_unpause_event                        -= on_game_unpause_listener;
        PerkPrestige.on_perk_activated_event              -= on_perk_activated_listener;
        PlayerManager.on_player_prestige_complete_event   -= on_player_prestige_complete_listener;
        PlayerResource.on_crate_key_changed_event         -= on_crate_key_changed_listener;
        PlayerResource.on_currency_gold_empire_changed_event   -= on_currency_gold_empire_changed_listener;
        PlayerResource.on_currency_festival_changed_event -= on_currency_festival_changed_listener;
        PlayerResource.on_currency_premium_changed_event  -= on_currency_premium_changed_listener;
        PlayerResource.on_quest_point_changed_event       -= on_quest_point_changed_listener;
        ProfitBoostManager.on_profit_boost_activated_event -= on_profit_boost_activated_listener;
        ProfitBoostManager.on_profit_boost_upgraded_event -= on_profit_boost_upgraded_listener;
        QuestDefinition.on_quest_progress_complete_event  -= on_quest_progress_complete_listener;
        QuestDefinition.on_quest_rewards_claimed_event    -= on_quest_rewards_claimed_listener;
        RewardBase.on_reward_claim_event                  -= on_reward_claim_listener;
        TournamentManager.on_tournament_enroll_event      -= on_tournament_enroll_listener;
        TournamentManager.on_tournament_state_changed_event -= on_tournament_state_changed_listener;
        VideoEventManager.on_video_event_state_changed_event -= on_video_event_state_changed_listener;
    }

    /// <summary>
    /// Instance method because it reads the serialized fields. It replaces all static tables on
    /// each call, so rerunning it from editor_validate starts over. Each category's quests are
    /// collected across its lineages, sorted with SortType.Weight and stored by category, while
    /// quest_full_list keeps them in definition order for s_quests.
    /// </summary>
    private void build_data()
    {
        List<QuestDefinitionCategory> definitions_rare = new List<QuestDefinitionCategory>(4);
        List<QuestDefinition> quest_full_list = new List<QuestDefinition>(m_definitions.Count * 2);

        s_quests_category = new Dictionary<QuestCategory, QuestDefinition[]>(m_definitions.Count);
        s_quest_points = new Dictionary<QuestCategory, double>(m_definitions.Count);

        for(int a = 0; a < m_definitions.Count; a++)
        {
            QuestDefinitionCategory definition = m_definitions[a];
            List<QuestDefinition> quest_list = new List<QuestDefinition>(definition.DefinitionsLineage.Count * 5);
            List<QuestDefinitionLineage> lineage_definitions = definition.DefinitionsLineage;

            for(int b = 0; b < lineage_definitions.Count; b++)
            {
                QuestDefinitionLineage lineage_definition = lineage_definitions[b];

                quest_full_list.AddRange(lineage_definition.Quests);
                quest_list.AddRange(lineage_definition.Quests);
            }

            quest_list.sort(SortType.Weight);
            s_quest_points[definition.QuestCategory] = definition.QuestPoints;
            s_quests_category[definition.QuestCategory] = quest_list.ToArray();

            if(is_rare(definition.QuestCategory))
            {
                definitions_rare.Add(definition);
            }
        }

        s_category_rare = definitions_rare.ToArray();
        // An empty array for Invalid lets lookups such as s_quests_category[QuestCategory.Invalid]
        // return no quests instead of throwing.
        s_quests_category[QuestCategory.Invalid] = new QuestDefinition[0];
        s_quests = quest_full_list.ToArray();

        // Only Bronze, Silver and Gold goals come from the serialized fields. pad_missing_enums is
        // then called with 0 on both point tables, which the tests rely on when they index every
        // QuestCategory and TierType.
        s_quest_point_goals = new Dictionary<TierType, double>()
        {
            { TierType.Bronze, m_quest_points_bronze },
            { TierType.Silver, m_quest_points_silver },
            { TierType.Gold, m_quest_points_gold }
        };

        GameHelperTycoon.pad_missing_enums(s_quest_points, 0);
        GameHelperTycoon.pad_missing_enums(s_quest_point_goals, 0);
    }

    /// <summary>
    /// Rebuilds the tables, then walks the sorted story quests. Wherever two neighbours share a
    /// sort weight, editor_increment_sort_weight is called on every quest from the second of the
    /// pair to the end. The array isn't re-sorted during the walk. The daily reward list is
    /// validated afterwards.
    /// </summary>
    public override void editor_validate()
    {
        build_data();

        QuestDefinition[] quests_story = s_quests_category[QuestCategory.Story];

        for(int i = 0; i < quests_story.Length - 1; i++)
        {
            QuestDefinition quest_current = quests_story[i];
            QuestDefinition quest_next = quests_story[i + 1];

            if(quest_current.SortWeight == quest_next.SortWeight)
            {
                for(int j = i + 1; j < quests_story.Length; j++)
                {
                    quests_story[j].editor_increment_sort_weight();
                }
            }
        }

        GameHelperTycoon.editor_validate(m_rewards_daily);
    }

    /// <summary>
    /// Uses the serialized per-use acceleration amount.
    /// </summary>
    public static bool accelerate_quest_refresh()
    {
        return accelerate_quest_refresh(MonoBehaviourSingletonTycoon<QuestManager>.Data.m_seconds_accelerate_refresh);
    }

    /// <summary>
    /// Returns false without changes for a non-positive amount or when the refresh timer has
    /// already run out. Otherwise it pulls TimeQuestRefresh earlier and reschedules; passing 0
    /// means no override, so the delay is computed from the shortened timer. Example: 3600 seconds
    /// left and 1800 accelerated leaves 1800, and the next pass is queued at most 1800 seconds
    /// away. The daily limit is checked in IsAvailableAccelerateQuestRefresh, not here.
    /// </summary>
    public static bool accelerate_quest_refresh(double seconds)
    {
        if(seconds <= 0)
        {
            return false;
        }

        if(SecondsRemainingQuestRefresh <= 0)
        {
            return false;
        }

        NumAccelerateQuestRefresh++;
        TimeQuestRefresh -= seconds;

        queue_assign_quests(0d);

        return true;
    }

    public static bool accelerate_reward_daily()
    {
        return accelerate_reward_daily(MonoBehaviourSingletonTycoon<QuestManager>.Data.m_seconds_accelerate_reward);
    }

    /// <summary>
    /// Same checks as accelerate_quest_refresh. Moving the daily reward time earlier needs no
    /// rescheduling, because availability is read from the timer on demand.
    /// </summary>
    public static bool accelerate_reward_daily(double seconds)
    {
        if(seconds <= 0)
        {
            return false;
        }

        if(SecondsRemainingRewardDaily <= 0)
        {
            return false;
        }

        NumAccelerateRewardDaily++;
        TimeDailyRewardAvailable -= seconds;

        return true;
    }

    /// <summary>
    /// Picks one quest for the category, possibly null, and hands it to the overload below.
    /// </summary>
    private static void assign_quest(QuestCategory quest_category)
    {
        assign_quest(fetch_quest(quest_category));
    }

    /// <summary>
    /// Null or already active quests are ignored, which is how repeated picks in assign_quests are
    /// deduplicated. An assigned rare quest pushes the rare timer a year ahead so no other rare
    /// quest is offered meanwhile; the claim listener later sets the real cooldown. Tap currency
    /// quests also reset the matching forced tap state in TapManager.
    /// </summary>
    private static void assign_quest(QuestDefinition quest)
    {
        if(quest == null || is_active(quest))
        {
            return;
        }

        quest.activate();
        quest.localize_strings();
        ActiveQuests.Add(quest);

        if(is_rare(quest))
        {
            TimeRareAvailable = (Main.CurrentTime + 31536000d);
        }

        if(quest.QuestType == QuestType.TapCurrencyGoldEmpire)
        {
            TapManager.reset_forced_currency_gold_empire();
        }

        if(quest.QuestType == QuestType.TapCurrencyPremium)
        {
            TapManager.reset_forced_currency_premium();
        }
    }
    
    /// <summary>
    /// Main assignment pass. It keeps the refresh timer within one period of now (unless
    /// Main.IsTimeCheater), starts a new period when the timer runs out, and drops expired quests.
    /// It then fills each category up to its unlocked count. Finally it saves the slots, queues the
    /// next pass and raises on_quests_selected_event.
    /// </summary>
    private static void assign_quests()
    {
        if(!IsAvailable)
        {
            return;
        }

        // A refresh time further ahead than one full period, for example after the device clock
        // moved back, is pulled back to now plus one period.
        if(TimeQuestRefresh - Main.CurrentTime > MonoBehaviourSingletonTycoon<QuestManager>.Data.m_seconds_quest_refresh && !Main.IsTimeCheater)
        {
            TimeQuestRefresh = Main.CurrentTime + MonoBehaviourSingletonTycoon<QuestManager>.Data.m_seconds_quest_refresh;
        }

        // A new refresh period also clears the count of standard quests completed, so all standard
        // slots open again.
        if(SecondsRemainingQuestRefresh <= 0)
        {
            TimeQuestRefresh = Main.CurrentTime + MonoBehaviourSingletonTycoon<QuestManager>.Data.m_seconds_quest_refresh;
            NumQuestsCompleteStandard = 0;
        }

        remove_expired_quests();

        // A rare category is drawn by weight only once the rare cooldown has elapsed, and every
        // other rare category is skipped below. get_num_unlocked then gives 1 only if the drawn
        // tier matches the player's rare progress (or four rares are done), so a draw can yield no
        // rare quest this pass.
        QuestCategory category_rare = (SecondsRemainingQuestRare <= 0) ? s_category_rare.get_random_weighted_entry().QuestCategory : QuestCategory.Invalid;

        if(DebugQuestCategoryRare != QuestCategory.Invalid)
        {
            category_rare = DebugQuestCategoryRare;
        }

        for(int c = 0; c < EnumList.QUEST_CATEGORY.Length; c++)
        {
            QuestCategory quest_category = EnumList.QUEST_CATEGORY[c];

            if(is_rare(quest_category) && quest_category != category_rare)
            {
                continue;
            }

            // Festival categories only count while festivals are Active and the category matches
            // the running festival; video event quests need an Active video event.
            if(is_festival(quest_category) && (FestivalManager.FeatureState != FeatureState.Active || get_festival_type(quest_category) != FestivalManager.ActiveFestival))
            {
                continue;
            }

            if(quest_category == QuestCategory.VideoEvent && VideoEventManager.FeatureState != FeatureState.Active)
            {
                continue;
            }

            // Slots to fill = unlocked count, minus standard quests completed this period
            // (standard category only), minus quests of this category already active. Example: 4
            // standard unlocked, 1 completed and 2 active leaves 1 to assign.
            int num_unlocked = get_num_unlocked(quest_category);

            if(quest_category == QuestCategory.Standard)
            {
                num_unlocked -= NumQuestsCompleteStandard;
            }

            if(num_unlocked <= 0)
            {
                continue;
            }

            for(int i = 0; i < ActiveQuests.Count; i++)
            {
                if(ActiveQuests[i].QuestCategory == quest_category)
                {
                    num_unlocked--;
                }
            }

            // Each iteration fetches a new pick. A duplicate of an active quest or a null is
            // dropped by assign_quest, so a pass can add fewer quests than computed. Linear
            // categories can only add their current quest.
            for(int a = 0; a < num_unlocked; a++)
            {
                assign_quest(quest_category);
            }
        }

        // Saving before queuing means the slots hold the list the next pass starts from. With no
        // override, queue_assign_quests schedules the pass at the nearest timer.
        save_active_quests();
        queue_assign_quests();

        if(on_quests_selected_event != null)
        {
            on_quests_selected_event();
        }
    }

    /// <summary>
    /// Calls to these debug methods are removed unless DEBUG or UNITY_EDITOR is defined, as set by
    /// the Conditional attributes.
    /// </summary>
    [System.Diagnostics.Conditional("DEBUG")]
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    public static void debug_assign_quest(QuestDefinition quest)
    {
        if(is_active(quest))
        {
            return;
        }

        assign_quest(quest);
    }

    [System.Diagnostics.Conditional("DEBUG")]
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    public static void debug_assign_quest(QuestType quest_type)
    {
        // Picks the first quest of the given type that isn't active; a null result is ignored by
        // assign_quest.
        QuestDefinition quest_definition = Array.Find(s_quests, x => (x.QuestType == quest_type && !is_active(x)));
        assign_quest(quest_definition);
    }

    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    [System.Diagnostics.Conditional("DEBUG")]
    public static void debug_assign_quests()
    {
        // Resets the reward tier to Bronze and runs a full assignment pass.
        TierTypeReward = TierType.Bronze;
        assign_quests();
    }

    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    [System.Diagnostics.Conditional("DEBUG")]
    public static void debug_clear_daily_limits()
    {
        NumAccelerateQuestRefresh = 0;
        NumAccelerateRewardDaily = 0;
    }

    [System.Diagnostics.Conditional("DEBUG")]
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    public static void debug_clear_data()
    {
        // Clears memory and every save key with the quest prefixes, then reassigns from the
        // cleared state.
        ActiveQuests.Clear();

        SaveSystem.delete_matching_keys("QuestManager::");
        SaveSystem.delete_matching_keys("Quest::");

        assign_quests();
    }

    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    [System.Diagnostics.Conditional("DEBUG")]
    public static void debug_cycle_quest_category_rare()
    {
        // Cycles RareBronze, RareSilver, RareGold, RarePlatinum, Invalid and back. The chosen
        // category replaces the weighted rare draw in assign_quests.
        switch(DebugQuestCategoryRare)
        {
            case QuestCategory.RareBronze: DebugQuestCategoryRare = QuestCategory.RareSilver; break;
            case QuestCategory.RareSilver: DebugQuestCategoryRare = QuestCategory.RareGold; break;
            case QuestCategory.RareGold: DebugQuestCategoryRare = QuestCategory.RarePlatinum; break;
            case QuestCategory.RarePlatinum: DebugQuestCategoryRare = QuestCategory.Invalid; break;
            case QuestCategory.Invalid: DebugQuestCategoryRare = QuestCategory.RareBronze; break;
        }
    }

    [System.Diagnostics.Conditional("DEBUG")]
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    public static void debug_cycle_quest_type(QuestCategory quest_category)
    {
        // Removes the category's active quests, then searches QUEST_TYPE after the current debug
        // type for the first type with a positive-weight quest in this category. Array.IndexOf
        // gives -1 for a type not in the list, so the search then starts at the beginning. If
        // nothing qualifies, the debug type stays Invalid and fetch_quest falls back to a weighted
        // pick.
        QuestDefinition[] definitions = s_quests_category[quest_category];
        ActiveQuests.RemoveAll(x => (x.QuestCategory == quest_category));

        int index = Array.IndexOf(EnumList.QUEST_TYPE, DebugQuestType) + 1;
        DebugQuestType = QuestType.Invalid;

        for(int i = index; DebugQuestType == QuestType.Invalid && i < EnumList.QUEST_TYPE.Length; i++)
        {
            QuestType quest_type = EnumList.QUEST_TYPE[i];
            QuestDefinition[] quests = Array.FindAll(definitions, x => (x.QuestType == quest_type));

            foreach(QuestDefinition quest in quests)
            {
                // cache_weight runs before Weight is read.
                quest.cache_weight();

                if(quest.Weight > 0)
                {
                    DebugQuestType = quest_type;
                    break;
                }
            }
        }

        assign_quest(quest_category);
        save_active_quests();

        if(on_quests_selected_event != null)
        {
            on_quests_selected_event();
        }
    }

    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    [System.Diagnostics.Conditional("DEBUG")]
    public static void debug_cycle_tier_type()
    {
        // Cycles Bronze, Silver, Gold, Invalid. While the value isn't Invalid, update_reward_data
        // uses it in place of its normal tier choice.
        switch(DebugTierType)
        {
            case TierType.Bronze: DebugTierType = TierType.Silver; break;
            case TierType.Silver: DebugTierType = TierType.Gold; break;
            case TierType.Gold: DebugTierType = TierType.Invalid; break;
            case TierType.Invalid: DebugTierType = TierType.Bronze; break;
        }
    }

    /// <summary>
    /// Not conditional: returns null outside debug builds.
    /// </summary>
    public static QuestDefinition[] debug_get_quests(QuestCategory quest_category)
    {
        return (DebugManager.IsDebugBuild) ? s_quests_category[quest_category] : null;
    }

    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    [System.Diagnostics.Conditional("DEBUG")]
    public static void debug_increment_taps(int count, bool is_critical)
    {
        // Feeds taps straight into progress tracking for the active lineage, in the same way
        // on_house_tap_listener does.
        update_quest_progress(QuestType.TapHouse, KingdomManager.ActiveLineage, count);

        if(is_critical)
        {
            update_quest_progress(QuestType.TapCritical, KingdomManager.ActiveLineage, count);
        }
    }

    [System.Diagnostics.Conditional("DEBUG")]
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    public static void debug_quest_rare_early(double seconds)
    {
        // Makes the rare cooldown end after the given seconds and reschedules from the new timers.
        TimeRareAvailable = Main.CurrentTime + seconds;
        queue_assign_quests(0d);
    }

    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    [System.Diagnostics.Conditional("DEBUG")]
    public static void debug_quest_refresh_early(double seconds)
    {
        // Accelerates by the difference so that exactly `seconds` remain: with 3600 left and
        // seconds 60, it accelerates by 3540. If seconds isn't less than the remaining time, the
        // amount isn't positive and nothing changes.
        accelerate_quest_refresh(SecondsRemainingQuestRefresh - seconds);
    }

    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    [System.Diagnostics.Conditional("DEBUG")]
    public static void debug_quest_refresh_reset()
    {
        // Deleting the key resets the refresh time. The tests expect it to read 0 when unset,
        // which assign_quests treats as an expired period.
        SaveSystem.delete_key(SAVE_KEY_TIME_QUEST_REFRESH);
        queue_assign_quests(0d);
    }

    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    [System.Diagnostics.Conditional("DEBUG")]
    public static void debug_reset(QuestCategory quest_category)
    {
        // Removes the category's active quests, restarts its linear index where it has one, then
        // reassigns.
        ActiveQuests.RemoveAll(x => (x.QuestCategory == quest_category));

        switch(quest_category)
        {
            case QuestCategory.Story: CurrentIndexStory = 0; break;
            case QuestCategory.VideoEvent: CurrentIndexEvent = 0; break;
        }

        if(is_festival(quest_category))
        {
            CurrentIndexFestival = 0;
        }

        assign_quests();
    }

    [System.Diagnostics.Conditional("DEBUG")]
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    public static void debug_reward_daily_early(double seconds)
    {
        accelerate_reward_daily(SecondsRemainingRewardDaily - seconds);
    }

    [System.Diagnostics.Conditional("DEBUG")]
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    public static void debug_reward_daily_reset()
    {
        SaveSystem.delete_key(SAVE_KEY_TIME_DAILY_AVAILABLE);
        SaveSystem.delete_key(SAVE_KEY_TIME_DAILY_RESET);
    }

    [System.Diagnostics.Conditional("DEBUG")]
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    public static void debug_skip(QuestCategory quest_category)
    {
        if(quest_category == QuestCategory.Invalid)
        {
            return;
        }

        // Moves the linear index past the end so the category yields no more quests. It then adds
        // one quest token per active quest in the category, skips each of those quests, and
        // reassigns.
        int length = s_quests_category[quest_category].Length;

        switch(quest_category)
        {
            case QuestCategory.Story: CurrentIndexStory = length; break;
            case QuestCategory.VideoEvent: CurrentIndexEvent = length; break;
        }

        if(is_festival(quest_category))
        {
            CurrentIndexFestival = length;
        }

        for(int i = 0; i < ActiveQuests.Count; i++)
        {
            QuestDefinition quest = ActiveQuests[i];

            if(quest.QuestCategory == quest_category)
            {
                PlayerResourceManager.add_amount(PlayerResourceType.TokenQuest, 1, PlayerResourceSource.Debug);
                quest.skip();
            }
        }

        assign_quests();
    }

    /// <summary>
    /// Null quests map to Invalid.
    /// </summary>
    public static FestivalType get_festival_type(QuestDefinition quest)
    {
        if(quest == null)
        {
            return FestivalType.Invalid;
        }

        return get_festival_type(quest.QuestCategory);
    }

    /// <summary>
    /// Each festival category maps to the festival of the same name; everything else is Invalid.
    /// </summary>
    public static FestivalType get_festival_type(QuestCategory quest_category)
    {
        switch(quest_category)
        {
            case QuestCategory.FestivalCapitalistHill: return FestivalType.CapitalistHill;
            case QuestCategory.FestivalChristmas: return FestivalType.Christmas;
            case QuestCategory.FestivalEaster: return FestivalType.Easter;
            case QuestCategory.FestivalFathersDay: return FestivalType.FathersDay;
            case QuestCategory.FestivalHalloween: return FestivalType.Halloween;
            case QuestCategory.FestivalIndependenceDay: return FestivalType.IndependenceDay;
            case QuestCategory.FestivalLaborDay: return FestivalType.LaborDay;
            case QuestCategory.FestivalMotoCity: return FestivalType.MotoCity;
            case QuestCategory.FestivalSpring: return FestivalType.Spring;
            case QuestCategory.FestivalStPatricks: return FestivalType.StPatricks;
            case QuestCategory.FestivalSummer: return FestivalType.Summer;
            case QuestCategory.FestivalSuperBowl: return FestivalType.SuperBowl;
            case QuestCategory.FestivalThanksgiving: return FestivalType.Thanksgiving;
            case QuestCategory.FestivalValentines: return FestivalType.Valentines;
        }

        return FestivalType.Invalid;
    }

    /// <summary>
    /// Walks KingdomType by integer value from CapitalistHill to Tapan. It returns the house of the
    /// first kingdom with no house purchase, or null once every kingdom in that range has one.
    /// </summary>
    public static BuildingHouse get_next_house_unlock()
    {
        for(int loop_index = (int)KingdomType.CapitalistHill; loop_index <= (int)KingdomType.Tapan; loop_index++)
        {
            KingdomType kingdom_type = (KingdomType)loop_index;

            if(Statistics.get_num_house_purchases(kingdom_type) == 0)
            {
                return BuildingManager.get_house(kingdom_type);
            }
        }

        return null;
    }

    /// <summary>
    /// Counts active quests of a category, skipping nulls; a null or empty list gives 0.
    /// </summary>
    public static int get_num_active(QuestCategory quest_category)
    {
        if(ActiveQuests.is_null_or_empty())
        {
            return 0;
        }

        int count = 0;

        for(int i = 0; i < ActiveQuests.Count; i++)
        {
            QuestDefinition quest = ActiveQuests[i];

            if(quest != null && quest.QuestCategory == quest_category)
            {
                count++;
            }
        }

        return count;
    }

    /// <summary>
    /// Number of quests a category may hold at once. Invalid gives 0; non-rare, non-standard
    /// categories give 1. Rare categories give 0 during the cooldown and 1 for any rare category
    /// after four rare completions. Before that, only the tier matching the count gets 1: 0
    /// completed allows Bronze, 1 Silver, 2 Gold, 3 Platinum. Standard gives one slot for a
    /// finished story plus one per kingdom with a house, so story done with houses in two kingdoms
    /// gives 3.
    /// </summary>
    public static int get_num_unlocked(QuestCategory quest_category)
    {
        if(quest_category == QuestCategory.Invalid)
        {
            return 0;
        }

        if(is_rare(quest_category))
        {
            if(TimeRareAvailable > Main.CurrentTime)
            {
                return 0;
            }

            int num_complete_rare = Statistics.get_num_quest_complete_rare();

            if(num_complete_rare >= 4)
            {
                return 1;
            }

            switch(quest_category)
            {
                case QuestCategory.RareBronze: return (num_complete_rare == 0) ? 1 : 0;
                case QuestCategory.RareSilver: return (num_complete_rare == 1) ? 1 : 0;
                case QuestCategory.RareGold: return (num_complete_rare == 2) ? 1 : 0;
                case QuestCategory.RarePlatinum: return (num_complete_rare == 3) ? 1 : 0;
            }
        }

        if(quest_category != QuestCategory.Standard)
        {
            return 1;
        }

        int num_unlocked = (IsStoryComplete) ? 1 : 0;

        for(int loop_index = (int)KingdomType.CapitalistHill; loop_index <= (int)KingdomType.Tapan; loop_index++)
        {
            if(Statistics.get_num_house_purchases((KingdomType)loop_index) > 0)
            {
                num_unlocked++;
            }
        }

        return num_unlocked;
    }

    /// <summary>
    /// Direct lookups in the tables built by build_data.
    /// </summary>
    public static double get_quest_points(QuestCategory quest_category)
    {
        return s_quest_points[quest_category];
    }

    public static double get_quest_points_required()
    {
        return get_quest_points_required(TierTypeReward);
    }

    public static double get_quest_points_required(TierType tier_type)
    {
        return s_quest_point_goals[tier_type];
    }

    /// <summary>
    /// The token price is used whenever the player owns a token.
    /// </summary>
    public static PlayerResourceDelta get_refresh_price()
    {
        if(PlayerResourceManager.has_amount(TOKEN_REFRESH))
        {
            return TOKEN_REFRESH;
        }

        return REFRESH_PRICE;
    }

    /// <summary>
    /// Returns null while locked or when the tier is Invalid. Resources spent on quests since the
    /// last crate are excluded from the crate, and tokens are also excluded while
    /// Statistics.NumRewardQuestCrate is 0. add_unique keeps the list free of repeats when both
    /// rules add the same type.
    /// </summary>
    public static RewardBase get_reward()
    {
        if(!IsAvailable || TierTypeReward == TierType.Invalid)
        {
            return null;
        }

        List<PlayerResourceType> exclusion_list = new List<PlayerResourceType>(3);

        if(UsedCurrencyPremium)
        {
            exclusion_list.add_unique(PlayerResourceType.CurrencyPremium);
        }

        if(UsedTokenQuest)
        {
            exclusion_list.add_unique(PlayerResourceType.TokenQuest);
        }

        if(UsedTokenQuestRefresh)
        {
            exclusion_list.add_unique(PlayerResourceType.TokenQuestRefresh);
        }

        if(Statistics.NumRewardQuestCrate == 0)
        {
            exclusion_list.add_unique(PlayerResourceType.TokenQuest);
            exclusion_list.add_unique(PlayerResourceType.TokenQuestRefresh);
        }

        return RewardManager.get_reward(TierTypeReward, RewardSource.QuestCrate, exclusion_list);
    }

    /// <summary>
    /// The tier comes from the rare category and is Bronze for every other category. The lookup
    /// finds the category's reward definitions and the entry for that tier; without one,
    /// RewardManager supplies a generic quest reward. Otherwise the reward fixed by the quest's
    /// RewardID is used, then a random one from the definition. The result is built with
    /// RewardSource.Quest, or null if neither exists.
    /// </summary>
    public static RewardBase get_reward(QuestDefinition quest)
    {
        bool is_advisor_debug = RewardManager.DebugIsAdvisor;
        TierType tier_type = TierType.Bronze;

        switch(quest.QuestCategory)
        {
            case QuestCategory.RareBronze: tier_type = TierType.Bronze; break;
            case QuestCategory.RareSilver: tier_type = TierType.Silver; break;
            case QuestCategory.RareGold: tier_type = TierType.Gold; break;
            case QuestCategory.RarePlatinum: tier_type = TierType.Platinum; break;
        }

        RewardTierDefinition reward_definition = MonoBehaviourSingletonTycoon<QuestManager>.Data.m_definitions.Find(x => (x.QuestCategory == quest.QuestCategory)).Rewards.Find(x => (x.TierType == tier_type));

        if(reward_definition == null)
        {
            return RewardManager.get_reward(tier_type, RewardSource.Quest);
        }

        RewardBase reward = reward_definition.get_reward(quest.RewardID);

        if(reward == null)
        {
            reward = reward_definition.get_random_reward(null, is_advisor_debug);
        }

        if(reward == null)
        {
            return null;
        }

        return reward.build(RewardSource.Quest);
    }

    /// <summary>
    /// Returns null while the daily wait runs. Otherwise it returns a random reward from the Global
    /// tier of m_rewards_daily, built with source QuestDaily, or null when that tier or a reward is
    /// missing. Reading SecondsRemainingRewardDaily also refreshes the daily timers.
    /// </summary>
    public static RewardBase get_reward_daily()
    {
        if(SecondsRemainingRewardDaily > 0)
        {
            return null;
        }

        RewardTierDefinition definition = MonoBehaviourSingletonTycoon<QuestManager>.Data.m_rewards_daily.Find(x => (x.TierType == TierType.Global));

        if(definition == null)
        {
            return null;
        }

        bool is_advisor = RewardManager.DebugIsAdvisor;
        RewardBase reward = definition.get_random_reward(is_advisor);

        if(reward == null)
        {
            return null;
        }

        return reward.build(RewardSource.QuestDaily, true);
    }

    /// <summary>
    /// False for a null quest or a null or empty list; otherwise List.Contains decides.
    /// </summary>
    public static bool is_active(QuestDefinition quest)
    {
        if(quest == null || ActiveQuests.is_null_or_empty())
        {
            return false;
        }

        return ActiveQuests.Contains(quest);
    }

    /// <summary>
    /// These overloads scan ActiveQuests directly and return on the first match.
    /// </summary>
    public static bool is_active(QuestCategory quest_category)
    {
        for(int i = 0; i < ActiveQuests.Count; i++)
        {
            if(ActiveQuests[i].QuestCategory == quest_category)
            {
                return true;
            }
        }

        return false;
    }

    public static bool is_active(QuestType quest_type)
    {
        for(int i = 0; i < ActiveQuests.Count; i++)
        {
            if(ActiveQuests[i].QuestType == quest_type)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// True if any active quest is in a rare category.
    /// </summary>
    public static bool is_active_rare()
    {
        for(int i = 0; i < ActiveQuests.Count; i++)
        {
            if(is_rare(ActiveQuests[i]))
            {
                return true;
            }
        }

        return false;
    }

    public static bool is_advisor(QuestDefinition quest)
    {
        if(quest == null)
        {
            return false;
        }

        return is_advisor(quest.QuestType);
    }

    /// <summary>
    /// The three advisor quest types.
    /// </summary>
    public static bool is_advisor(QuestType quest_type)
    {
        switch(quest_type)
        {
            case QuestType.AdvisorCountDelta:
            case QuestType.AdvisorLevelUp:
            case QuestType.AdvisorUnlock:
                return true;
        }

        return false;
    }

    public static bool is_festival(QuestDefinition quest)
    {
        if(quest == null)
        {
            return false;
        }

        return is_festival(quest.QuestCategory);
    }

    public static bool is_festival(QuestCategory quest_category)
    {
        switch(quest_category)
        {
            case QuestCategory.FestivalEaster:
            case QuestCategory.FestivalSummer:
            case QuestCategory.FestivalHalloween:
            case QuestCategory.FestivalThanksgiving:
            case QuestCategory.FestivalChristmas:
            case QuestCategory.FestivalSuperBowl:
            case QuestCategory.FestivalValentines:
            case QuestCategory.FestivalStPatricks:
            case QuestCategory.FestivalSpring:
            case QuestCategory.FestivalFathersDay:
            case QuestCategory.FestivalIndependenceDay:
            case QuestCategory.FestivalLaborDay:
            case QuestCategory.FestivalMotoCity:
            case QuestCategory.FestivalCapitalistHill:
                return true;
        }

        return false;
    }

    public static bool is_rare(QuestDefinition quest)
    {
        if(quest == null)
        {
            return false;
        }

        return is_rare(quest.QuestCategory);
    }

    /// <summary>
    /// The four rare categories; the same four map to tiers in TierTypeRare and get_reward.
    /// </summary>
    public static bool is_rare(QuestCategory quest_category)
    {
        switch(quest_category)
        {
            case QuestCategory.RareBronze:
            case QuestCategory.RareSilver:
            case QuestCategory.RareGold:
            case QuestCategory.RarePlatinum:
                return true;
        }

        return false;
    }

    /// <summary>
    /// Refreshes localized text on every quest definition, active or not.
    /// </summary>
    public static void localize_strings()
    {
        for(int i = 0; i < s_quests.Length; i++)
        {
            s_quests[i].localize_strings();
        }
    }

    /// <summary>
    /// Player-requested refresh. It records which paid resource was used so the next crate excludes
    /// it. Zeroing TimeQuestRefresh makes assign_quests start a new period, which also clears the
    /// standard completion count. It counts the refresh and runs a pass at once; the price isn't
    /// deducted here.
    /// </summary>
    public static void refresh_quests(PlayerResourceType player_resource_type)
    {
        if(!IsAvailable)
        {
            return;
        }

        if(player_resource_type == PlayerResourceType.CurrencyPremium)
        {
            UsedCurrencyPremium = true;
        }
        else if(player_resource_type == PlayerResourceType.TokenQuestRefresh)
        {
            UsedTokenQuestRefresh = true;
        }

        TimeQuestRefresh = 0;
        NumRefreshesLifetime++;

        assign_quests();
    }

    /// <summary>
    /// Delay before the next pass: a positive override wins, otherwise the earlier of the rare and
    /// refresh timers. Any timed, unfinished active quest that ends sooner shortens it. Example:
    /// rare in 3600, refresh in 1800 and a timed quest with 600 left gives 600. The value is cast
    /// to float for wait_to_call.
    /// </summary>
    private static void queue_assign_quests(double overide = 0)
    {
        double seconds = (overide > 0) ?  overide : Math.Min(SecondsRemainingQuestRare, SecondsRemainingQuestRefresh);

        for(int i = 0; i < ActiveQuests.Count; i++)
        {
            QuestDefinition quest = ActiveQuests[i];

            if(quest.IsTimed && quest.SecondsRemaining < seconds && quest.Progress < quest.Goal)
            {
                seconds = quest.SecondsRemaining;
            }
        }

        wait_to_call(assign_quests, ref s_coroutine_assign_quests, (float)seconds);
    }

    /// <summary>
    /// The coroutine handle is cleared when all coroutines stop, so null checks on it see that no
    /// pass is pending.
    /// </summary>
    protected override void on_stop_all_coroutines()
    {
        s_coroutine_assign_quests = null;
    }

    /// <summary>
    /// Removes every active quest of the category without saving.
    /// </summary>
    private static void clear_quest(QuestCategory quest_category)
    {
        ActiveQuests.RemoveAll(x => (x.QuestCategory == quest_category));
    }
    /// <summary>
    /// Called after a quest crate reward; null does nothing. Otherwise it counts the collection,
    /// clears the three used-resource flags and picks the next tier. The debug tier wins if set,
    /// then FIRST_TIER_TYPE by collection count, else a weighted pick from m_quest_tiers.
    /// </summary>
    public static void update_reward_data(RewardPlayerResource reward)
    {
        if(reward == null)
        {
            return;
        }

        NumRewardsCollected++;

        UsedCurrencyPremium = false;
        UsedTokenQuest = false;
        UsedTokenQuestRefresh = false;

        if(DebugTierType != TierType.Invalid)
        {
            TierTypeReward = DebugTierType;
        }
        else if(FIRST_TIER_TYPE.is_index_valid(NumRewardsCollected))
        {
            TierTypeReward = FIRST_TIER_TYPE[NumRewardsCollected];
        }
        else
        {
            TierTypeReward = MonoBehaviourSingletonTycoon<QuestManager>.Data.m_quest_tiers.get_random_weighted_entry().TierType;
        }
    }

    /// <summary>
    /// Grants the daily quest points and advances the daily index. Claiming at index 0 or 1 moves
    /// to the next index with a 14400 second (4 hour) wait. Claiming at index 2 sets -1 and a
    /// one-year wait, which allows three daily rewards until refresh_daily_timers resets the index
    /// at the daily reset time.
    /// </summary>
    public static void update_reward_daily_data(RewardPlayerResource reward)
    {
        if(reward == null)
        {
            return;
        }

        PlayerResourceManager.add_amount(PlayerResourceType.QuestPoint, MonoBehaviourSingletonTycoon<QuestManager>.Data.m_rewards_daily_points, PlayerResourceSource.QuestDaily);

        if(CurrentDailyReward == 2)
        {
            TimeDailyRewardAvailable = Main.CurrentTime + 31536000d;
            CurrentDailyReward = -1;
        }
        else
        {
            CurrentDailyReward++;
            TimeDailyRewardAvailable = Main.CurrentTime + 14400d;
        }
    }

    /// <summary>
    /// Story, video event and festival categories are taken in order by fetch_quest_linear. Other
    /// categories use a weighted random pick from the category table, unless a debug quest type is
    /// set and the category has a quest of that type. Categories missing from the table give null.
    /// </summary>
    private static QuestDefinition fetch_quest(QuestCategory quest_category)
    {
        switch(quest_category)
        {
            case QuestCategory.Story:
            case QuestCategory.VideoEvent: return fetch_quest_linear(quest_category);
        }

        if(is_festival(quest_category))
        {
            return fetch_quest_linear(quest_category);
        }

        QuestDefinition[] quests = null;

        if(!s_quests_category.TryGetValue(quest_category, out quests))
        {
            return null;
        }

        QuestDefinition quest = null;

        if(DebugQuestType != QuestType.Invalid)
        {
            quest = Array.Find(quests, x => (x.QuestType == DebugQuestType));
        }

        if(quest == null)
        {
            quest = quests.get_random_weighted_entry();
        }

        return quest;
    }

    /// <summary>
    /// Starts at the category's saved index, skips null entries, stores the index of the first
    /// quest found and returns that quest. The index only moves on in
    /// on_quest_rewards_claimed_listener, so repeated calls return the same quest. Past the end, or
    /// for categories with no linear index (-1), it returns null.
    /// </summary>
    private static QuestDefinition fetch_quest_linear(QuestCategory quest_category)
    {
        QuestDefinition[] quests = null;

        if(!s_quests_category.TryGetValue(quest_category, out quests))
        {
            return null;
        }

        int index = -1;

        switch(quest_category)
        {
            case QuestCategory.Story: index = CurrentIndexStory; break;
            case QuestCategory.VideoEvent: index = CurrentIndexEvent; break;
        }

        if(is_festival(quest_category))
        {
            index = CurrentIndexFestival;
        }

        if(index < 0)
        {
            return null;
        }

        for(; index < quests.Length; index++)
        {
            QuestDefinition quest = quests.value_or_default(index);

            if(quest == null)
            {
                continue;
            }

            switch(quest_category)
            {
                case QuestCategory.Story: CurrentIndexStory = index; break;
                case QuestCategory.VideoEvent: CurrentIndexEvent = index; break;
            }

            if(is_festival(quest_category))
            {
                CurrentIndexFestival = index;
            }

            return quest;
        }

        return null;
    }

    /// <summary>
    /// Called from several getters. Resets the daily acceleration counters once TimeAccelerateReset
    /// is past and sets the next reset to Main.Midnight. A daily reset time more than 86400 seconds
    /// (one day) ahead is pulled in unless the player is flagged as a time cheater. When the daily
    /// reset time passes, the daily reward becomes available now and restarts at index 0.
    /// </summary>
    private static void refresh_daily_timers()
    {
        if(TimeAccelerateReset < Main.CurrentTime)
        {
            NumAccelerateQuestRefresh = 0;
            NumAccelerateRewardDaily = 0;
            TimeAccelerateReset = Main.Midnight;
        }

        if(TimeDailyRewardReset - Main.CurrentTime > 86400d && !Main.IsTimeCheater)
        {
            TimeDailyRewardReset = Main.Midnight;
        }

        if(TimeDailyRewardReset < Main.CurrentTime)
        {
            TimeDailyRewardAvailable = Main.CurrentTime;
            TimeDailyRewardReset = Main.Midnight;
            CurrentDailyReward = 0;
        }
    }

    /// <summary>
    /// Rebuilds the list from a copy, dropping nulls and quests with a Goal of 0. Expired or
    /// no-longer-available quests are kept if their progress reached the goal, so finished quests
    /// can still be claimed.
    /// </summary>
    private static void remove_expired_quests()
    {
        QuestDefinition[] quests = ActiveQuests.ToArray();
        QuestDefinition quest_current = null;

        ActiveQuests.Clear();

        for(int i = 0; i < quests.Length; i++)
        {
            quest_current = quests[i];

            if(quest_current == null || quest_current.Goal == 0)
            {
                continue;
            }

            if(quest_current.IsExpired && quest_current.Progress < quest_current.Goal)
            {
                continue;
            }

            if(!quest_current.is_available() && quest_current.Progress < quest_current.Goal)
            {
                continue;
            }

            ActiveQuests.Add(quest_current);
        }
    }

    /// <summary>
    /// Writes all MAX_QUEST_COUNT slots, with an empty string for unused ones, so IDs of removed
    /// quests don't come back in setup.
    /// </summary>
    private static void save_active_quests()
    {
        for(int i = 0; i < MAX_QUEST_COUNT; i++)
        {
            QuestDefinition quest = ActiveQuests.value_or_default(i);
            SaveSystem.set_string(s_save_keys_active_quests[i], (quest != null) ? quest.UniqueID : string.Empty);
        }
    }

    /// <summary>
    /// Random.Range with ints excludes the upper bound, giving 5 to 9 days; for example, 7 gives
    /// now plus 604800 seconds.
    /// </summary>
    private static void set_time_available_rare()
    {
        TimeRareAvailable = Main.CurrentTime + UnityEngine.Random.Range(COOLDOWN_RARE_MIN, COOLDOWN_RARE_MAX) * 86400;
    }

    /// <summary>
    /// Shared entry point for all event listeners. It assigns quests first when none are active,
    /// then fills the shared metadata with the type, the running festival and the caller's
    /// arguments. Every active quest that reports itself relevant then adds the metadata's Delta.
    /// Callers for one quest type should pass arguments in the same order as the existing calls for
    /// that type.
    /// </summary>
    private static void update_quest_progress(QuestType quest_type, params object[] args)
    {
        if(!IsAvailable)
        {
            return;
        }

        if(ActiveQuests.is_null_or_empty())
        {
            assign_quests();
        }

        s_meta_data.set(quest_type, FestivalManager.ActiveFestival, args);

        for(int i = 0; i < ActiveQuests.Count; i++)
        {
            QuestDefinition quest = ActiveQuests[i];

            if(quest == null)
            {
                continue;
            }

            if(!quest.is_relevant(s_meta_data))
            {
                continue;
            }
            
            quest.update_progress(s_meta_data.Delta);
        }

        // Cleared after each event so its arguments don't carry into the next one.
        s_meta_data.clear();
    }

    /// <summary>
    /// Each advisor change counts once toward count-delta quests, and also toward level-up and
    /// unlock quests when flagged.
    /// </summary>
    private static void on_advisor_count_changed_listener(AdvisorBase advisor, bool is_new_level, bool is_new_unlock, AdvisorSource source)
    {
        if(advisor == null)
        {
            return;
        }

        update_quest_progress(QuestType.AdvisorCountDelta, advisor, advisor.LineageType, 1d);

        if(is_new_level)
        {
            update_quest_progress(QuestType.AdvisorLevelUp, advisor, advisor.LineageType, 1d);
        }

        if(is_new_unlock)
        {
            update_quest_progress(QuestType.AdvisorUnlock, advisor, advisor.LineageType, 1d);
        }
    }

    private static void on_building_purchase_listener(BuildingBase building, BuildingBase.UpgradeInfo upgrade_info)
    {
        if(building == null || upgrade_info == null)
        {
            return;
        }

        // A purchase may unlock a new standard slot, since get_num_unlocked counts kingdoms with
        // houses. A pass runs when fewer standard quests are active than unlocked minus completed
        // this period.
        if(ActiveQuests.is_null_or_empty())
        {
            assign_quests();
        }
        else if (get_num_active(QuestCategory.Standard) < (get_num_unlocked(QuestCategory.Standard) - NumQuestsCompleteStandard))
        {
            assign_quests();
        }

        FranchiseCategory franchise_category = FranchiseCategory.Invalid;
        FranchiseType franchise_type = FranchiseType.Invalid;

        // Franchise category and type stay Invalid for non-franchise buildings.
        if(building.BuildingType == BuildingType.Franchise)
        {
            BuildingFranchise franchise = building as BuildingFranchise;
            franchise_category = franchise.Definition.FranchiseCategory;
            franchise_type = franchise.Definition.FranchiseType;
        }

        // Purchase: Franchise/House
        update_quest_progress(QuestType.PurchaseBuilding, building.LineageType, building.KingdomType, franchise_category, franchise_type, building.BuildingType, 1d);
    }

    /// <summary>
    /// Only franchise upgrades count, and progress is the count from the upgrade info.
    /// </summary>
    private static void on_building_upgraded_listener(BuildingBase building, BuildingBase.UpgradeInfo upgrade_info)
    {
        if(building == null || building.BuildingType != BuildingType.Franchise || upgrade_info == null)
        {
            return;
        }

        // Franchise: Upgrade
        BuildingFranchise franchise = building as BuildingFranchise;
        FranchiseCategory franchise_category = franchise.Definition.FranchiseCategory;
        FranchiseType franchise_type = franchise.Definition.FranchiseType;

        update_quest_progress(QuestType.UpgradeFranchise, building.LineageType, building.KingdomType, franchise_category, franchise_type, building.BuildingType, upgrade_info.Count);
    }

    /// <summary>
    /// Positive changes count as acquired; any other delta, including 0, counts as spent with the
    /// sign flipped.
    /// </summary>
    private static void on_crate_key_changed_listener(PlayerResource player_resource, double delta, PlayerResourceSource source)
    {
        if(delta > 0)
        {
            update_quest_progress(QuestType.AcquireCrateKeys, KingdomManager.ActiveLineage, delta);
        }
        else
        {
            update_quest_progress(QuestType.SpendCrateKeys, KingdomManager.ActiveLineage, -delta);
        }
    }

    /// <summary>
    /// Only gains of festival currency count.
    /// </summary>
    private static void on_currency_festival_changed_listener(PlayerResource player_resource, double delta, PlayerResourceSource source)
    {
        if(delta <= 0)
        {
            return;
        }

        update_quest_progress(QuestType.AcquireCurrencyFestival, KingdomManager.ActiveLineage, delta);
    }

    private static void on_currency_gold_empire_changed_listener(PlayerResource player_resource, double delta, PlayerResourceSource source)
    {
        if(delta > 0)
        {
            update_quest_progress(QuestType.AcquireCurrencyGoldEmpire, KingdomManager.ActiveLineage, delta);
        }
        else
        {
            update_quest_progress(QuestType.SpendCurrencyGoldEmpire, KingdomManager.ActiveLineage, -delta);
        }
    }

    private static void on_currency_premium_changed_listener(PlayerResource player_resource, double delta, PlayerResourceSource source)
    {
        if(delta > 0)
        {
            update_quest_progress(QuestType.AcquireCurrencyPremium, KingdomManager.ActiveLineage, delta);
        }
        else
        {
            update_quest_progress(QuestType.SpendCurrencyPremium, KingdomManager.ActiveLineage, -delta);
        }
    }

    /// <summary>
    /// Both festival listeners restart the festival index when the feature is Invalid and queue a
    /// quick pass to add or drop festival quests.
    /// </summary>
    private static void on_festival_asset_bundles_on_disk_listener()
    {
        if(FestivalManager.FeatureState == FeatureState.Invalid)
        {
            CurrentIndexFestival = 0;
        }

        queue_assign_quests(DELAY_OVERRIDE);
    }

    private static void on_festival_state_changed_listener()
    {
        if(FestivalManager.FeatureState == FeatureState.Invalid)
        {
            CurrentIndexFestival = 0;
        }

        queue_assign_quests(DELAY_OVERRIDE);
    }

    /// <summary>
    /// Re-checks daily timers on resume and queues a quick pass, since time may have passed while
    /// paused.
    /// </summary>
    private static void on_game_unpause_listener()
    {
        refresh_daily_timers();
        queue_assign_quests(DELAY_OVERRIDE);
    }

    /// <summary>
    /// Every tap counts once for TapHouse, and also as critical when flagged or when it paid a
    /// non-soft currency. The amount goes to at most one currency quest type, checked in this
    /// order: festival, soft, crate key, gold empire, premium.
    /// </summary>
    private static void on_house_tap_listener(BuildingHouse.TapInfo tap_info)
    {
        if(tap_info == null)
        {
            return;
        }

        LineageType lineage_type = tap_info.House.LineageType;
        KingdomType kingdom_type = tap_info.House.KingdomType;

        // Tap House
        update_quest_progress(QuestType.TapHouse, lineage_type, kingdom_type, BuildingType.House, 1d);

        // Tap Critical
        if(tap_info.IsCritical || !PlayerResourceManager.is_currency_soft(tap_info.PlayerResourceType))
        {
            update_quest_progress(QuestType.TapCritical, lineage_type, kingdom_type, BuildingType.House, 1d);
        }

        // Tap Festival Currency
        if(PlayerResourceManager.is_currency_festival(tap_info.PlayerResourceType))
        {
            update_quest_progress(QuestType.TapCurrencyFestival, lineage_type, kingdom_type, BuildingType.House, tap_info.Amount);
        }
        // Tap Soft Currency
        else if(PlayerResourceManager.is_currency_soft(tap_info.PlayerResourceType))
        {
            update_quest_progress(QuestType.TapCurrencySoft, lineage_type, kingdom_type, BuildingType.House, tap_info.Amount);
        }
        // Tap Crate Key
        else if(tap_info.PlayerResourceType == PlayerResourceType.CrateKey)
        {
            update_quest_progress(QuestType.TapCrateKey, lineage_type, kingdom_type, BuildingType.House, tap_info.Amount);
        }
        // Tap Gold Empire
        else if(tap_info.PlayerResourceType == PlayerResourceType.CurrencyGoldEmpire)
        {
            update_quest_progress(QuestType.TapCurrencyGoldEmpire, lineage_type, kingdom_type, BuildingType.House, tap_info.Amount);
        }
        // Tap Premium Currency
        else if(tap_info.PlayerResourceType == PlayerResourceType.CurrencyPremium)
        {
            update_quest_progress(QuestType.TapCurrencyPremium, lineage_type, kingdom_type, BuildingType.House, tap_info.Amount);
        }
    }

    /// <summary>
    /// Counts the event, a doubled event, and the two event types that have their own quest types.
    /// </summary>
    private static void on_lucky_event_accepted_listener(LuckyEvent lucky_event)
    {
        if(lucky_event == null)
        {
            return;
        }

        LineageType lineage_type = lucky_event.LineageType;

        // Lucky Event
        update_quest_progress(QuestType.LuckyEvent, lineage_type, 1d);

        // Double Lucky Event
        if(lucky_event.IsDoubled)
        {
            update_quest_progress(QuestType.LuckyEventDouble, lineage_type, 1d);
        }

        switch(lucky_event.LuckyEventType)
        {
            // Lucky Event - Income
            case LuckyEventType.MaturationIncome:
            {
                update_quest_progress(QuestType.LuckyEventMaturationIncome, lineage_type, 1d);
                break;
            }
            // Lucky Event - Tap Crit
            case LuckyEventType.TapCrit:
            {
                update_quest_progress(QuestType.LuckyEventTapCrit, lineage_type, 1d);
                break;
            }
        }
    }

    private static void on_perk_activated_listener(PerkPrestige perk)
    {
        if(perk == null)
        {
            return;
        }

        // Prestige Perk
        update_quest_progress(QuestType.PrestigePerk, perk.LineageType, 1d);
    }

    /// <summary>
    /// A prestige counts the prestige currency amount for the lineage that owns that currency, and
    /// one prestige.
    /// </summary>
    private static void on_player_prestige_complete_listener(bool is_reset, PlayerResourceDelta currency_prestige_delta)
    {
        if(currency_prestige_delta == null)
        {
            return;
        }

        double delta = currency_prestige_delta.Amount;
        LineageType lineage_type = KingdomManager.get_lineage_type(currency_prestige_delta.PlayerResourceType);

        // Acquire Prestige Currency
        update_quest_progress(QuestType.AcquireCurrencyPrestige, lineage_type, delta);

        // Prestige
        update_quest_progress(QuestType.Prestige, lineage_type, 1d);
    }

    private static void on_profit_boost_activated_listener(LineageType lineage_type, ProfitBoostSource source)
    {
        // Profit Boost Activation
        update_quest_progress(QuestType.ProfitBoostActivated, lineage_type, 1d);
    }

    private static void on_profit_boost_upgraded_listener(LineageType lineage_type)
    {
        // Profit Boost Upgraded
        update_quest_progress(QuestType.ProfitBoostUpgraded, lineage_type, 1d);
    }

    /// <summary>
    /// Raises the reward-available event whenever the quest point total is at or above the current
    /// tier's goal, including after spends that leave it there.
    /// </summary>
    private static void on_quest_point_changed_listener(PlayerResource player_resource, double delta, PlayerResourceSource source)
    {
        if(player_resource == null || player_resource.Amount < get_quest_points_required())
        {
            return;
        }

        if(on_quests_reward_available_event != null)
        {
            on_quests_reward_available_event();
        }
    }

    /// <summary>
    /// Marks premium or token completion so the next crate excludes that resource.
    /// </summary>
    private static void on_quest_progress_complete_listener(QuestDefinition quest)
    {
        if(quest == null)
        {
            return;
        }

        if(quest.QuestCompletionType == QuestCompletionType.CurrencyPremium)
        {
            UsedCurrencyPremium = true;
        }
        else if(quest.QuestCompletionType == QuestCompletionType.TokenQuest)
        {
            UsedTokenQuest = true;
        }
    }

    /// <summary>
    /// Ignores quests not in the active list, so each claim is processed once. It advances the
    /// linear index for story, video and festival quests and starts a new rare cooldown when the
    /// story ends or a rare quest is claimed. It counts standard completions, removes the quest and
    /// runs a pass to fill the freed slot.
    /// </summary>
    private static void on_quest_rewards_claimed_listener(QuestDefinition quest)
    {
        if(quest == null || quest.QuestCategory == QuestCategory.Invalid)
        {
            return;
        }

        if(!ActiveQuests.Contains(quest))
        {
            return;
        }

        switch(quest.QuestCategory)
        {
            case QuestCategory.Story: CurrentIndexStory++; break;
            case QuestCategory.VideoEvent: CurrentIndexEvent++; break;
        }

        if(is_festival(quest.QuestCategory))
        {
            CurrentIndexFestival++;
        }

        if(quest.QuestCategory == QuestCategory.Story && IsStoryComplete)
        {
            set_time_available_rare();
        }

        if(is_rare(quest))
        {
            set_time_available_rare();
        }

        if(quest.QuestCategory == QuestCategory.Standard)
        {
            NumQuestsCompleteStandard++;
        }

        ActiveQuests.Remove(quest);
        assign_quests();
    }

    /// <summary>
    /// Counts claims by source, with the active lineage and the reward tier. Video event rewards
    /// only count while a video event is Active and it is one of the listed types.
    /// </summary>
    private static void on_reward_claim_listener(RewardBase reward)
    {
        switch(reward.Source)
        {
            case RewardSource.CrateKey: update_quest_progress(QuestType.RewardViaCrateKey, KingdomManager.ActiveLineage, reward.TierType, 1d); break;
            case RewardSource.Festival: update_quest_progress(QuestType.RewardViaFestival, KingdomManager.ActiveLineage, reward.TierType, 1d); break;
            case RewardSource.FortuneWheel: update_quest_progress(QuestType.RewardViaForturneWheel, KingdomManager.ActiveLineage, reward.TierType, 1d); break;
        }

        if(VideoEventManager.FeatureState != FeatureState.Active)
        {
            return;
        }

        if(reward.Source == RewardSource.VideoEvent)
        {
            switch(VideoEventManager.ActiveVideoEvent)
            {
                case VideoEventType.CurrencyPrestigeA:
                case VideoEventType.CurrencyPrestigeB:
                case VideoEventType.CurrencyPrestigeC:
                case VideoEventType.FortuneWheel:
                case VideoEventType.GoldEmpire:
                {
                    update_quest_progress(QuestType.RewardViaVideoEvent, KingdomManager.ActiveLineage, 1d);
                    break;
                }
            }
        }
    }

    private static void on_tournament_enroll_listener()
    {
        // Tournament Enroll
        update_quest_progress(QuestType.TournamentEnroll, KingdomManager.ActiveLineage, 1d);
    }

    /// <summary>
    /// Tournament state changes trigger a quick assignment pass.
    /// </summary>
    private static void on_tournament_state_changed_listener()
    {
        queue_assign_quests(DELAY_OVERRIDE);
    }

    /// <summary>
    /// The video event index restarts when the feature becomes Invalid; a quick pass follows.
    /// </summary>
    private static void on_video_event_state_changed_listener()
    {
        if(VideoEventManager.FeatureState == FeatureState.Invalid)
        {
            CurrentIndexEvent = 0;
        }

        queue_assign_quests(DELAY_OVERRIDE);
    }

    /// <summary>
    /// These tests start from fresh save data and write persisted values through the private
    /// setters. Each returns true once its checks have been issued.
    /// </summary>
    private static bool unit_test_CurrentDailyReward()
    {
        Unit.test(CurrentDailyReward == 0);
        CurrentDailyReward = 1;
        Unit.test(CurrentDailyReward == 1);
        CurrentDailyReward = 2;
        Unit.test(CurrentDailyReward == 2);
        CurrentDailyReward = 0;
        Unit.test(CurrentDailyReward == 0);

        return true;
    }
    
    private static bool unit_test_CurrentIndexEvent()
    {
        Unit.test(CurrentIndexEvent == 0);
        CurrentIndexEvent = 1;
        Unit.test(CurrentIndexEvent == 1);
        CurrentIndexEvent = 2;
        Unit.test(CurrentIndexEvent == 2);
        CurrentIndexEvent = 0;
        Unit.test(CurrentIndexEvent == 0);

        return true;
    }
    
    private static bool unit_test_CurrentIndexFestival()
    {
        Unit.test(CurrentIndexFestival == 0);
        CurrentIndexFestival = 1;
        Unit.test(CurrentIndexFestival == 1);
        CurrentIndexFestival = 2;
        Unit.test(CurrentIndexFestival == 2);
        CurrentIndexFestival = 0;
        Unit.test(CurrentIndexFestival == 0);

        return true;
    }
    
    private static bool unit_test_CurrentIndexStory()
    {
        Unit.test(CurrentIndexStory == 0);
        CurrentIndexStory = 1;
        Unit.test(CurrentIndexStory == 1);
        CurrentIndexStory = 2;
        Unit.test(CurrentIndexStory == 2);
        CurrentIndexStory = 0;
        Unit.test(CurrentIndexStory == 0);

        return true;
    }

    private static bool unit_test_DescriptionUnavailable()
    {
        Unit.test(DescriptionUnavailable == Localization.Get("DESCRIPTION_LOCKED_KEEP_PLAYING"));

        return true;
    }

    private static bool unit_test_IsAvailable()
    {
        Unit.test(!IsAvailable);
        Unit.test(IsAvailable);

        return true;
    }

    private static bool unit_test_IsAvailableAccelerateQuestRefresh()
    {
        Unit.test(!IsAvailableAccelerateQuestRefresh);
        Unit.test(TimeAccelerateReset == Main.Midnight);
        Unit.test(IsAvailableAccelerateQuestRefresh == NetworkStateManager.isConnected);

        NumAccelerateQuestRefresh = MonoBehaviourSingletonTycoon<QuestManager>.Data.m_limit_quest_refresh;

        Unit.test(!IsAvailableAccelerateQuestRefresh);

        return true;
    }

    private static bool unit_test_IsAvailableAccelerateRewardDaily()
    {
        Unit.test(!IsAvailableAccelerateRewardDaily);
        Unit.test(TimeAccelerateReset == Main.Midnight);
        Unit.test(IsAvailableAccelerateRewardDaily == NetworkStateManager.isConnected);

        NumAccelerateRewardDaily = MonoBehaviourSingletonTycoon<QuestManager>.Data.m_limit_reward_reward;

        Unit.test(!IsAvailableAccelerateRewardDaily);

        return true;
    }

    private static bool unit_test_IsRewardAvailable()
    {
        Unit.test(!IsRewardAvailable);

        Unit.test(!IsRewardAvailable);
        PlayerResourceManager.add_amount(PlayerResourceType.QuestPoint, s_quest_point_goals[TierTypeReward], PlayerResourceSource.UnitTest);
        Unit.test(IsRewardAvailable);

        PlayerResourceManager.remove_all(PlayerResourceType.QuestPoint, PlayerResourceSource.UnitTest);
        Unit.test(!IsRewardAvailable);

        return true;
    }

    private static bool unit_test_IsRewardDailyAvailable()
    {
        Unit.test(!IsRewardDailyAvailable);
        Unit.test(IsRewardDailyAvailable);

        CurrentDailyReward = -1;
        Unit.test(!IsRewardDailyAvailable);

        CurrentDailyReward = 0;
        TimeDailyRewardAvailable = Main.CurrentTime + 1;

        Unit.test(!IsRewardDailyAvailable);

        return true;
    }

    private static bool unit_test_IsStoryComplete()
    {
        Unit.test(!IsStoryComplete);

        CurrentIndexStory = s_quests_category[QuestCategory.Story].Length;
        Unit.test(IsStoryComplete);

        return true;
    }

    private static bool unit_test_NumQuestsCompleteStandard()
    {
        Unit.test(NumQuestsCompleteStandard == 0);
        NumQuestsCompleteStandard = 1;
        Unit.test(NumQuestsCompleteStandard == 1);
        NumQuestsCompleteStandard = 2;
        Unit.test(NumQuestsCompleteStandard == 2);
        NumQuestsCompleteStandard = 0;
        Unit.test(NumQuestsCompleteStandard == 0);

        return true;
    }

    private static bool unit_test_NumQuestPointDaily()
    {
        Unit.test(NumQuestPointDaily == MonoBehaviourSingletonTycoon<QuestManager>.Data.m_rewards_daily_points);
        return true;
    }

    private static bool unit_test_NumRewardsCollected()
    {
        Unit.test(NumRewardsCollected == 0);
        NumRewardsCollected = 1;
        Unit.test(NumRewardsCollected == 1);
        NumRewardsCollected = 2;
        Unit.test(NumRewardsCollected == 2);
        NumRewardsCollected = 0;
        Unit.test(NumRewardsCollected == 0);

        return true;
    }

    private static bool unit_test_NumRefreshesLifetime()
    {
        Unit.test(NumRefreshesLifetime == 0);
        NumRefreshesLifetime = 1;
        Unit.test(NumRefreshesLifetime == 1);
        NumRefreshesLifetime = 2;
        Unit.test(NumRefreshesLifetime == 2);
        NumRefreshesLifetime = 0;
        Unit.test(NumRefreshesLifetime == 0);

        return true;
    }

    private static bool unit_test_NumAccelerateQuestRefresh()
    {
        Unit.test(NumAccelerateQuestRefresh == 0);
        NumAccelerateQuestRefresh = 1;
        Unit.test(NumAccelerateQuestRefresh == 1);
        NumAccelerateQuestRefresh = 2;
        Unit.test(NumAccelerateQuestRefresh == 2);
        NumAccelerateQuestRefresh = 0;
        Unit.test(NumAccelerateQuestRefresh == 0);

        return true;
    }

    private static bool unit_test_NumAccelerateRewardDaily()
    {
        Unit.test(NumAccelerateRewardDaily == 0);
        NumAccelerateRewardDaily = 1;
        Unit.test(NumAccelerateRewardDaily == 1);
        NumAccelerateRewardDaily = 2;
        Unit.test(NumAccelerateRewardDaily == 2);
        NumAccelerateRewardDaily = 0;
        Unit.test(NumAccelerateRewardDaily == 0);

        return true;
    }

    /// <summary>
    /// The getter runs refresh_daily_timers, so afterwards TimeDailyRewardReset is expected to
    /// equal Main.Midnight.
    /// </summary>
    private static bool unit_test_SecondsRemainingRewardDaily()
    {
        Unit.test(SecondsRemainingRewardDaily == 0);
        TimeDailyRewardAvailable = Main.CurrentTime + 1;
        Unit.test(SecondsRemainingRewardDaily == 1);

        CurrentDailyReward = 1;
        TimeDailyRewardAvailable = Main.CurrentTime;
        Unit.test(CurrentDailyReward == 1);
        Unit.test(SecondsRemainingRewardDaily == 0);
        Unit.test(TimeDailyRewardAvailable == Main.CurrentTime);
        Unit.test(TimeDailyRewardReset == Main.Midnight);

        return true;
    }

    private static bool unit_test_SecondsAccelerateRefresh()
    {
        Unit.test(SecondsAccelerateRefresh == MonoBehaviourSingletonTycoon<QuestManager>.Data.m_seconds_accelerate_refresh);

        return true;
    }

    private static bool unit_test_SecondsAccelerateReward()
    {
        Unit.test(SecondsAccelerateReward == MonoBehaviourSingletonTycoon<QuestManager>.Data.m_seconds_accelerate_reward);

        return true;
    }

    /// <summary>
    /// Fresh data reads the one-year default of TimeRareAvailable.
    /// </summary>
    private static bool unit_test_SecondsRemainingQuestRare()
    {
        Unit.test(MathHelper.approximately(SecondsRemainingQuestRare, 31536000d));

        TimeRareAvailable = Main.CurrentTime + 1;
        Unit.test(SecondsRemainingQuestRare == 1);

        TimeRareAvailable = Main.CurrentTime;
        Unit.test(SecondsRemainingQuestRare == 0);

        return true;
    }

    private static bool unit_test_SecondsRemainingQuestRefresh()
    {
        Unit.test(SecondsRemainingQuestRefresh == 0);
        TimeQuestRefresh = Main.CurrentTime + 1;
        Unit.test(SecondsRemainingQuestRefresh == 1);
        TimeQuestRefresh = Main.CurrentTime;
        Unit.test(SecondsRemainingQuestRefresh == 0);

        return true;
    }

    private static bool unit_test_TierTypeReward()
    {
        Unit.test(TierTypeReward != TierType.Invalid);
        Unit.test(TierTypeReward == TierType.Bronze);

        TierTypeReward = TierType.Silver;
        Unit.test(TierTypeReward == TierType.Silver);
        TierTypeReward = TierType.Gold;
        Unit.test(TierTypeReward == TierType.Gold);

        return true;
    }

    /// <summary>
    /// Puts the first quest of each category alone in the active list and checks the tier mapping,
    /// skipping categories where first() gives null.
    /// </summary>
    private static bool unit_test_TierTypeRare()
    {
        for(int i = 0; i < EnumList.QUEST_CATEGORY.Length; i++)
        {
            QuestCategory quest_category = EnumList.QUEST_CATEGORY[i];
            QuestDefinition quest = s_quests_category[quest_category].first();

            if(quest == null)
            {
                continue;
            }

            ActiveQuests.Clear();
            ActiveQuests.Add(quest);

            switch(quest_category)
            {
                case QuestCategory.RareBronze: Unit.test(TierTypeRare == TierType.Bronze); break;
                case QuestCategory.RareSilver: Unit.test(TierTypeRare == TierType.Silver); break;
                case QuestCategory.RareGold: Unit.test(TierTypeRare == TierType.Gold); break;
                case QuestCategory.RarePlatinum: Unit.test(TierTypeRare == TierType.Platinum); break;
                default: Unit.test(TierTypeRare == TierType.Invalid); break;
            }
        }

        return true;
    }

    private static bool unit_test_TimeDailyRewardAvailable()
    {
        Unit.test(TimeDailyRewardAvailable == 0);
        TimeDailyRewardAvailable = Main.CurrentTime;
        Unit.test(TimeDailyRewardAvailable == Main.CurrentTime);
        TimeDailyRewardAvailable = Main.Midnight;
        Unit.test(TimeDailyRewardAvailable == Main.Midnight);

        return true;
    }

    private static bool unit_test_TimeDailyRewardReset()
    {
        Unit.test(TimeDailyRewardReset == 0);
        TimeDailyRewardReset = Main.CurrentTime;
        Unit.test(TimeDailyRewardReset == Main.CurrentTime);
        TimeDailyRewardReset = Main.Midnight;
        Unit.test(TimeDailyRewardReset == Main.Midnight);

        return true;
    }

    private static bool unit_test_TimeQuestRefresh()
    {
        Unit.test(TimeQuestRefresh == 0);
        TimeQuestRefresh = Main.CurrentTime;
        Unit.test(TimeQuestRefresh == Main.CurrentTime);
        TimeQuestRefresh = Main.Midnight;
        Unit.test(TimeQuestRefresh == Main.Midnight);

        return true;
    }

    private static bool unit_test_TimeRareAvailable()
    {
        Unit.test(TimeRareAvailable == 0);
        TimeRareAvailable = Main.CurrentTime;
        Unit.test(TimeRareAvailable == Main.CurrentTime);
        TimeRareAvailable = Main.Midnight;
        Unit.test(TimeRareAvailable == Main.Midnight);

        return true;
    }
    
    private static bool unit_test_TimeAccelerateReset()
    {
        Unit.test(TimeAccelerateReset == 0);
        TimeAccelerateReset = Main.CurrentTime;
        Unit.test(TimeAccelerateReset == Main.CurrentTime);
        TimeAccelerateReset = Main.Midnight;
        Unit.test(TimeAccelerateReset == Main.Midnight);

        return true;
    }

    private static bool unit_test_TotalProgressPercent()
    {
        Unit.test(TotalProgressPercent == 0);

        for(int i = 0; i < ActiveQuests.Count; i++)
        {
            QuestDefinition quest = ActiveQuests[i];

            if(quest != null)
            {
                Unit.test(quest.Progress == 0);
            }
        }

        return true;
    }

    private static bool unit_test_UsedCurrencyPremium()
    {
        Unit.test(!UsedCurrencyPremium);
        UsedCurrencyPremium = true;
        Unit.test(UsedCurrencyPremium);
        UsedCurrencyPremium = false;
        Unit.test(!UsedCurrencyPremium);

        return true;
    }

    private static bool unit_test_UsedTokenQuest()
    {
        Unit.test(!UsedTokenQuest);
        UsedTokenQuest = true;
        Unit.test(UsedTokenQuest);
        UsedTokenQuest = false;
        Unit.test(!UsedTokenQuest);

        return true;
    }

    private static bool unit_test_UsedTokenQuestRefresh()
    {
        Unit.test(!UsedTokenQuestRefresh);
        UsedTokenQuestRefresh = true;
        Unit.test(UsedTokenQuestRefresh);
        UsedTokenQuestRefresh = false;
        Unit.test(!UsedTokenQuestRefresh);

        return true;
    }

    /// <summary>
    /// Checks that setup clears the debug overrides and builds non-empty tables.
    /// </summary>
    private static bool unit_test_setup()
    {
        setup();

        Unit.test(QuestManager.DebugQuestCategoryRare == QuestCategory.Invalid);
        Unit.test(QuestManager.DebugQuestType == QuestType.Invalid);
        Unit.test(QuestManager.DebugTierType == TierType.Invalid);
        Unit.test(ActiveQuests.is_null_or_empty());

        Unit.test(!s_quests.is_null_or_empty());
        Unit.test(!s_quests_category.is_null_or_empty());
        
        return true;
    }

    /// <summary>
    /// A zero amount is refused without counting or scheduling. With an hour left, the default
    /// amount shortens the timer, counts once and schedules a pass.
    /// </summary>
    private static bool unit_test_accelerate_quest_refresh()
    {
        accelerate_quest_refresh(0);
        Unit.test(NumAccelerateQuestRefresh == 0);
        Unit.test(s_coroutine_assign_quests == null);

        TimeQuestRefresh = Main.CurrentTime + 3600;

        accelerate_quest_refresh();
        Unit.test(NumAccelerateQuestRefresh == 1);
        Unit.test(TimeQuestRefresh < Main.CurrentTime + 3600);
        Unit.test(s_coroutine_assign_quests != null);

        return true;
    }

    /// <summary>
    /// Setting the reset time to Main.Midnight first keeps refresh_daily_timers from resetting the
    /// availability time, provided Main.Midnight is ahead of now.
    /// </summary>
    private static bool unit_test_accelerate_reward_daily()
    {
        accelerate_reward_daily(0);
        Unit.test(NumAccelerateRewardDaily == 0);

        TimeDailyRewardAvailable = Main.CurrentTime + 3600;
        TimeDailyRewardReset = Main.Midnight;

        accelerate_reward_daily();
        Unit.test(NumAccelerateRewardDaily == 1);
        Unit.test(TimeDailyRewardAvailable < Main.CurrentTime + 3600);

        return true;
    }

    private static bool unit_test_get_festival_type()
    {
        Unit.test(get_festival_type((QuestDefinition)null) == FestivalType.Invalid);

        for(int i = 0; i < s_quests.Length; i++)
        {
            QuestDefinition quest = s_quests[i];

            switch(quest.QuestCategory)
            {
                case QuestCategory.FestivalCapitalistHill: Unit.test(get_festival_type(quest) == FestivalType.CapitalistHill); break;
                case QuestCategory.FestivalChristmas: Unit.test(get_festival_type(quest) == FestivalType.Christmas); break;
                case QuestCategory.FestivalEaster: Unit.test(get_festival_type(quest) == FestivalType.Easter); break;
                case QuestCategory.FestivalFathersDay: Unit.test(get_festival_type(quest) == FestivalType.FathersDay); break;
                case QuestCategory.FestivalHalloween: Unit.test(get_festival_type(quest) == FestivalType.Halloween); break;
                case QuestCategory.FestivalIndependenceDay: Unit.test(get_festival_type(quest) == FestivalType.IndependenceDay); break;
                case QuestCategory.FestivalLaborDay: Unit.test(get_festival_type(quest) == FestivalType.LaborDay); break;
                case QuestCategory.FestivalMotoCity: Unit.test(get_festival_type(quest) == FestivalType.MotoCity); break;
                case QuestCategory.FestivalSpring: Unit.test(get_festival_type(quest) == FestivalType.Spring); break;
                case QuestCategory.FestivalStPatricks: Unit.test(get_festival_type(quest) == FestivalType.StPatricks); break;
                case QuestCategory.FestivalSummer: Unit.test(get_festival_type(quest) == FestivalType.Summer); break;
                case QuestCategory.FestivalSuperBowl: Unit.test(get_festival_type(quest) == FestivalType.SuperBowl); break;
                case QuestCategory.FestivalThanksgiving: Unit.test(get_festival_type(quest) == FestivalType.Thanksgiving); break;
                case QuestCategory.FestivalValentines: Unit.test(get_festival_type(quest) == FestivalType.Valentines); break;
                default: Unit.test(get_festival_type(quest) == FestivalType.Invalid); break;
            }
        }
        
        for(int i = 0; i < EnumList.QUEST_CATEGORY.Length; i++)
        {
            QuestCategory quest_category = EnumList.QUEST_CATEGORY[i];

            switch(quest_category)
            {
                case QuestCategory.FestivalCapitalistHill: Unit.test(get_festival_type(quest_category) == FestivalType.CapitalistHill); break;
                case QuestCategory.FestivalChristmas: Unit.test(get_festival_type(quest_category) == FestivalType.Christmas); break;
                case QuestCategory.FestivalEaster: Unit.test(get_festival_type(quest_category) == FestivalType.Easter); break;
                case QuestCategory.FestivalFathersDay: Unit.test(get_festival_type(quest_category) == FestivalType.FathersDay); break;
                case QuestCategory.FestivalHalloween: Unit.test(get_festival_type(quest_category) == FestivalType.Halloween); break;
                case QuestCategory.FestivalIndependenceDay: Unit.test(get_festival_type(quest_category) == FestivalType.IndependenceDay); break;
                case QuestCategory.FestivalLaborDay: Unit.test(get_festival_type(quest_category) == FestivalType.LaborDay); break;
                case QuestCategory.FestivalMotoCity: Unit.test(get_festival_type(quest_category) == FestivalType.MotoCity); break;
                case QuestCategory.FestivalSpring: Unit.test(get_festival_type(quest_category) == FestivalType.Spring); break;
                case QuestCategory.FestivalStPatricks: Unit.test(get_festival_type(quest_category) == FestivalType.StPatricks); break;
                case QuestCategory.FestivalSummer: Unit.test(get_festival_type(quest_category) == FestivalType.Summer); break;
                case QuestCategory.FestivalSuperBowl: Unit.test(get_festival_type(quest_category) == FestivalType.SuperBowl); break;
                case QuestCategory.FestivalThanksgiving: Unit.test(get_festival_type(quest_category) == FestivalType.Thanksgiving); break;
                case QuestCategory.FestivalValentines: Unit.test(get_festival_type(quest_category) == FestivalType.Valentines); break;
                default: Unit.test(get_festival_type(quest_category) == FestivalType.Invalid); break;
            }
        }

        return true;
    }

    private static bool unit_test_get_next_house_unlock()
    {
        BuildingHouse house = get_next_house_unlock();

        Unit.test(house != null);
        Unit.test(house.KingdomType == KingdomType.CapitalistHill);

        house = get_next_house_unlock();

        Unit.test(house != null);
        Unit.test(house.KingdomType == KingdomType.MoneyWood);

        house = get_next_house_unlock();

        Unit.test(house != null);
        Unit.test(house.KingdomType == KingdomType.Tapan);

        house = get_next_house_unlock();

        Unit.test(house == null);

        return true;
    }

    private static bool unit_test_get_num_active()
    {
        for(int i = 0; i < EnumList.QUEST_CATEGORY.Length; i++)
        {
            QuestCategory quest_category = EnumList.QUEST_CATEGORY[i];
            
            Unit.test(get_num_active(quest_category) == 0);

            QuestDefinition[] quests = s_quests_category[quest_category];

            ActiveQuests.AddRange(quests);

            if(quests.is_null_or_empty())
            {
                Unit.test(get_num_active(quest_category) == 0);
            }
            else
            {
                Unit.test(get_num_active(quest_category) == quests.Length);
            }
        }

        return true;
    }
    
    private static bool unit_test_get_num_unlocked()
    {
        for(int i = 0; i < EnumList.QUEST_CATEGORY.Length; i++)
        {
            QuestCategory quest_category = EnumList.QUEST_CATEGORY[i];

            if(quest_category == QuestCategory.Invalid)
            {
                Unit.test(get_num_unlocked(quest_category) == 0);
            }
            else if(is_rare(quest_category))
            {
                TimeRareAvailable = Main.CurrentTime + 31536000d;
                Unit.test(get_num_unlocked(quest_category) == 0);

                TimeRareAvailable = 0;
                Unit.test(get_num_unlocked(quest_category) == 1);
            }
            else if(quest_category != QuestCategory.Standard)
            {
                Unit.test(get_num_unlocked(quest_category) == 1);
            }
            else
            {
                Unit.test(get_num_unlocked(quest_category) == 0);

                CurrentIndexStory = s_quests_category[QuestCategory.Story].Length;
                Unit.test(get_num_unlocked(quest_category) == 1);

                Unit.test(get_num_unlocked(quest_category) == 2);
                Unit.test(get_num_unlocked(quest_category) == 3);
                Unit.test(get_num_unlocked(quest_category) == 4);
            }
        }

        return true;
    }

    private static bool unit_test_get_quest_points()
    {
        for(int i = 0; i < EnumList.QUEST_CATEGORY.Length; i++)
        {
            QuestCategory quest_category = EnumList.QUEST_CATEGORY[i];

            Unit.test(get_quest_points(quest_category) == s_quest_points[quest_category]);
        }

        return true;
    }

    private static bool unit_test_get_quest_points_required()
    {
        for(int a = 0; a < EnumList.TIER_TYPE.Length; a++)
        {
            TierType tier_type = EnumList.TIER_TYPE[a];
            TierTypeReward = tier_type;
            Unit.test(get_quest_points_required() == get_quest_points_required(TierTypeReward));
            Unit.test(get_quest_points_required(tier_type) == s_quest_point_goals[tier_type]);
        }

        return true;
    }

    /// <summary>
    /// Without tokens the price is premium currency; after a token is added, the token price is
    /// returned.
    /// </summary>
    private static bool unit_test_get_refresh_price()
    {
        Unit.test(get_refresh_price() == REFRESH_PRICE);

        PlayerResourceManager.add_amount(TOKEN_REFRESH, PlayerResourceSource.UnitTest);

        Unit.test(get_refresh_price() == TOKEN_REFRESH);

        return true;
    }

    private static bool unit_test_get_reward()
    {
        RewardBase reward = get_reward();
        Unit.test(reward == null);

        reward = get_reward();
        Unit.test(reward != null);

        return true;
    }

    /// <summary>
    /// With both times an hour ahead the result is null; once the available time is 0, a daily
    /// reward with source QuestDaily is expected.
    /// </summary>
    private static bool unit_test_get_reward_daily()
    {
        TimeDailyRewardAvailable = TimeDailyRewardReset = Main.CurrentTime + 3600;
        Unit.test(get_reward_daily() == null);

        TimeDailyRewardAvailable = 0;
        RewardBase reward = get_reward_daily();
        Unit.test(reward != null);
        Unit.test(reward.Source == RewardSource.QuestDaily);

        return true;
    }

    private static bool unit_test_is_active()
    {
        for(int i = 0; i < EnumList.QUEST_TYPE.Length; i++)
        {
            Unit.test(!is_active(EnumList.QUEST_TYPE[i]));
        }

        for(int i = 0; i < ActiveQuests.Count; i++)
        {
            QuestDefinition quest = ActiveQuests[i];

            Unit.test(quest != null);
            Unit.test(is_active(quest.QuestType));
        }

        return true;
    }

    private static bool unit_test_is_active_rare()
    {
        Unit.test(!is_active_rare());

        ActiveQuests.Add(s_quests_category[QuestCategory.RareBronze].first());

        Unit.test(is_active_rare());

        return true;
    }

    private static bool unit_test_is_advisor()
    {
        Unit.test(!is_advisor((QuestDefinition)null));

        for(int i = 0; i < s_quests.Length; i++)
        {
            QuestDefinition quest = s_quests[i];

            switch(quest.QuestType)
            {
                case QuestType.AdvisorCountDelta:
                case QuestType.AdvisorLevelUp:
                case QuestType.AdvisorUnlock:
                {
                    Unit.test(is_advisor(quest));
                    break;
                }
                default:
                {
                    Unit.test(!is_advisor(quest));
                    break;
                }
            }
        }

        for(int i = 0; i < EnumList.QUEST_TYPE.Length; i++)
        {
            QuestType quest_type = EnumList.QUEST_TYPE[i];

            switch(quest_type)
            {
                case QuestType.AdvisorCountDelta:
                case QuestType.AdvisorLevelUp:
                case QuestType.AdvisorUnlock:
                {
                    Unit.test(is_advisor(quest_type));
                    break;
                }
                default:
                {
                    Unit.test(!is_advisor(quest_type));
                    break;
                }
            }
        }

        return true;
    }

    private static bool unit_test_is_festival()
    {
        Unit.test(!is_festival((QuestDefinition)null));

        for(int i = 0; i < s_quests.Length; i++)
        {
            QuestDefinition quest = s_quests[i];

            switch(quest.QuestCategory)
            {
                case QuestCategory.FestivalEaster:
                case QuestCategory.FestivalSummer:
                case QuestCategory.FestivalHalloween:
                case QuestCategory.FestivalThanksgiving:
                case QuestCategory.FestivalChristmas:
                case QuestCategory.FestivalSuperBowl:
                case QuestCategory.FestivalValentines:
                case QuestCategory.FestivalStPatricks:
                case QuestCategory.FestivalSpring:
                case QuestCategory.FestivalFathersDay:
                case QuestCategory.FestivalIndependenceDay:
                case QuestCategory.FestivalLaborDay:
                case QuestCategory.FestivalMotoCity:
                case QuestCategory.FestivalCapitalistHill:
                {
                    Unit.test(is_festival(quest));
                    break;
                }
                default:
                {
                    Unit.test(!is_festival(quest));
                    break;
                }
            }
        }

        for(int i = 0; i < EnumList.QUEST_CATEGORY.Length; i++)
        {
            QuestCategory quest_category = EnumList.QUEST_CATEGORY[i];

            switch(quest_category)
            {
                case QuestCategory.FestivalEaster:
                case QuestCategory.FestivalSummer:
                case QuestCategory.FestivalHalloween:
                case QuestCategory.FestivalThanksgiving:
                case QuestCategory.FestivalChristmas:
                case QuestCategory.FestivalSuperBowl:
                case QuestCategory.FestivalValentines:
                case QuestCategory.FestivalStPatricks:
                case QuestCategory.FestivalSpring:
                case QuestCategory.FestivalFathersDay:
                case QuestCategory.FestivalIndependenceDay:
                case QuestCategory.FestivalLaborDay:
                case QuestCategory.FestivalMotoCity:
                case QuestCategory.FestivalCapitalistHill:
                {
                    Unit.test(is_festival(quest_category));
                    break;
                }
                default:
                {
                    Unit.test(!is_festival(quest_category));
                    break;
                }
            }
        }

        return true;
    }

    private static bool unit_test_is_rare()
    {
        Unit.test(!is_rare((QuestDefinition)null));

        for(int i = 0; i < s_quests.Length; i++)
        {
            QuestDefinition quest = s_quests[i];

            switch(quest.QuestCategory)
            {
                case QuestCategory.RareBronze:
                case QuestCategory.RareSilver:
                case QuestCategory.RareGold:
                case QuestCategory.RarePlatinum:
                {
                    Unit.test(is_rare(quest));
                    break;
                }
                default:
                {
                    Unit.test(!is_rare(quest));
                    break;
                }
            }
        }

        for(int i = 0; i < EnumList.QUEST_CATEGORY.Length; i++)
        {
            QuestCategory quest_category = EnumList.QUEST_CATEGORY[i];

            switch(quest_category)
            {
                case QuestCategory.RareBronze:
                case QuestCategory.RareSilver:
                case QuestCategory.RareGold:
                case QuestCategory.RarePlatinum:
                {
                    Unit.test(is_rare(quest_category));
                    break;
                }
                default:
                {
                    Unit.test(!is_rare(quest_category));
                    break;
                }
            }
        }
        
        return true;
    }

    private static bool unit_test_localize_strings()
    {
        localize_strings();

        for(int i = 0; i < s_quests.Length; i++)
        {
            QuestDefinition quest = s_quests[i];
            Unit.test(!string.IsNullOrEmpty(quest.Description));
        }

        return true;
    }

    /// <summary>
    /// The first call expects no count, which holds only while IsAvailable is false. Each later
    /// call expects one more.
    /// </summary>
    private static bool unit_test_refresh_quests()
    {
        PlayerResourceDelta resource_delta = get_refresh_price();

        refresh_quests(resource_delta.PlayerResourceType);
        Unit.test(NumRefreshesLifetime == 0);

        resource_delta = get_refresh_price();
        PlayerResourceManager.add_amount(resource_delta, PlayerResourceSource.UnitTest);
        refresh_quests(resource_delta.PlayerResourceType);
        Unit.test(NumRefreshesLifetime == 1);

        resource_delta = get_refresh_price();
        PlayerResourceManager.add_amount(resource_delta, PlayerResourceSource.UnitTest);
        refresh_quests(resource_delta.PlayerResourceType);
        Unit.test(NumRefreshesLifetime == 2);

        for(int i = 0; i < ActiveQuests.Count; i++)
        {
            QuestDefinition quest = ActiveQuests[i];
            Unit.test(quest != null);
            Unit.test(quest.Progress == 0);
        }

        return true;
    }

    /// <summary>
    /// Null leaves everything unchanged. A real reward raises the count from 1 to 2, clears the
    /// flags and sets FIRST_TIER_TYPE[2], Silver.
    /// </summary>
    private static bool unit_test_update_reward_data()
    {
        NumRewardsCollected = 1;
        UsedCurrencyPremium = true;
        UsedTokenQuest = true;
        UsedTokenQuestRefresh = true;

        update_reward_data(null);

        Unit.test(NumRewardsCollected == 1);
        Unit.test(UsedCurrencyPremium);
        Unit.test(UsedTokenQuest);
        Unit.test(UsedTokenQuestRefresh);

        RewardPlayerResource reward = RewardManager.get_reward(TierType.Bronze, RewardSource.QuestCrate) as RewardPlayerResource;
        update_reward_data(reward);

        Unit.test(NumRewardsCollected == 2);
        Unit.test(!UsedCurrencyPremium);
        Unit.test(!UsedTokenQuest);
        Unit.test(!UsedTokenQuestRefresh);
        Unit.test(TierTypeReward == FIRST_TIER_TYPE[NumRewardsCollected]);

        return true;
    }

    /// <summary>
    /// Null changes nothing. From index 1 a claim moves to 2 with a four-hour wait, and claiming at
    /// 2 sets -1 with a one-year wait.
    /// </summary>
    private static bool unit_test_update_reward_daily_data()
    {
        CurrentDailyReward = 1;

        update_reward_daily_data(null);

        Unit.test(CurrentDailyReward == 1);

        RewardPlayerResource reward = RewardManager.get_reward(TierType.Bronze, RewardSource.QuestCrate) as RewardPlayerResource;
        update_reward_daily_data(reward);

        Unit.test(CurrentDailyReward == 2);
        Unit.test(PlayerResourceManager.has_amount(PlayerResourceType.QuestPoint, MonoBehaviourSingletonTycoon<QuestManager>.Data.m_rewards_daily_points));
        Unit.test(TimeDailyRewardAvailable == Main.CurrentTime + 14400d);

        update_reward_daily_data(reward);

        Unit.test(CurrentDailyReward == -1);
        Unit.test(TimeDailyRewardAvailable == Main.CurrentTime + 31536000d);

        return true;
    }

    private static bool unit_test_on_stop_all_coroutines()
    {
        Unit.test(s_coroutine_assign_quests == null);

        return true;
    }

    #region private methods

    /// <summary>
    /// Assigns every quest in turn and checks that it is active, the rare timer push and the tap
    /// reset.
    /// </summary>
    private static bool unit_test_assign_quest()
    {
        Unit.test(() => { QuestManager.assign_quest((QuestDefinition)null); });

        for(int i = 0; i < s_quests.Length; i++)
        {
            QuestDefinition quest = s_quests[i];
            QuestManager.assign_quest(quest);

            Unit.test(QuestManager.is_active(quest));

            if(QuestManager.is_rare(quest))
            {
                Unit.test(TimeRareAvailable == Main.CurrentTime + 31536000d);
            }

            if(quest.QuestType == QuestType.TapCurrencyGoldEmpire)
            {
                Unit.test(!TapManager.HasHadForcedCurrencyGoldEmpire);
            }

            if(quest.QuestType == QuestType.TapCurrencyPremium)
            {
                Unit.test(!TapManager.HasHadForcedCurrencyPremium);
            }
        }

        return true;
    }

    private static bool unit_test_assign_quests()
    {
        assign_quests();
        Unit.test(ActiveQuests.Count == 0);
        
        assign_quests();
        Unit.test(ActiveQuests.Count > 0);
        Unit.test(TimeQuestRefresh == Main.CurrentTime + MonoBehaviourSingletonTycoon<QuestManager>.Data.m_seconds_quest_refresh);
        Unit.test(NumQuestsCompleteStandard == 0);
        Unit.test(s_coroutine_assign_quests != null);

        return true;
    }

    /// <summary>
    /// Fills the list with all quests, then for each non-festival category checks that it is
    /// active, clears it and checks that it is gone.
    /// </summary>
    private static bool unit_test_clear_quest()
    {
        ActiveQuests.AddRange(s_quests);

        for(int i = 0; i < EnumList.QUEST_CATEGORY.Length; i++)
        {
            QuestCategory quest_category = EnumList.QUEST_CATEGORY[i];

            if(is_festival(quest_category))
            {
                continue;
            }

            if(quest_category == QuestCategory.Invalid)
            {
                Unit.test(!is_active(quest_category));
            }
            else
            {
                Unit.test(is_active(quest_category));
            }

            clear_quest(quest_category);
            Unit.test(!is_active(quest_category));
        }

        return true;
    }

    /// <summary>
    /// Every category but Invalid is expected to yield a quest of that category.
    /// </summary>
    private static bool unit_test_fetch_quest()
    {
        for(int i = 0; i < EnumList.QUEST_CATEGORY.Length; i++)
        {
            QuestCategory quest_category = EnumList.QUEST_CATEGORY[i];

            QuestDefinition quest = fetch_quest(quest_category);

            if(quest_category == QuestCategory.Invalid)
            {
                Unit.test(quest == null);
            }
            else
            {
                Unit.test(quest != null);
                Unit.test(quest.QuestCategory == quest_category);
            }
        }

        return true;
    }

    /// <summary>
    /// Only linear categories return a quest; others have index -1 and give null.
    /// </summary>
    private static bool unit_test_fetch_quest_linear()
    {
        for(int i = 0; i < EnumList.QUEST_CATEGORY.Length; i++)
        {
            QuestCategory quest_category = EnumList.QUEST_CATEGORY[i];

            QuestDefinition quest = fetch_quest_linear(quest_category);

            switch(quest_category)
            {
                case QuestCategory.Story:
                case QuestCategory.VideoEvent:
                {
                    Unit.test(quest != null);
                    Unit.test(quest.QuestCategory == quest_category);

                    break;
                }
                default:
                {
                    if(is_festival(quest_category))
                    {
                        Unit.test(quest != null);
                        Unit.test(quest.QuestCategory == quest_category);
                    }
                    else
                    {
                        Unit.test(quest == null);
                    }

                    break;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Expects some of the added quests to drop out.
    /// </summary>
    private static bool unit_test_remove_expired_quests()
    {
        ActiveQuests.AddRange(s_quests);
        remove_expired_quests();

        Unit.test(ActiveQuests.Count < s_quests.Length);
        
        return true;
    }

    /// <summary>
    /// Saving all quests writes only the first MAX_QUEST_COUNT, so reloading through setup gives
    /// exactly that many.
    /// </summary>
    private static bool unit_test_save_active_quests()
    {
        ActiveQuests.AddRange(s_quests);
        save_active_quests();
        ActiveQuests.Clear();

        setup();
        Unit.test(ActiveQuests.Count == MAX_QUEST_COUNT);

        return true;
    }

    private static bool unit_test_queue_assign_quests()
    {
        queue_assign_quests();
        Unit.test(s_coroutine_assign_quests != null);
        return true;
    }

    /// <summary>
    /// Bounds of 432000 and 864000 seconds (5 and 10 days) enclose the 5 to 9 day range.
    /// </summary>
    private static bool unit_test_set_time_available_rare()
    {
        set_time_available_rare();
        Unit.test(TimeRareAvailable >= Main.CurrentTime + 432000d);
        Unit.test(TimeRareAvailable <= Main.CurrentTime + 864000d);
        return true;
    }

    /// <summary>
    /// Checks a call with an Invalid type and null arguments through Unit.test's action form.
    /// </summary>
    private static bool unit_test_update_quest_progress()
    {
        Unit.test(() =>
        {
            QuestManager.update_quest_progress(QuestType.Invalid, null);
        });

        Unit.test(() =>
        {
            QuestManager.update_quest_progress(QuestType.Invalid, null);
        });

        return true;
    }

    private static bool unit_test_on_advisor_count_changed_listener()
    {
        on_advisor_count_changed_listener(AdvisorManager.Advisors.first(), true, true, AdvisorSource.UnitTest);

        for(int i = 0; i < ActiveQuests.Count; i++)
        {
            QuestDefinition quest = ActiveQuests[i];
            Unit.test(quest.Progress > 0);
        }

        return true;
    }

    private static bool unit_test_on_building_purchase_listener()
    {
        on_building_purchase_listener(BuildingManager.get_house(KingdomType.MotoCity), new BuildingBase.UpgradeInfo());

        for(int i = 0; i < ActiveQuests.Count; i++)
        {
            QuestDefinition quest = ActiveQuests[i];
            Unit.test(quest.Progress > 0);
        }

        return true;
    }

    private static bool unit_test_on_building_upgraded_listener()
    {
        BuildingFranchise franchise = BuildingManager.get_franchise(ActiveQuests.first().FranchiseType);
        on_building_upgraded_listener(franchise, franchise.get_upgrade_info());

        for(int i = 0; i < ActiveQuests.Count; i++)
        {
            QuestDefinition quest = ActiveQuests[i];
            Unit.test(quest.Progress > 0);
        }

        return true;
    }

    private static bool unit_test_on_currency_premium_changed_listener()
    {
        on_currency_premium_changed_listener(null, -1, PlayerResourceSource.UnitTest);

        for(int i = 0; i < ActiveQuests.Count; i++)
        {
            QuestDefinition quest = ActiveQuests[i];
            Unit.test(quest.Progress == 0);
        }

        on_currency_premium_changed_listener(null, 1, PlayerResourceSource.UnitTest);

        for(int i = 0; i < ActiveQuests.Count; i++)
        {
            QuestDefinition quest = ActiveQuests[i];
            Unit.test(quest.Progress > 0);
        }

        return true;
    }
    
    private static bool unit_test_on_crate_key_changed_listener()
    {
        on_crate_key_changed_listener(null, -1, PlayerResourceSource.UnitTest);

        for(int i = 0; i < ActiveQuests.Count; i++)
        {
            QuestDefinition quest = ActiveQuests[i];
            Unit.test(quest.Progress == 0);
        }

        on_crate_key_changed_listener(null, 1, PlayerResourceSource.UnitTest);

        for(int i = 0; i < ActiveQuests.Count; i++)
        {
            QuestDefinition quest = ActiveQuests[i];
            Unit.test(quest.Progress > 0);
        }

        return true;
    }

    private static bool unit_test_on_currency_festival_changed_listener()
    {
        on_currency_festival_changed_listener(null, -1, PlayerResourceSource.UnitTest);

        for(int i = 0; i < ActiveQuests.Count; i++)
        {
            QuestDefinition quest = ActiveQuests[i];
            Unit.test(quest.Progress == 0);
        }

        on_currency_festival_changed_listener(null, 1, PlayerResourceSource.UnitTest);

        for(int i = 0; i < ActiveQuests.Count; i++)
        {
            QuestDefinition quest = ActiveQuests[i];
            Unit.test(quest.Progress > 0);
        }

        return true;
    }

    private static bool unit_test_on_currency_gold_empire_changed_listener()
    {
        on_currency_gold_empire_changed_listener(null, 1, PlayerResourceSource.GoldEmpire);

        for(int i = 0; i < ActiveQuests.Count; i++)
        {
            QuestDefinition quest = ActiveQuests[i];
            Unit.test(quest.Progress == 0);
        }

        on_currency_gold_empire_changed_listener(null, -1, PlayerResourceSource.GoldEmpire);

        for(int i = 0; i < ActiveQuests.Count; i++)
        {
            QuestDefinition quest = ActiveQuests[i];
            Unit.test(quest.Progress > 0);
        }

        return true;
    }
    
    private static bool unit_test_on_festival_state_changed_listener()
    {
        CurrentIndexFestival = 1;
        on_festival_state_changed_listener();
        Unit.test(CurrentIndexFestival == 0);
        Unit.test(s_coroutine_assign_quests != null);
        return true;
    }

    private static bool unit_test_on_game_unpause_listener()
    {
        on_game_unpause_listener();
        Unit.test(s_coroutine_assign_quests != null);
        return true;
    }

    private static bool unit_test_on_house_tap_listener()
    {
        BuildingHouse.TapInfo tap_info = new BuildingHouse.TapInfo(BuildingManager.get_house(KingdomType.DustValley));
        tap_info.IsCritical = true;
        tap_info.Amount = 1;
        on_house_tap_listener(tap_info);

        for(int i = 0; i < ActiveQuests.Count; i++)
        {
            QuestDefinition quest = ActiveQuests[i];
            Unit.test(quest.Progress > 0);
        }

        tap_info.PlayerResourceType = PlayerResourceType.CurrencyGoldEmpire;
        on_house_tap_listener(tap_info);

        for(int i = 0; i < ActiveQuests.Count; i++)
        {
            QuestDefinition quest = ActiveQuests[i];
            Unit.test(quest.Progress > 0);
        }

        return true;
    }

    private static bool unit_test_on_lucky_event_accepted_listener()
    {
        LuckyEvent lucky_event = new LuckyEvent(new LuckyEventDefinition(LuckyEventType.MaturationIncome, LuckyEventSize.Small, 2, 30), LineageType.Earth, LuckyEventDoubling.None);
        on_lucky_event_accepted_listener(lucky_event);

        for(int i = 0; i < ActiveQuests.Count; i++)
        {
            QuestDefinition quest = ActiveQuests[i];
            Unit.test(quest.Progress > 0);
        }

        on_lucky_event_accepted_listener(lucky_event);

        for(int i = 0; i < ActiveQuests.Count; i++)
        {
            QuestDefinition quest = ActiveQuests[i];
            Unit.test(quest.Progress > 0);
        }

        return true;
    }

    private static bool unit_test_on_perk_activated_listener()
    {
        on_perk_activated_listener(PerkManager.get_perks(LineageType.Earth).first());

        for(int i = 0; i < ActiveQuests.Count; i++)
        {
            QuestDefinition quest = ActiveQuests[i];
            Unit.test(quest.Progress > 0);
        }

        return true;
    }

    private static bool unit_test_on_player_prestige_complete_listener()
    {
        on_player_prestige_complete_listener(true, new PlayerResourceDelta(PlayerResourceType.CurrencyPrestigeA, 1));

        for(int i = 0; i < ActiveQuests.Count; i++)
        {
            QuestDefinition quest = ActiveQuests[i];
            Unit.test(quest.Progress > 0);
        }

        return true;
    }

    private static bool unit_test_on_profit_boost_activated_listener()
    {
        on_profit_boost_activated_listener(LineageType.Earth, ProfitBoostSource.Invalid);

        for(int i = 0; i < ActiveQuests.Count; i++)
        {
            QuestDefinition quest = ActiveQuests[i];
            Unit.test(quest.Progress > 0);
        }

        return true;
    }

    private static bool unit_test_on_profit_boost_upgraded_listener()
    {
        on_profit_boost_upgraded_listener(LineageType.Earth);

        for(int i = 0; i < ActiveQuests.Count; i++)
        {
            QuestDefinition quest = ActiveQuests[i];
            Unit.test(quest.Progress > 0);
        }

        return true;
    }

    /// <summary>
    /// A null resource takes the early return.
    /// </summary>
    private static bool unit_test_on_quest_point_changed_listener()
    {
        Unit.test(() => { on_quest_point_changed_listener(null, 0, PlayerResourceSource.UnitTest); });
        return true;
    }

    /// <summary>
    /// Skips the first quest three times with different funds and checks which completion flags get
    /// set.
    /// </summary>
    private static bool unit_test_on_quest_progress_complete_listener()
    {
        bool has_upgraded_quest = true;

        Unit.test(() => { on_quest_progress_complete_listener(null); });

        QuestDefinition quest = s_quests.first();
        quest.skip();
        on_quest_progress_complete_listener(quest);

        Unit.test(!UsedCurrencyPremium);
        Unit.test(!UsedTokenQuest);

        PlayerResourceManager.add_amount(quest.CompleteNowPrice, PlayerResourceSource.UnitTest);
        quest.skip();
        on_quest_progress_complete_listener(quest);

        Unit.test(UsedCurrencyPremium == has_upgraded_quest);
        Unit.test(!UsedTokenQuest);

        PlayerResourceManager.add_amount(PlayerResourceType.TokenQuest, 1, PlayerResourceSource.UnitTest);
        quest.skip();
        on_quest_progress_complete_listener(quest);

        Unit.test(UsedCurrencyPremium == has_upgraded_quest);
        Unit.test(UsedTokenQuest == has_upgraded_quest);

        return true;
    }

    /// <summary>
    /// Adds and claims each quest in turn and checks the counters, the rare timer and removal.
    /// </summary>
    private static bool unit_test_on_quest_rewards_claimed_listener()
    {
        for(int i = 0; i < s_quests.Length; i++)
        {
            QuestDefinition quest = s_quests[i];
            ActiveQuests.Add(quest);
            QuestManager.on_quest_rewards_claimed_listener(quest);

            switch(quest.QuestCategory)
            {
                case QuestCategory.Story:
                {
                    Unit.test(CurrentIndexStory > 0);
                    break;
                }
                case QuestCategory.VideoEvent:
                {
                    Unit.test(CurrentIndexEvent > 0);
                    break;
                }
            }

            if(QuestManager.is_festival(quest.QuestCategory))
            {
                Unit.test(CurrentIndexFestival > 0);
            }

            if(QuestManager.is_rare(quest))
            {
                Unit.test(TimeRareAvailable > Main.CurrentTime);
            }

            if(quest.QuestCategory == QuestCategory.Standard)
            {
                Unit.test(NumQuestsCompleteStandard > 0);
            }

            Unit.test(!is_active(quest));
        }

        return true;
    }
    
    /// <summary>
    /// Each source should advance only quests of its matching type.
    /// </summary>
    private static bool unit_test_on_reward_claim_listener()
    {
        on_reward_claim_listener(new RewardPlayerResource(PlayerResourceType.Invalid, 0, RewardSource.CrateKey, TierType.Bronze, false));

        for(int i = 0; i < ActiveQuests.Count; i++)
        {
            QuestDefinition quest = ActiveQuests[i];

            if(quest.QuestType == QuestType.RewardViaCrateKey)
            {
                Unit.test(quest.Progress > 0);
            }
            else
            {
                Unit.test(quest.Progress == 0);
            }
        }

        on_reward_claim_listener(new RewardPlayerResource(PlayerResourceType.Invalid, 0, RewardSource.Festival, TierType.Bronze, false));
        
        for(int i = 0; i < ActiveQuests.Count; i++)
        {
            QuestDefinition quest = ActiveQuests[i];

            if(quest.QuestType == QuestType.RewardViaFestival)
            {
                Unit.test(quest.Progress > 0);
            }
            else
            {
                Unit.test(quest.Progress == 0);
            }
        }

        on_reward_claim_listener(new RewardPlayerResource(PlayerResourceType.Invalid, 0, RewardSource.FortuneWheel, TierType.Bronze, false));
        
        for(int i = 0; i < ActiveQuests.Count; i++)
        {
            QuestDefinition quest = ActiveQuests[i];

            if(quest.QuestType == QuestType.RewardViaForturneWheel)
            {
                Unit.test(quest.Progress > 0);
            }
            else
            {
                Unit.test(quest.Progress == 0);
            }
        }

        on_reward_claim_listener(new RewardPlayerResource(PlayerResourceType.Invalid, 0, RewardSource.VideoEvent, TierType.Bronze, false));
        
        for(int i = 0; i < ActiveQuests.Count; i++)
        {
            QuestDefinition quest = ActiveQuests[i];

            if(quest.QuestType == QuestType.RewardViaVideoEvent)
            {
                Unit.test(quest.Progress > 0);
            }
            else
            {
                Unit.test(quest.Progress == 0);
            }
        }

        return true;
    }

    private static bool unit_test_on_tournament_enroll_listener()
    {
        on_tournament_enroll_listener();

        for(int i = 0; i < ActiveQuests.Count; i++)
        {
            QuestDefinition quest = ActiveQuests[i];
            Unit.test(quest.Progress > 0);
        }

        return true;
    }

    private static bool unit_test_on_tournament_state_changed_listener()
    {
        on_tournament_state_changed_listener();
        Unit.test(s_coroutine_assign_quests != null);
        return true;
    }

    private static bool unit_test_on_video_event_state_changed_listener()
    {
        CurrentIndexEvent = 1;
        on_video_event_state_changed_listener();
        Unit.test(CurrentIndexEvent == 0);
        Unit.test(s_coroutine_assign_quests != null);
        return true;
    }

    #endregion

    #region unit test utility

    /// <summary>
    /// Resubscribes the start handler without doubling it.
    /// </summary>
    private static void unit_test_add_listener()
    {
        UnitTestManager.on_unit_test_start_event -= on_unit_test_start_listener;
        UnitTestManager.on_unit_test_start_event += on_unit_test_start_listener;
    }

    /// <summary>
    /// Runs before each test: stops coroutines, which clears the pending pass handle, resets the
    /// debug overrides and empties the active list.
    /// </summary>
    private static void on_unit_test_start_listener()
    {
        stop_all_coroutines();

        DebugQuestCategoryRare = QuestCategory.Invalid;
        DebugQuestType = QuestType.Invalid;
        DebugTierType = TierType.Invalid;
        ActiveQuests.Clear();
    }

    #endregion

    /// <summary>
    /// Serialized weighted tier entry for m_quest_tiers.
    /// </summary>
    [Serializable]
    private class QuestTier : IWeightedObject
    {
        [SerializeField] private int m_weight = 0;
        [SerializeField] private TierType m_tier_type = global::TierType.Invalid;

        /// <summary>
        /// Weight stays 0 until cache_weight copies the serialized m_weight.
        /// </summary>
        public int Weight { get; private set; }
        public TierType TierType { get { return m_tier_type; } }

        public void cache_weight()
        {
            Weight = m_weight;
        }
    }
}
