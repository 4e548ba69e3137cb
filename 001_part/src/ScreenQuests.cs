/*
 * Drives the quest screen: a scrollable list of active quests sorted by category and progress, a
 * quest-point progress bar toward a reward crate, daily reward widgets and a countdown to
 * midnight. Quest data comes from QuestManager through fetch_data, which sorts quests with compare
 * and builds pooled row widgets in add_widgets, while refresh updates labels, the bar and the
 * timers. Video actions set a pending flag or quest, call on_watch_video_click, and are applied in
 * process_incent once on_incent_complete reports points, either animated by incent_coroutine while
 * showing or at once otherwise. Event listeners set m_is_data_dirty so the next refresh rebuilds
 * the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ScreenQuests : ScreenScrollable
{
    /// <summary>
    /// Lower values sort first in compare, and all festival categories share rank 2, so they tie
    /// and fall back to progress ordering. Every category that reaches compare needs an entry here,
    /// or the dictionary lookup throws.
    /// </summary>
    private static readonly Dictionary<QuestCategory, int> SORT_ORDER = new Dictionary<QuestCategory, int>()
    {
        { QuestCategory.Story, 0 },
        { QuestCategory.VideoEvent, 1 },
        { QuestCategory.FestivalCapitalistHill, 2 },
        { QuestCategory.FestivalChristmas, 2 },
        { QuestCategory.FestivalEaster, 2 },
        { QuestCategory.FestivalFathersDay, 2 },
        { QuestCategory.FestivalHalloween, 2 },
        { QuestCategory.FestivalIndependenceDay, 2 },
        { QuestCategory.FestivalLaborDay, 2 },
        { QuestCategory.FestivalMotoCity, 2 },
        { QuestCategory.FestivalSpring, 2 },
        { QuestCategory.FestivalStPatricks, 2 },
        { QuestCategory.FestivalSummer, 2 },
        { QuestCategory.FestivalSuperBowl, 2 },
        { QuestCategory.FestivalThanksgiving, 2 },
        { QuestCategory.FestivalValentines, 2 },
        { QuestCategory.RarePlatinum, 3 },
        { QuestCategory.RareGold, 4 },
        { QuestCategory.RareSilver, 5 },
        { QuestCategory.RareBronze, 6 },
        { QuestCategory.Standard, 7 },
        { QuestCategory.Invalid, 8 }
    };

    [SerializeField] WidgetFeatureInfo m_widget_probability = null;
    [SerializeField] WidgetPlayerResource m_widget_quest_point = null;
    [SerializeField] WidgetRewardCrate m_widget_reward_crate = null;
    [SerializeField] Transform m_widget_reward_parent = null;

    [SerializeField] UIButton m_button_accelerate = null;
    [SerializeField] UILabel m_label_accelerate = null;

    [SerializeField] UILabel m_label_quest_points = null;
    [SerializeField] UILabel m_label_tier_type = null;

    [SerializeField] UISprite m_progress_bar = null;
    /// <summary>
    /// Fraction of the bar added per second by fill_progress_bar_coroutine; at 0.1, filling from 0
    /// to 0.5 takes about five seconds.
    /// </summary>
    [SerializeField] float m_progress_fill_speed = 0.1f;
    [SerializeField] GameObject m_display_progress = null;
    [SerializeField] GameObject m_display_ready = null;

    /// <summary>
    /// Filled on the first show from the direct children of m_widget_reward_parent, then reused.
    /// </summary>
    WidgetQuestRewardDaily[] m_widgets_reward_daily = null;

    Coroutine m_coroutine_fill = null;
    Coroutine m_coroutine_incent = null;

    /// <summary>
    /// Quest to complete instantly once a video reward arrives; process_incent consumes it and
    /// clears it.
    /// </summary>
    QuestDefinition m_pending_quest = null;

    /// <summary>
    /// Pooled row widgets now in the scroll grid, in the order add_widgets created them.
    /// </summary>
    List<IPoolResource> m_widgets_scrollable = new List<IPoolResource>(6);

    /// <summary>
    /// Read by incent_coroutine to choose which timer and effects to show; process_incent clears
    /// both flags.
    /// </summary>
    public static bool IsPendingAccelerateRefresh { get; private set; }
    public static bool IsPendingAccelerateReward { get; private set; }

    public WidgetPlayerResource WidgetQuestPoint { get { return m_widget_quest_point; } }

    public void on_accelerate_click()
    {
        // Change the incent to apply to the daily reward
        IsPendingAccelerateReward = true;

        on_watch_video_click();
    }

    public void on_accelerate_refresh_click()
    {
        // Change the incent to apply to the quest refresh
        IsPendingAccelerateRefresh = true;

        on_watch_video_click();
    }

    public void on_collect_click()
    {
        double amount_required = QuestManager.get_quest_points_required();
        // The full required amount is spent first; if remove_amount fails, no reward is granted.
        if (!PlayerResourceManager.remove_amount(PlayerResourceType.QuestPoint, amount_required, PlayerResourceSource.QuestCrate))
        {
            return;
        }

        RewardBase reward = QuestManager.get_reward();
        PopupManager.handle_reward(reward, true, UIShowSource.ScreenQuestsButtonCollect);
    }

    public void on_probability_click()
    {
        m_widget_probability.set_info(new string[] { RewardManager.get_probability_info(QuestManager.TierTypeReward, true) });
    }
   
    public void on_watch_quest_click(QuestDefinition quest)
    {
        // Kept until the video reward arrives, so process_incent can complete this quest.
        m_pending_quest = quest;
        on_watch_video_click();
    }

    // Interface

    public override bool on_incent_complete(int points = 0)
    {
        // A non-positive value means nothing was earned; returning false leaves the pending flags
        // and quest untouched.
        if (points <= 0)
        {
            return false;
        }

        // Stops any earlier animation before a new one starts.
        if (m_coroutine_incent != null)
        {
            StopCoroutine(m_coroutine_incent);
        }

        // While visible the action is applied after a one-second delay inside the animation; when
        // hidden it is applied immediately.
        if (IsShowing)
        {
            m_coroutine_incent = StartCoroutine(incent_coroutine());
        }
        else
        {
            process_incent();
        }

        return true;
    }

    public override void refresh()
    {
        // The list is rebuilt only when the data is dirty or empty, and snap_to_target runs only
        // after the delayed rebuild of an empty list.
        refresh_scrollable_base(m_is_data_dirty, 
            () =>
            {
                snap_to_target();
            });

        int total = (int)QuestManager.get_quest_points_required();
        // Clamped to the requirement, so 75 points against 60 shows 60/60 and the ready display.
        int amount = Mathf.Min((int)PlayerResourceManager.get_amount(PlayerResourceType.QuestPoint), total);

        // The speed-up button shows only while the daily reward still has time left and a daily
        // reward is set (not -1).
        NGUITools.SetActive(m_button_accelerate, QuestManager.SecondsRemainingRewardDaily > 0 && QuestManager.CurrentDailyReward != -1);
        NGUITools.SetActive(m_display_ready, amount >= total);
        // Reads the state set on the line above, so the progress and ready displays are always
        // opposite.
        NGUITools.SetActive(m_display_progress, !m_display_ready.activeSelf);

        m_label_accelerate.set_loc("PHRASE_SPEED_UP", StringDefinitions.build_timer(QuestManager.SecondsAccelerateReward));
        m_label_tier_type.set_loc("PHRASE_CRATE", StringDefinitions.DISPLAY_NAMES_TIER_TYPE[QuestManager.TierTypeReward]);

        m_label_quest_points.set_value(string.Format("{0}/{1}", amount, total));

        m_widget_reward_crate.populate(QuestManager.TierTypeReward);
        m_button_accelerate.IsAvailable = QuestManager.IsAvailableAccelerateRewardDaily;

        if (m_display_ready.activeSelf)
        {
            m_widget_reward_crate.play_idle_animation();
        }

        for (int i = 0; i < m_widgets_reward_daily.Length; ++i)
        {
            m_widgets_reward_daily[i].refresh();
        }

        // Each row is cast to WidgetScrollableQuest, so only that widget type may be added to
        // m_widgets_scrollable.
        for (int i = 0; i < m_widgets_scrollable.Count; ++i)
        {
            WidgetScrollableQuest quest = m_widgets_scrollable[i] as WidgetScrollableQuest;
            quest.fetch_seconds();
        }

        // Skipped while the fill animation runs so the animated value is not overwritten;
        // Math.Max(1, ...) avoids dividing by zero, e.g. 30 of 60 points gives 0.5.
        if (m_coroutine_fill == null) //No animation going on, update anyway.
        {
            m_progress_bar.fillAmount = (float)(PlayerResourceManager.get_amount(PlayerResourceType.QuestPoint) / Math.Max(1, QuestManager.get_quest_points_required()));
        }

        start_timer();
    }

    // Handlers

    protected override void on_show_start()
    {
        base.on_show_start();

        if (m_widgets_reward_daily == null)
        {
            // Looked up once and sorted; later shows reuse the array.
            m_widgets_reward_daily = m_widget_reward_parent.get_sorted_components_in_direct_children<WidgetQuestRewardDaily>(false);
        }

        IsPendingAccelerateReward = false;

        NGUITools.SetActive(m_widget_probability, ABVariables.FEATURE_INFO_PROBABILITY.Value);

        refresh();
    }

    protected override void on_dismiss_start()
    {
        base.on_dismiss_start();
        // Forces a full list rebuild on the next refresh.
        m_is_data_dirty = true;

        // Dropping the reference lets refresh set the bar directly on the next show.
        m_coroutine_fill = null;
    }

    // Notification

    protected override void add_listeners()
    {
        base.add_listeners();

        Main.on_game_unpause_event += on_game_unpause_listener;
        PlayerResource.on_quest_point_changed_event += on_quest_point_changed_listener;
        PopupBase.on_popup_dismiss_event += on_popup_dismiss_listener;
        RewardBase.on_reward_claim_event += on_reward_claim_listener;
        QuestManager.on_quests_selected_event += on_quests_selected_listener;
    }

    // Scrollable

    protected override ISortable[] fetch_data()
    {
        // Sorted by compare before the widgets are built, so row names 00, 01 and so on follow
        // display order.
        List<QuestDefinition> list = QuestManager.ActiveQuests;
        BuildingHouse building = QuestManager.get_next_house_unlock();

        list.Sort(compare);

        m_is_data_dirty = false;

        add_widgets(list, building);

        return list.ToArray();
    }

    // Timer

    protected override void fetch_seconds()
    {
        // The screen timer counts down to midnight, matching the daily cycle handled in
        // on_timer_complete.
        m_seconds = Main.SecondsUntilMidnight;
    }

    protected override void on_timer_changed()
    {
        base.on_timer_changed();

        // -1 means no daily reward is current, so the label wraps its already formatted timer text
        // in the next-gift phrase.
        if (QuestManager.CurrentDailyReward == -1)
        {
            NGUITools.SetActive(m_label_timer, true);
            m_label_timer.set_loc("PHRASE_NEXT_GIFT_TIMER", m_label_timer.text);
        }
        else
        {
            NGUITools.SetActive(m_label_timer, false);
        }

        for (int i = 0; i < m_widgets_reward_daily.Length; ++i)
        {
            m_widgets_reward_daily[i].refresh_timer();
        }

        for (int i = 0; i < m_widgets_scrollable.Count; ++i)
        {
            WidgetScrollableQuest quest = m_widgets_scrollable[i] as WidgetScrollableQuest;
            quest.refresh_timer();
        }

        // At zero or below, the list is marked dirty and rebuilt right away.
        if (m_seconds <= 0)
        {
            m_is_data_dirty = true;
            refresh();
        }
    }

    protected override void on_timer_complete()
    {
        base.on_timer_complete();

        //Handler is for when daily reward becomes collectable, and daily quests vanish.
        m_is_data_dirty = true;
        refresh();
    }

    // View
    
    void add_widgets(List<QuestDefinition> data, BuildingHouse  house)
    {
        // Every previous row goes back to the pool, then the list is emptied so no returned widget
        // is touched again.
        for (int i = 0; i < m_widgets_scrollable.Count; ++i)
        {
            m_widgets_scrollable[i].return_to_pool(true);
        }

        m_widgets_scrollable.Clear();

        WidgetScrollableQuest quest = null;
        Transform parent = m_scrollable_base.GridTransform;

        int num_total = 0;
        int num_active_standard = 0;
        // Unlocked standard quest slots, compared below with the active standard quests to decide
        // whether to add a refresh row.
        int num_unlocked_standard = QuestManager.get_num_unlocked(QuestCategory.Standard);

        QuestDefinition quest_definition = null;
        for (int i = 0; i < data.Count; ++i)
        {
            quest_definition = data[i];

            // Picks the row prefab by category; only Standard quests are counted in
            // num_active_standard.
            switch (quest_definition.QuestCategory)
            {
                case QuestCategory.RareBronze: quest = ResourceManager.create<WidgetScrollableQuestRareBronze>(UIPrefabReferences.get_resource_id<WidgetScrollableQuestRareBronze>(), parent); break;
                case QuestCategory.RareSilver: quest = ResourceManager.create<WidgetScrollableQuestRareSilver>(UIPrefabReferences.get_resource_id<WidgetScrollableQuestRareSilver>(), parent); break;
                case QuestCategory.RareGold: quest = ResourceManager.create<WidgetScrollableQuestRareGold>(UIPrefabReferences.get_resource_id<WidgetScrollableQuestRareGold>(), parent); break;
                case QuestCategory.RarePlatinum: quest = ResourceManager.create<WidgetScrollableQuestRarePlatinum>(UIPrefabReferences.get_resource_id<WidgetScrollableQuestRarePlatinum>(), parent); break;
                case QuestCategory.Standard: quest = ResourceManager.create<WidgetScrollableQuestStandard>(UIPrefabReferences.get_resource_id<WidgetScrollableQuestStandard>(), parent); ++num_active_standard; break;
                case QuestCategory.Story: quest = ResourceManager.create<WidgetScrollableQuestStory>(UIPrefabReferences.get_resource_id<WidgetScrollableQuestStory>(), parent); break;
                case QuestCategory.VideoEvent: quest = ResourceManager.create<WidgetScrollableQuestEvent>(UIPrefabReferences.get_resource_id<WidgetScrollableQuestEvent>(), parent); break;
                default:
                    break;
            }

            // When is_festival is true the quest gets the festival row, which is assigned after
            // the switch.
            if (QuestManager.is_festival(quest_definition))
            {
                quest = ResourceManager.create<WidgetScrollableQuestFestival>(UIPrefabReferences.get_resource_id<WidgetScrollableQuestFestival>(), parent);
            }

            m_widgets_scrollable.Add(quest);
            // Names rows by position with two digits, e.g. the third row is 02.
            quest.name = num_total++.ToString("00");
        }

        // When there is a next house unlock, a locked row for it is appended after all quests.
        if (house != null)
        {
            quest = ResourceManager.create<WidgetScrollableQuestLocked>(UIPrefabReferences.get_resource_id<WidgetScrollableQuestLocked>(), parent);
            m_widgets_scrollable.Add(quest);
            quest.name = num_total++.ToString("00");
            quest.populate(house);
        }

        // A refresh row is added while standard slots remain free, e.g. 2 active of 3 unlocked.
        if (num_active_standard < num_unlocked_standard)
        {
            quest = ResourceManager.create<WidgetScrollableQuestRefresh>(UIPrefabReferences.get_resource_id<WidgetScrollableQuestRefresh>(), parent);
            m_widgets_scrollable.Add(quest);
            quest.name = num_total++.ToString("00");
        }
    }

    // Sorting

    int compare(QuestDefinition a, QuestDefinition b)
    {
        // Orders by category rank, then by progress ratio with the highest first, then newest
        // activation first. Example: Story (0) against Standard (7) returns -1, so Story comes
        // first; two Standard quests at 3/10 and 5/10 give 0.5.CompareTo(0.3) = 1, so the 5/10
        // quest comes first.
        int order_a = SORT_ORDER[a.QuestCategory];
        int order_b = SORT_ORDER[b.QuestCategory];

        if (order_a == order_b)
        {
            if (a.Progress == b.Progress)
            {
                // With equal raw progress, b's time is compared to a's, so the later-activated
                // quest sorts earlier.
                return b.TimeActivated.CompareTo(a.TimeActivated);
            }
            else
            {
                double ratio_a = a.Progress / a.Goal;
                return (b.Progress / b.Goal).CompareTo(ratio_a);
            }
        }
        else
        {
            return order_a.CompareTo(order_b);
        }
    }

    // Progress bar

    void fill_progress_bar()
    {
        // Only one fill animation runs; each quest-point change restarts it from the current fill.
        if (m_coroutine_fill != null)
        {
            StopCoroutine(m_coroutine_fill);
        }

        m_coroutine_fill = StartCoroutine(fill_progress_bar_coroutine());
    }

    // Incent

    void process_incent()
    {
        // Each pending action is applied on its own; afterwards every flag and the quest are
        // cleared, so a later reward does not repeat them.
        if (IsPendingAccelerateReward)
        {
            QuestManager.accelerate_reward_daily();
        }

        if (IsPendingAccelerateRefresh)
        {
            QuestManager.accelerate_quest_refresh();
        }

        if (m_pending_quest != null)
        {
            m_pending_quest.complete_now_video();
        }

        m_pending_quest = null;

        IsPendingAccelerateReward = false;
        IsPendingAccelerateRefresh = false;

        refresh();
    }

    void snap_to_target()
    {
        // With an empty list there is nothing to snap to.
        if (m_scrollable_base.Data == null || m_scrollable_base.Data.Length == 0)
        {
            return;
        }

        WidgetScrollableShop.WidgetData target = null;
        m_scrollable_base.snap_to_data(target);
    }

    // Coroutines

    IEnumerator fill_progress_bar_coroutine()
    {
        float target_fill = (float)(PlayerResourceManager.get_amount(PlayerResourceType.QuestPoint) / Math.Max(1, QuestManager.get_quest_points_required()));

        // Stops at the target or when the bar is full; if the points fell below the current fill,
        // the loop does not run and the final refresh sets the lower value directly.
        while (m_progress_bar.fillAmount < target_fill && m_progress_bar.fillAmount != 1)
        {
            yield return null;
            // The yield comes first, so the first increment happens on the next frame.
            m_progress_bar.fillAmount += m_progress_fill_speed * Time.deltaTime;
        }

        // The sound plays only when the points reach the requirement.
        if (target_fill >= 1)
        {
            SoundManager.play_sound(SoundType.UICheckBoxSlam);
        }

        // Cleared before refresh, so refresh writes the exact fill and corrects any overshoot from
        // the last step.
        m_coroutine_fill = null;
        refresh();
    }

    IEnumerator incent_coroutine()
    {
        // Input stays disabled until the animation ends.
        disable_input(this);

        // All three choices read IsPendingAccelerateRefresh before process_incent clears it;
        // reading it after that call would always pick the daily-reward values.
        double seconds = IsPendingAccelerateRefresh ?
            QuestManager.SecondsAccelerateRefresh :
            QuestManager.SecondsAccelerateReward;

        GameObject display_timer_effects = IsPendingAccelerateRefresh ?
            WidgetScrollableQuestRefresh.DisplayTimerEffects :
            WidgetQuestRewardDaily.DisplayTimerEffects;

        Transform flyoff_origin = IsPendingAccelerateRefresh ?
            WidgetScrollableQuestRefresh.TransformTimerFlyoff :
            WidgetQuestRewardDaily.TransformTimerFlyoff;

        yield return GameHelper.WAIT_FOR_SECOND;

        process_incent();

        NGUITools.SetActive(display_timer_effects, true);

        yield return GameHelper.WAIT_FOR_DECISECOND;

        // The flyoff shows the time removed as a minus sign followed by the formatted duration.
        FlyoffManager.show_flyoff<FlyoffTextUpPlayerResource>(
            new Choreography.Options()
            {
                ChoreographyOrigin = flyoff_origin,
                Text = "-" + StringDefinitions.build_timer(seconds)
            });

        yield return GameHelper.WAIT_FOR_SECOND;

        NGUITools.SetActive(display_timer_effects, false);

        enable_input(this);
    }

    // Listeners

    protected override void on_game_unpause_listener()
    {
        // Ignores the unpause while hidden or while input is disabled; otherwise the data is
        // marked dirty before the base handler runs.
        if (!IsShowing || IsInputDisabled)
        {
            return;
        }

        m_is_data_dirty = true;
        base.on_game_unpause_listener();         
    }

    protected override void on_popup_dismiss_listener(PopupBase popup)
    {
        base.on_popup_dismiss_listener(popup);

        if (IsShowing)
        {
            refresh();
        }
    }

    void on_quest_point_changed_listener(PlayerResource player_resource, double delta, PlayerResourceSource source)
    {
        if (IsShowing)
        {
            fill_progress_bar();
        }
    }

    void on_reward_claim_listener(RewardBase reward)
    {
        // Only quest rewards change the quest list.
        if (!RewardManager.is_quest(reward))
        {
            return;
        }

        m_is_data_dirty = true;

        if (IsShowing)
        {
            refresh();
        }
    }

    void on_quests_selected_listener()
    {
        m_is_data_dirty = true;

        if (IsShowing)
        {
            refresh();
        }
    }
}
