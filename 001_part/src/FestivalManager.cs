/*
 * Runs the festival feature as shared static state. setup picks either a kingdom festival from a
 * chain of AB-variable entries or a seasonal festival with fixed AB dates, and stores four
 * boundary dates. update_state then turns the current date into Invalid, Preview, Active or
 * Concluding and schedules itself again at the next boundary. The bundle-loaded and unpause
 * listeners re-run update_state, while currency changes and festival reward claims recount
 * unclaimed rewards, which decides how long Concluding lasts. Progress, video counts and kingdom
 * completion flags live in SaveSystem keys, so many properties read and write storage directly.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class FestivalManager : MonoBehaviourSingletonTycoon<FestivalManager>
{
    /// <summary>
    /// Raised on every check_asset_bundle call, whether or not the on-disk result changed.
    /// </summary>
    public static event Action on_festival_asset_bundles_on_disk_event;
    /// <summary>
    /// Raised only when the unclaimed-reward total rises; the argument is true when at least one
    /// objective reports IsRewardReady.
    /// </summary>
    public static event Action<bool> on_festival_reward_available_event;
    /// <summary>
    /// Raised when update_state sees the public FeatureState differ from its last value, and by
    /// clear_data unless it runs silently.
    /// </summary>
    public static event Action on_festival_state_changed_event;

    /// <summary>
    /// Per-decoration lookups from the current definition, null results included; emptied by
    /// clear_data.
    /// </summary>
    private static Dictionary<DecorationType, ResourceID> s_decorations = new Dictionary<DecorationType, ResourceID>(10);
    /// <summary>
    /// Handle for the pending update_state call made through wait_to_call.
    /// </summary>
    private static Coroutine s_coroutine_update_state = null;
    /// <summary>
    /// Definition chosen by setup; while null, update_state reports Invalid and the objective and
    /// reward queries return empty results.
    /// </summary>
    private static FestivalDefinition s_definition = null;
    /// <summary>
    /// Raw phase computed from the dates alone; the public FeatureState may still hide it.
    /// </summary>
    private static FeatureState s_feature_state = FeatureState.Invalid;
    /// <summary>
    /// Last public FeatureState seen by update_state, used to detect changes.
    /// </summary>
    private static FeatureState s_feature_state_previous = FeatureState.Invalid;
    /// <summary>
    /// Kingdom festival whose completion switches seasonal festivals on; Invalid when the AB value
    /// is empty, unparsable or names a seasonal type.
    /// </summary>
    private static FestivalType s_kingdom_final_festival_type = FestivalType.Invalid;
    /// <summary>
    /// Phase boundaries in increasing order: Preview from s_date_preview, Active from
    /// s_date_active, Concluding from s_date_concluding, over at s_date_end.
    /// </summary>
    private static DateTime s_date_preview = new DateTime();
    private static DateTime s_date_active = new DateTime();
    private static DateTime s_date_concluding = new DateTime();
    private static DateTime s_date_end = new DateTime();
    /// <summary>
    /// Built in setup from SAVE_KEY_DATE_CACHED and the festival name, so each festival type keeps
    /// its own cached start date.
    /// </summary>
    private static string s_save_key_date_cached = null;
    private static string s_save_key_kingdom_final = null;

    [SerializeField]
    private List<FestivalDefinition> m_festival_definitions;

    public static FestivalType ActiveFestival { get; private set; }

    /// <summary>
    /// CURRENCY_FESTIVAL has an Invalid entry, so this lookup also works when no festival is
    /// active.
    /// </summary>
    public static PlayerResourceType ActiveCurrencyFestival { get { return CURRENCY_FESTIVAL[ActiveFestival]; } }

    public static DateTime DateActive
    {
        get { return s_date_active; }
    }

    public static DateTime DateKingdomAvailable
    {
        // Holds DEFAULT_DATE until a kingdom chain has started; get_kingdom_definition reads that
        // value as a chain that has not started.
        get { return SaveSystem.get_date(SAVE_KEY_KINGDOM_DATE_AVAILABLE, GameHelperTycoon.DEFAULT_DATE); }
        private set { SaveSystem.set_date(SAVE_KEY_KINGDOM_DATE_AVAILABLE, value); }
    }

    public static FeatureState FeatureState
    {
        get
        {
            // Hides the raw phase while no festival is chosen or its asset bundle is not on disk
            // yet; IsWaitingForAssetBundle reports the second case.
            if (ActiveFestival.Equals(FestivalType.Invalid) ||
                !IsAssetBundleOnDisk)
                return FeatureState.Invalid;

            return s_feature_state;
        }
    }

    /// <summary>
    /// Written by check_asset_bundle and debug_delete_asset_bundle.
    /// </summary>
    public static bool IsAssetBundleOnDisk { get; private set; }

    public static bool IsAvailable
    {
        get { return (FeatureState != FeatureState.Invalid); }
    }

    public static bool IsIncentAvailable
    {
        get
        {
            // The getter has a side effect: once the stored reset time has passed, the video count
            // returns to zero and the next reset moves to Main.Midnight.
            if (TimeVideoReset < Main.CurrentTime)
            {
                NumVideosWatched = 0;
                TimeVideoReset = Main.Midnight;
            }

            // Needs the Active phase, a count below FESTIVAL_VIDEO_LIMIT and a video from
            // IncentivizeManager.
            return (FeatureState == FeatureState.Active &&
                    NumVideosWatched < ABVariables.FESTIVAL_VIDEO_LIMIT.Value &&
                    IncentivizeManager.IsVideoAvailable);
        }
    }

    public static bool IsKingdomFestivalAvailable
    {
        get
        {
            // Also a side effect: when the final kingdom festival's completion flag is already
            // saved, seasonal festivals are switched on and the result is false.
            if (IsSeasonalFestivalAvailable)
                return false;

            if (s_kingdom_final_festival_type.Equals(FestivalType.Invalid))
                return false;

            if (SaveSystem.get_bool(s_save_key_kingdom_final))
            {
                IsSeasonalFestivalAvailable = true;
                return false;
            }

            return true;
        }
    }

    public static bool IsSeasonalFestivalAvailable
    {
        // Backed by SAVE_KEY_SEASONAL_AVAILABLE; no code in this class sets it back to false.
        get { return SaveSystem.get_bool(SAVE_KEY_SEASONAL_AVAILABLE); }
        private set { SaveSystem.set_bool(SAVE_KEY_SEASONAL_AVAILABLE, value); }
    }

    public static bool IsWaitingForAssetBundle
    {
        get
        {
            if (IsAssetBundleOnDisk)
                return false;

            // True when a festival is chosen and its raw phase is live, but the bundle is not on
            // disk yet.
            return (!ActiveFestival.Equals(FestivalType.Invalid) &&
                    !(s_feature_state == FeatureState.Invalid));
        }
    }

    public static int NumObjectivesComplete
    {
        get { return SaveSystem.get_int(SAVE_KEY_NUM_OBJECTIVES_COMPLETE); }
        private set { SaveSystem.set_int(SAVE_KEY_NUM_OBJECTIVES_COMPLETE, value); }
    }

    /// <summary>
    /// Kept in memory only and rebuilt by count_unclaimed_rewards.
    /// </summary>
    public static int NumUnclaimedRewards { get; private set; }

    public static int NumVideosWatched
    {
        get { return SaveSystem.get_int(SAVE_KEY_NUM_VIDEOS); }
        private set { SaveSystem.set_int(SAVE_KEY_NUM_VIDEOS, value); }
    }

    public static double SecondsRemaining
    {
        get
        {
            FeatureState feature_state = FeatureState;
            DateTime endTime = GameHelperTycoon.DEFAULT_DATE;
            // Counts down to the boundary that ends the current public phase; for example, Active
            // counts to s_date_concluding. A passed date gives 0, never a negative value.
            switch (feature_state)
            {
            case FeatureState.Preview:
                endTime = s_date_active;
                break;
            case FeatureState.Active:
                endTime = s_date_concluding;
                break;
            case FeatureState.Concluding:
                endTime = s_date_end;
                break;
            // Invalid keeps DEFAULT_DATE.
            default:
                break;
            }

            if (endTime < Main.Date)
                return 0d;

            return (endTime - Main.Date).TotalSeconds;
        }
    }

    public static double TimeVideoReset
    {
        get { return SaveSystem.get_double(SAVE_KEY_TIME_VIDEO_RESET); }
        private set { SaveSystem.set_double(SAVE_KEY_TIME_VIDEO_RESET, value); }
    }

    private static DateTime DateCached
    {
        // Reads with s_save_key_date_cached, which stays null until setup builds it for a festival
        // type.
        get { return SaveSystem.get_date(s_save_key_date_cached, GameHelperTycoon.DEFAULT_DATE); }
        set { SaveSystem.set_date(s_save_key_date_cached, value); }
    }

    public static void setup()
    {
        // Reset before the early returns, so a failed eligibility check leaves no festival active.
        s_feature_state = FeatureState.Invalid;
        ActiveFestival = FestivalType.Invalid;
        check_asset_bundle();

        // No festival before the AB session count is reached, or while no Earth advisor is
        // unlocked.
        if (Main.Session < ABVariables.FESTIVAL_SESSION_REQUIREMENT.Value ||
            Statistics.get_num_advisors_unlocked(LineageType.Earth) == 0)
            return;

        // Kingdom festivals take priority; the seasonal lookup runs only when
        // get_kingdom_definition returns null.
        FestivalDefinition def =
            get_kingdom_definition() ??
            get_seasonal_definition();

        FestivalType festival_type =
            ((def != null) ?
                def.FestivalType :
                FestivalType.Invalid);

        if (def == null)
            return;

        s_save_key_date_cached = string.Format(SAVE_KEY_DATE_CACHED, EnumCache.FESTIVAL_TYPE[festival_type]);

        // A cached start date earlier than this run's active date marks a new run of this festival
        // type, so progress from the earlier run is wiped and the new date is cached.
        if (DateCached < s_date_active)
        {
            clear_data(festival_type);
            DateCached = s_date_active;
        }

        // Assigned after clear_data, which resets ActiveFestival and s_definition to Invalid and
        // null.
        ActiveFestival = festival_type;
        s_definition = def;
        s_definition.setup();

        add_listeners();
        // Counted first: update_state keeps the Concluding phase only while rewards are unclaimed.
        count_unclaimed_rewards();
        update_state();
    }

    /// <summary>
    /// Nulls the handle when coroutines are stopped, so s_coroutine_update_state does not keep a
    /// stopped coroutine.
    /// </summary>
    protected override void on_stop_all_coroutines()
    {
        s_coroutine_update_state = null;
    }

    private static FestivalDefinition get_kingdom_definition()
    {
        // A seasonal type in this AB value is treated as having no final kingdom festival.
        s_kingdom_final_festival_type = get_festival_type(ABVariables.FESTIVAL_KINGDOM_FINAL_FESTIVAL_TYPE.Value);

        if (!is_kingdom_festival(s_kingdom_final_festival_type))
            s_kingdom_final_festival_type = FestivalType.Invalid;

        s_save_key_kingdom_final = string.Format(SAVE_KEY_KINGDOM_COMPLETE, EnumCache.FESTIVAL_TYPE[s_kingdom_final_festival_type]);

        // If the player has ever held any seasonal festival currency (maximum amount above 0),
        // seasonal festivals are switched on and no kingdom festival is picked.
        foreach (KeyValuePair<FestivalType, PlayerResourceType> pair in CURRENCY_FESTIVAL)
        {
            if (is_seasonal_festival(pair.Key) &&
                Statistics.get_max_amount(pair.Value) > 0d)
            {
                IsSeasonalFestivalAvailable = true;
                return null;
            }
        }

        if (!IsKingdomFestivalAvailable)
            return null;

        // A future DateKingdomAvailable is the cooldown set by update_kingdom_festival.
        if (DateKingdomAvailable > Main.Date)
            return null;

        KingdomType kingdom_type = KingdomType.Invalid;
        FestivalDefinition fest = null;
        double active = 0d;
        double concluding = 0d;
        // Each entry splits on '|' into four fields: kingdom name, festival UniqueID, and Active
        // and Concluding lengths in seconds. Malformed entries, locked kingdoms and completed
        // festivals are skipped.
        for (int i = 0; i < ABVariables.FESTIVAL_KINGDOM_PARAMS.Length; i++)
        {
            // Reset for each entry, so a skipped last entry leaves values that the check after the
            // loop rejects.
            kingdom_type = KingdomType.Invalid;
            fest = null;
            active = 0d;
            concluding = 0d;

            string[] kingdom_params = ABVariables.FESTIVAL_KINGDOM_PARAMS[i].Value.Split('|');
            if (kingdom_params.Length != 4)
                continue;

            kingdom_type = KingdomManager.get_kingdom_type(kingdom_params[0]);
            if (kingdom_type.Equals(KingdomType.Invalid) ||
                !KingdomManager.is_kingdom_unlocked(kingdom_type))
                continue;

            fest = Data.m_festival_definitions.Find(x => x.UniqueID == kingdom_params[1]);
            if (fest == null ||
                !is_kingdom_festival(fest.FestivalType))
                continue;

            string save_key_kingdom_complete = string.Format(SAVE_KEY_KINGDOM_COMPLETE, EnumCache.FESTIVAL_TYPE[fest.FestivalType]);
            if (SaveSystem.get_bool(save_key_kingdom_complete))
                continue;

            if (!double.TryParse(kingdom_params[2], out active) ||
                !double.TryParse(kingdom_params[3], out concluding))
                continue;

            // THIS IS THE FIRST FESTIVAL IN THE CHAIN.
            // THE KINGDOM MUST BE UNLOCKED FIRST.
            if (DateKingdomAvailable == GameHelperTycoon.DEFAULT_DATE)
                break;

            // Every entry measures from the same DateKingdomAvailable: with 259200 seconds active
            // and 86400 concluding, end falls 4 days after it.
            DateTime end = DateKingdomAvailable.AddSeconds(active).AddSeconds(concluding);

            // THIS FESTIVAL IS CONFIGURED INCORRECTLY.
            if (end == GameHelperTycoon.DEFAULT_DATE)
                continue;

            // THERE'S A QUEUE. THIS FESTIVAL IS NOT NEXT.
            if (end > Main.Date)
                break;

            // A run whose end has passed is marked complete, and the loop goes on to the next
            // entry.
            SaveSystem.set_bool(save_key_kingdom_complete, true);
        }

        // CHECK THAT WE HAVE _A_ FESTIVAL AND IT'S CONFIGURED PROPERLY.
        if (kingdom_type.Equals(KingdomType.Invalid) ||
            fest == null ||
            active <= 0d ||
            concluding <= 0d)
            return null;

        // Reached after the break for an unstarted chain: the first festival starts at the current
        // date.
        if (DateKingdomAvailable == GameHelperTycoon.DEFAULT_DATE)
            DateKingdomAvailable = Main.Date;

        // Preview starts at the install date, so every moment before DateKingdomAvailable counts
        // as Preview. With 259200 and 86400 seconds, s_date_concluding falls 3 days and s_date_end
        // 4 days after s_date_active.
        s_date_preview = Main.InstallDate;
        s_date_active = DateKingdomAvailable;
        s_date_concluding = s_date_active.AddSeconds(active);
        s_date_end = s_date_concluding.AddSeconds(concluding);

        if (!Main.are_dates_consecutive(s_date_preview, s_date_active, s_date_concluding, s_date_end))
            return null;

        return fest;
    }

    private static FestivalDefinition get_seasonal_definition()
    {
        // setup resets ActiveFestival to Invalid before calling this, so the guard acts only when
        // a kingdom festival is already set.
        if (is_kingdom_festival(ActiveFestival))
            return null;

        if (PlayerManager.Level < ABVariables.FESTIVAL_PLAYER_LEVEL_REQUIREMENT.Value)
            return null;

        // Seasonal dates come straight from AB variables rather than from durations.
        s_date_preview = GameHelperTycoon.get_date(ABVariables.FESTIVAL_DATE_PREVIEW);
        s_date_active = GameHelperTycoon.get_date(ABVariables.FESTIVAL_DATE_ACTIVE);
        s_date_concluding = GameHelperTycoon.get_date(ABVariables.FESTIVAL_DATE_CONCLUDING);
        s_date_end = GameHelperTycoon.get_date(ABVariables.FESTIVAL_DATE_END);

        if (!Main.are_dates_consecutive(s_date_preview, s_date_active, s_date_concluding, s_date_end))
            return null;

        FestivalType festival_type = get_festival_type(ABVariables.FESTIVAL_TYPE.Value);
        // Null when no serialized definition has the AB festival type, including when the name
        // does not parse.
        FestivalDefinition fest = Data.m_festival_definitions.Find(x => x.FestivalType == festival_type);

        return fest;
    }

    public static void check_asset_bundle()
    {
        // Also runs for Invalid, which maps to AssetBundleType.Invalid.
        IsAssetBundleOnDisk = AssetBundleManager.is_available_on_disk(ASSET_BUNDLE_TYPE[ActiveFestival]);
        if (on_festival_asset_bundles_on_disk_event != null)
            on_festival_asset_bundles_on_disk_event();
    }

    public static FestivalType get_festival_type(string festival_string)
    {
        if (string.IsNullOrEmpty(festival_string))
            return FestivalType.Invalid;

        try
        {
            // Case-insensitive; Enum.Parse also accepts numeric strings, and any parse failure
            // gives Invalid.
            return (FestivalType)Enum.Parse(typeof(FestivalType), festival_string, true);
        }
        catch (Exception) { }
        return FestivalType.Invalid;
    }

    public static FestivalObjective[] get_objectives()
    {
        // Returns a new empty array when there is no definition, so callers can loop without a
        // null check.
        return ((s_definition != null) ?
                s_definition.Objectives :
                new FestivalObjective[0]);
    }

    public static RewardPlayerResource incent_video_successful()
    {
        // Counted before the reward is built, so IsIncentAvailable sees the new count at once.
        NumVideosWatched++;
        double amount_rand = UnityEngine.Random.Range(ABVariables.FESTIVAL_VIDEO_REWARD_MIN.Value, ABVariables.FESTIVAL_VIDEO_REWARD_MAX.Value);
        // Paid in the active festival's currency, which is PlayerResourceType.Invalid when no
        // festival is set.
        return new RewardPlayerResource(ActiveCurrencyFestival,
                                        amount_rand,
                                        global::RewardSource.VideoFestival,
                                        TierType.Bronze);
    }

    public static double get_currency_festival_required(RewardBase reward, out float objective_index)
    {
        // Two kinds of match count. A sub-objective's own reward returns that goal with index i +
        // o/10; objective 1, sub 2 gives 1.2. An objective's reward returns the sum of its sub
        // goals with index i + count/10; goals 10, 20 and 30 in objective 0 give 60 and 0.3. No
        // match returns 0 and -1.
        double amount = 0d;
        objective_index = -1f;

        FestivalObjective[] objectives = get_objectives();
        for (int i = 0; i < objectives.Length; i++)
        {
            FestivalObjective objective = objectives[i];
            FestivalObjective.SubObjective[] subs = objective.SubObjectives;

            for (int o = 0; o < subs.Length; o++)
            {
                FestivalObjective.SubObjective sub_objective = subs[o];
                if (reward == sub_objective.Reward)
                {
                    objective_index = i + o / 10f; // 10 IS COINCIDENTALLY THE EXACT MAX # SUBOBJECTIVES.
                    amount = sub_objective.Goal;
                    break;
                }

                if (reward == objective.Reward)
                {
                    amount += sub_objective.Goal;
                    objective_index = i + subs.Length / 10f; // 10 IS COINCIDENTALLY THE EXACT MAX # SUBOBJECTIVES.
                }
            }

            // Stops at the first objective that matched in either way.
            if (objective_index != -1f)
                break;
        }

        return amount;
    }

    public static ResourceID get_resource_id(DecorationType decoration_type)
    {
        // IsAvailable needs a chosen festival, which setup sets together with s_definition, so the
        // lookup below has a definition.
        if (!IsAvailable)
            return null;

        ResourceID resource_id = null;
        // Each decoration type is resolved once per festival; null results are stored too and are
        // not looked up again.
        if (!s_decorations.TryGetValue(decoration_type, out resource_id))
        {
            resource_id = s_definition.get_resource_id(decoration_type);
            s_decorations[decoration_type] = resource_id;
        }
        return resource_id;
    }

    public static PlayerResourceDelta get_reward_currency(RewardBase reward)
    {
        // Festival currency is paid only during Active, not in Preview or Concluding.
        if (FeatureState != FeatureState.Active ||
            s_definition == null ||
            reward == null)
            return null;

        return s_definition.get_reward_currency(reward);
    }

    public static double get_seconds_until_state(FeatureState feature_state)
    {
        // Maps each state to the date it begins, with Invalid meaning the end date, and returns
        // the distance from now in either direction. A start two days ahead or two days past both
        // give about 172800.
        DateTime endTime = GameHelperTycoon.DEFAULT_DATE;
        switch (feature_state)
        {
        case FeatureState.Preview:
            endTime = s_date_preview;
            break;
        case FeatureState.Active:
            endTime = s_date_active;
            break;
        case FeatureState.Concluding:
            endTime = s_date_concluding;
            break;
        case FeatureState.Invalid:
            endTime = s_date_end;
            break;
        default:
            break;
        }

        if (endTime < Main.Date)
            return (Main.Date - endTime).TotalSeconds;

        return (endTime - Main.Date).TotalSeconds;
    }

    public static bool is_kingdom_festival(FestivalType festival_type)
    {
        // Kingdom and seasonal types split by enum order at DEFAULT_FESTIVAL_TYPE_KINGDOM; Invalid
        // belongs to neither.
        return (!festival_type.Equals(FestivalType.Invalid) &&
                festival_type >= DEFAULT_FESTIVAL_TYPE_KINGDOM);
    }

    public static bool is_seasonal_festival(FestivalType festival_type)
    {
        return (!festival_type.Equals(FestivalType.Invalid) &&
                festival_type < DEFAULT_FESTIVAL_TYPE_KINGDOM);
    }

    /// <summary>
    /// The Conditional attributes drop calls to this method from builds that define neither DEBUG
    /// nor UNITY_EDITOR.
    /// </summary>
    [System.Diagnostics.Conditional("DEBUG")]
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    public static void debug_delete_asset_bundle()
    {
        // Cleared before the delete, so FeatureState reports Invalid at once.
        IsAssetBundleOnDisk = false;
        AssetBundleManager.delete_asset_bundle(ASSET_BUNDLE_TYPE[ActiveFestival]);
    }

    public static void debug_get_dates(out DateTime date_preview,
                                       out DateTime date_active,
                                       out DateTime date_concluding,
                                       out DateTime date_end)
    {
        date_preview = s_date_preview;
        date_active = s_date_active;
        date_concluding = s_date_concluding;
        date_end = s_date_end;
    }

    [System.Diagnostics.Conditional("DEBUG")]
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    public static void debug_set_seconds_remaining(double seconds)
    {
        if (s_feature_state == FeatureState.Invalid)
            return;

        TimeSpan ONE_DAY = new TimeSpan(24, 0, 0);

        // Moves the boundary that ends the current phase to now plus seconds and rebuilds the
        // earlier boundaries one day apart. For example, in Active with 60 seconds, concluding
        // becomes now plus 60 s, active a day earlier and preview a day before that. update_state
        // is then scheduled for that moment.
        switch (s_feature_state)
        {
        case FeatureState.Preview:
            s_date_active = Main.Date.AddSeconds(seconds);
            break;
        case FeatureState.Active:
            s_date_concluding = Main.Date.AddSeconds(seconds);
            break;
        case FeatureState.Concluding:
            s_date_end = Main.Date.AddSeconds(seconds);
            break;
        default:
            break;
        }

        if (s_feature_state == FeatureState.Concluding)
            s_date_concluding = s_date_end.AddSeconds(seconds);

        if (s_feature_state >= FeatureState.Active)
            s_date_active = s_date_concluding.Subtract(ONE_DAY);

        if (s_feature_state >= FeatureState.Preview)
            s_date_preview = s_date_active.Subtract(ONE_DAY);

        wait_to_call(update_state, (float)seconds, false);
    }

    public override void editor_validate()
    {
        m_festival_definitions.ForEach(x => x.editor_validate());
        // Each definition validates itself, then the list is ordered by FestivalType.
        m_festival_definitions.Sort((x, y) => { return x.FestivalType.CompareTo(y.FestivalType); });
    }

    private static void clear_data(FestivalType festival_type, bool is_silent = false)
    {
        // Wipes one festival type: static state, its currency from the Festival source, the
        // objective and video save keys, and the definition's own data. Kingdom completion flags,
        // DateKingdomAvailable and the seasonal flag stay as they are.
        s_definition = null;
        s_decorations.Clear();
        s_feature_state = FeatureState.Invalid;
        s_feature_state_previous = FeatureState.Invalid;
        ActiveFestival = FestivalType.Invalid;
        NumObjectivesComplete = 0;
        PlayerResourceManager.remove_all(CURRENCY_FESTIVAL[festival_type], PlayerResourceSource.Festival);
        SaveSystem.delete_key(SAVE_KEY_NUM_OBJECTIVES_COMPLETE, SaveKeyType.Other);
        SaveSystem.delete_key(SAVE_KEY_NUM_VIDEOS, SaveKeyType.Other);
        SaveSystem.delete_key(SAVE_KEY_TIME_VIDEO_RESET, SaveKeyType.Other);

        FestivalDefinition def = Data.m_festival_definitions.Find(x => x.FestivalType == festival_type);
        if (def != null)
            def.clear_data();

        // Silent mode skips the state-changed event when many types are cleared in a row.
        if (is_silent)
            return;

        if (on_festival_state_changed_event != null)
            on_festival_state_changed_event();
    }

    private static void count_unclaimed_rewards()
    {
        if (s_definition == null)
        {
            NumUnclaimedRewards = 0;
            return;
        }

        int num_unclaimed = 0;
        int num_complete = 0;
        bool is_reward_ready = false;
        foreach (FestivalObjective objective in s_definition.Objectives)
        {
            // Totals unclaimed rewards over all objectives and notes whether any objective has a
            // reward ready.
            num_unclaimed += objective.count_unclaimed_rewards();
            if (objective.IsRewardReady)
                is_reward_ready = true;
        }

        // The change against the previous total decides the event: going from 2 to 3 unclaimed
        // raises it, going from 3 to 1 does not.
        int delta = num_unclaimed - NumUnclaimedRewards;
        NumUnclaimedRewards = num_unclaimed;
        NumObjectivesComplete = num_complete;

        if (delta <= 0)
            return;

        if (on_festival_reward_available_event != null)
            on_festival_reward_available_event(is_reward_ready);
    }

    private static void update_kingdom_festival()
    {
        // Acts only after a kingdom festival has run out: public state Invalid, with an end date
        // other than DEFAULT_DATE.
        if (!is_kingdom_festival(ActiveFestival))
            return;

        if (FeatureState != FeatureState.Invalid)
            return;

        if (s_date_end == GameHelperTycoon.DEFAULT_DATE)
            return;

        string save_key_kingdom_complete = string.Format(SAVE_KEY_KINGDOM_COMPLETE, EnumCache.FESTIVAL_TYPE[ActiveFestival]);
        // Completion is recorded once; the first time, the next chain entry is held back for
        // FESTIVAL_KINGDOM_COOLDOWN seconds.
        if (!SaveSystem.get_bool(save_key_kingdom_complete))
        {
            SaveSystem.set_bool(save_key_kingdom_complete, true);
            DateKingdomAvailable = Main.Date.AddSeconds(ABVariables.FESTIVAL_KINGDOM_COOLDOWN.Value);
        }

        // Finishing the final kingdom festival switches seasonal festivals on.
        if (ActiveFestival == s_kingdom_final_festival_type)
            IsSeasonalFestivalAvailable = true;
    }

    private static void update_state()
    {
        // Must run first, because the FeatureState read below depends on IsAssetBundleOnDisk.
        check_asset_bundle();

        // Phases follow the dates in order. Concluding lasts only while rewards remain unclaimed,
        // so with none left the feature ends at s_date_concluding.
        if (s_definition == null)
            s_feature_state = FeatureState.Invalid;
        else if (Main.Date < s_date_preview)
            s_feature_state = FeatureState.Invalid;
        else if (Main.Date < s_date_active)
            s_feature_state = FeatureState.Preview;
        else if (Main.Date < s_date_concluding)
            s_feature_state = FeatureState.Active;
        else if (Main.Date < s_date_end && NumUnclaimedRewards > 0)
            s_feature_state = FeatureState.Concluding;
        else
            s_feature_state = FeatureState.Invalid;

        // Only a live phase schedules another check at its boundary, through wait_to_call with the
        // stored handle.
        if (s_feature_state != FeatureState.Invalid)
            wait_to_call(update_state, ref s_coroutine_update_state, (float)SecondsRemaining, false);

        // Change detection uses the public FeatureState, so a bundle reaching disk counts as a
        // change even when the dates have not moved.
        if (FeatureState == s_feature_state_previous)
            return;

        s_feature_state_previous = FeatureState;

        // A seasonal festival in Preview or Active switches seasonal festivals on; any other
        // change lets update_kingdom_festival check for a finished kingdom run.
        if (is_seasonal_festival(ActiveFestival) &&
            (FeatureState == FeatureState.Preview || FeatureState == FeatureState.Active))
            IsSeasonalFestivalAvailable = true;
        else
            update_kingdom_festival();

        if (on_festival_state_changed_event != null)
            on_festival_state_changed_event();
    }

    private static void add_listeners()
    {
        // Bundle loads and unpausing recheck the phase; currency changes and festival reward
        // claims recount unclaimed rewards.
        DownloadManager.on_bundle_load_succeeded_event += on_bundle_load_succeeded_listener;
        Main.on_game_unpause_event += on_game_unpause_listener;
        PlayerResource.on_currency_festival_changed_event += on_currency_festival_changed_listener;
        RewardBase.on_reward_claim_event += on_reward_claim_listener;
    }

    private static void on_bundle_load_succeeded_listener(string bundle_id, AssetBundle bundle)
    {
        update_state();
    }

    private static void on_currency_festival_changed_listener(PlayerResource player_resource, double delta, PlayerResourceSource source)
    {
        count_unclaimed_rewards();
    }

    private static void on_reward_claim_listener(RewardBase reward)
    {
        // Only claims with the Festival source count; a null reward is ignored.
        if (reward != null && reward.Source == RewardSource.Festival)
            count_unclaimed_rewards();
    }

    private static void on_game_unpause_listener()
    {
        update_state();
    }
}
