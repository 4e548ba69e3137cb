/*
 * Shows the daily gift calendar and runs its collect flow. Callers set the static pending flag,
 * and show_if_pending consumes it and shows the popup only when a gift is available. On show, the
 * calendar array for the configured day count is chosen and a saved "shown" flag is set. Then
 * refresh lays out the days, the reward crate and, when nothing can be claimed, a countdown.
 * Collecting plays the crate opening, waits for it, dismisses the popup, then hands over the
 * reward.
 */
using System.Collections;
using UnityEngine;

public class PopupDailyGift : PopupBase
{
    /// <summary>
    /// Save key for the persistent flag behind HasBeenShown, which is set to true on every show.
    /// </summary>
    const string SAVE_KEY_HAS_BEEN_SHOWN = "PopupDailyGift::HasBeenShown";

    [SerializeField] GameObject m_display_3_day;
    [SerializeField] GameObject m_display_5_day;
    [SerializeField] GameObject m_display_7_day;
    [SerializeField] GameObject m_display_available;
    [SerializeField] GameObject m_display_unavailable;

    [SerializeField] UISprite   m_progress_bar;

    [SerializeField] Day[] m_calendar_3_day;
    [SerializeField] Day[] m_calendar_5_day;
    [SerializeField] Day[] m_calendar_7_day;

    [SerializeField] WidgetRewardCrate m_widget_reward_crate;

    /// <summary>
    /// Calendar chosen in on_show_start from the three inspector arrays. Both refresh and
    /// collect_coroutine index it by the manager's current day, so it must be set before either
    /// runs.
    /// </summary>
    Day[] m_calendar;

    [System.Serializable]
    class Day
    {
        [SerializeField] GameObject  m_display_claimed;
        [SerializeField] GameObject  m_display_current;

        [SerializeField] UITweener[] m_tweens_claimed;

        public GameObject DisplayClaimed { get { return m_display_claimed; } }
        public GameObject DisplayCurrent { get { return m_display_current; } }

        public UITweener[] TweensClaimed { get { return m_tweens_claimed; } }
    }
    public static bool IsPending { get; set; }

    public static bool HasBeenShown
    {
        get { return SaveSystem.get_bool(SAVE_KEY_HAS_BEEN_SHOWN); }
        private set { SaveSystem.set_bool(SAVE_KEY_HAS_BEEN_SHOWN, value); }
    }

    public static bool show_if_pending(UIShowSource source)
    {
        // A popup already on screen cancels any pending request, so a second copy is not shown.
        if (PopupManager.is_active<PopupDailyGift>())
        {
            IsPending = false;
        }

        if (!IsPending)
        {
            return false;
        }

        // The request is consumed here even when no gift is available, so it does not stay
        // pending.
        IsPending = false;
        
        if (!DailyGiftManager.IsAvailable)
        {
            return false;
        }

        PopupManager.show<PopupDailyGift>(source);
        return true;
    }

    public void on_collect_click()
    {
        disable_input(this);
        StartCoroutine(collect_coroutine());
    }

    protected override void on_show_start()
    {
        base.on_show_start();

        var total_days = ABVariables.DAILY_GIFT_TOTAL_DAYS.Value;

        // Picks the calendar array whose length matches the A/B-configured day count.
        switch (total_days)
        {
        case DailyGiftManager.DAY_COUNT_3: m_calendar = m_calendar_3_day; break;
        case DailyGiftManager.DAY_COUNT_5: m_calendar = m_calendar_5_day; break;
        case DailyGiftManager.DAY_COUNT_7: m_calendar = m_calendar_7_day; break;
        }

        HasBeenShown = true;

        refresh();
    }

    protected override void on_timer_complete()
    {
        refresh();
    }

    protected override void on_timer_changed()
    {
        base.on_timer_changed();
        // The fill shrinks as the wait runs out: with 6 hours left of a 24-hour day, the fill is
        // 0.25.
        m_progress_bar.fillAmount = (float)(DailyGiftManager.SecondsRemaining / GameHelper.SECONDS_PER_DAY);
    }

    protected override void fetch_seconds()
    {
        m_seconds = (float)DailyGiftManager.SecondsRemaining;
    }

    void refresh()
    {
        NGUITools.SetActive(m_display_3_day, ABVariables.DAILY_GIFT_TOTAL_DAYS.Value == DailyGiftManager.DAY_COUNT_3);
        NGUITools.SetActive(m_display_5_day, ABVariables.DAILY_GIFT_TOTAL_DAYS.Value == DailyGiftManager.DAY_COUNT_5);
        NGUITools.SetActive(m_display_7_day, ABVariables.DAILY_GIFT_TOTAL_DAYS.Value == DailyGiftManager.DAY_COUNT_7);
        
        NGUITools.SetActive(m_display_available, DailyGiftManager.IsAvailable);
        NGUITools.SetActive(m_display_unavailable, !DailyGiftManager.IsAvailable);

        // Days before the current index show as claimed and the current one as current. For
        // example, current day 2 of 5 marks slots 0 and 1 claimed, slot 2 current, and slots 3 and
        // 4 neither.
        for (int i = 0; i < m_calendar.Length; ++i)
        {
            NGUITools.SetActive(m_calendar[i].DisplayClaimed, i < DailyGiftManager.CurrentDay);
            NGUITools.SetActive(m_calendar[i].DisplayCurrent, i == DailyGiftManager.CurrentDay);

            UIHelper.play(m_calendar[i].TweensClaimed, i >= DailyGiftManager.CurrentDay);
            UIHelper.reset(m_calendar[i].TweensClaimed);
        }

        if (DailyGiftManager.IsAvailable)
        {
            m_widget_reward_crate.populate(DailyGiftManager.CurrentTierType);
            m_widget_reward_crate.play_idle_animation();
        }

        // With no gift available the popup counts down to the next one, and on_timer_complete
        // refreshes again when the count ends.
        if (!DailyGiftManager.IsAvailable)
        {
            start_timer();
        }
    }

    IEnumerator collect_coroutine()
    {
        // Plays the claimed tweens for today's slot before the crate opens. The reward is fetched
        // only after the popup has dismissed.
        UIHelper.play(m_calendar[DailyGiftManager.CurrentDay].TweensClaimed);

        var open_anim_length = m_widget_reward_crate.play_open_animation();
        yield return new WaitForSeconds(open_anim_length);

        dismiss();

        var reward = DailyGiftManager.get_reward();
        PopupManager.handle_reward(reward, false, UIShowSource.PopupDailyGiftButtonCollect);
    }
}
