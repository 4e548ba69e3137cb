using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tycoon Town Game Notification Manager
///
/// This class is the single entry point for all game notifications system. All are of type GameNotificationBase
/// and all instances are created in the Data/Notifications prefab. Do not create GameNotificationBase instances
/// in another MonoBehaviour.
///
///
/// General Usage
/// - Push a notification by calling with GameNotificationManager.process_notification(NotificationType type, Hashtable custom_data)
/// - Listen for the processed event on_game_notification_processed_event for a push to be successfully executed
///
///
/// Notification Behaviours
/// - A notification that is not processed will always try at every next opportunity to pass 3 "checks"
/// (1) not firing too early (minimum delay allowing for upgrades to finish i.e. extra time to provide another reward)
/// (2) no clustering against other notification types (on clash i.e. same hour fire time, higher priority takes precendence)
/// (3) limit number per day (lowest priority are moved to tomorrow first)
///
/// </summary>
public class GameNotificationManager : MonoBehaviourSingletonTycoon<GameNotificationManager>
{
    private const string SAVE_KEY_LAST_NOTIFICATION_TIME  = "Notifications::LastNotificationTime";
    private const string SAVE_KEY_DATE_DAILY_LIMIT_RESET  = "Notifications::DateDailyLimitReset";
    private const string SAVE_KEY_DAILY_FIRED_COUNT       = "Notifications::DailyFiredCount";

    private const int    MAX_ITERATIONS                   = 10;

    private static readonly TimeSpan ONE_DAY               = new TimeSpan(24, 0, 0);

    private static int DailyFiredCount
    {
        get
        {
            return SaveSystem.get_int(SAVE_KEY_DAILY_FIRED_COUNT, 0);
        }

        set
        {
            SaveSystem.set_int(SAVE_KEY_DAILY_FIRED_COUNT, value);
        }
    }

    private static DateTime DateDailyLimitReset
    {
        get
        {
            return SaveSystem.get_date(SAVE_KEY_DATE_DAILY_LIMIT_RESET, DateTime.Today);
        }

        set
        {
            SaveSystem.set_date(SAVE_KEY_DATE_DAILY_LIMIT_RESET, value);
        }
    }

    public static Action<GameNotificationBase> on_game_notification_processed_event = null;
    public static Action<PushNotificationType> on_push_notification_processed_event = null;
    [SerializeField] private int m_blackout_period_start_hour;
    [SerializeField] private int m_blackout_period_end_hour;

    private static List<GameNotificationBase> s_notifications = new List<GameNotificationBase>(30);
    private static Coroutine s_coroutine_process_notification = null;
    private static bool s_is_updating = false;

    public static void setup()
    {
        add_listeners();
        s_notifications.AddRange(MonoBehaviourSingletonTycoon<GameNotificationManager>.Data.GetComponentsInChildren<GameNotificationBase>());
        update_daily_limit();
    }

    /// <summary>
    /// Check if application was opened from a push notification and flag the matching reward or sale
    ///
    /// Note
    /// Keep this method all code inside precompiler flags
    /// </summary>
    public static void check_for_push_notifications()
    {
        #if !UNITY_EDITOR
        #if UNITY_ANDROID || UNITY_IPHONE
        if (NotificationsManager.Instance == null)
        {
            return;
        }

        string reward_info = GCPushNotifications.push_notification_reward_information;
        if (string.IsNullOrEmpty(reward_info))
        {
            return;
        }

        int reward_amount = 0;
        int index = reward_info.IndexOf(':');
        if (index > 0)
        {
            string reward_amount_text = reward_info.Substring(index + 1).Trim();
            reward_info = reward_info.Substring(0, index);
            int.TryParse(reward_amount_text, out reward_amount);
        }
        GCPushNotifications.clear_reward_information();

        PushNotificationType push_notification_type;
        try
        {
            push_notification_type = (PushNotificationType)Enum.Parse(typeof(PushNotificationType), reward_info, true);
        }
        catch (Exception)
        {
            return;
        }

        switch (push_notification_type)
        {
            case PushNotificationType.ChurnIncentivized:
                PopupNotificationRewardCurrencyPremium.IsPending = true;
                break;
            case PushNotificationType.ChurnSale:
            case PushNotificationType.CurrencyPremiumSale:
                PopupCurrencyPremiumSale.IsPending = true;
                break;
            case PushNotificationType.CurrencyPremiumRefund:
                PopupCurrencyPremiumRefund.Pending = reward_amount;
                break;
        }

        if (on_push_notification_processed_event != null)
        {
            on_push_notification_processed_event(push_notification_type);
        }
        #endif
        #endif
    }

    public static GameNotificationBase get_notification(NotificationType type, bool update_fire_times = false)
    {
        if (update_fire_times)
        {
            update_notification_fire_times();
        }

        return s_notifications.FirstOrDefault(x => x.NotificationType == type);
    }

    public static void process_notification(NotificationType type, Hashtable custom_data)
    {
        GameNotificationBase notif = get_notification(type);
        MonoBehaviourSingletonTycoon<GameNotificationManager>.start_coroutine(process_notification_coroutine(notif), ref s_coroutine_process_notification);
    }

    public override void editor_validate()
    {
        var notifs = new List<GameNotificationBase>(gameObject.GetComponentsInChildren<GameNotificationBase>());
    }

    protected override void on_stop_all_coroutines()
    {
        s_coroutine_process_notification = null;
    }

    private static void add_listeners()
    {
        remove_listeners();

        Main.on_game_unpause_event += on_game_unpause_listener;
    }

    private static void remove_listeners()
    {
        Main.on_game_unpause_event -= on_game_unpause_listener;
    }

    private static void check_daily_limit(Dictionary<int, List<GameNotificationBase>> notifications_per_day)
    {
        if (notifications_per_day.is_null_or_empty())
        {
            return;
        }

        List<int> days = notifications_per_day.Keys.ToList();
        days.Sort((x, y) => x.CompareTo(y));

        for (int i = 0; i < MAX_ITERATIONS; i++)
        {
            bool needs_to_recheck = false;
            for (int j = 0; j < days.Count; ++j)
            {
                List<GameNotificationBase> notifs = notifications_per_day[days[j]];
                notifs.Sort((x, y) => x.FireTime.CompareTo(y.FireTime));

                int count = notifs.Count;
                if (DateTime.Now.Day == days[j])
                {
                    count += DailyFiredCount;
                }

                if (count > ABVariables.NOTIFICATIONS_MAX_PER_DAY.Value)
                {
                    for (int k = notifs.Count - 1; (k >= 1) && (count > ABVariables.NOTIFICATIONS_MAX_PER_DAY.Value); k--)
                    {
                        if (notifs[k].IgnoreDailyLimit)
                        {
                            continue;
                        }

                        DateTime parent_fire_date = notifs[k].FireTime.Add(ONE_DAY);
                        int day_index = parent_fire_date.Day;
                        if (!notifications_per_day.ContainsKey(day_index))
                        {
                            notifications_per_day[day_index] = new List<GameNotificationBase>();
                            needs_to_recheck = true;
                        }

                        // Push out to beginning of day
                        notifs[k].FireTime = new DateTime(parent_fire_date.Year, parent_fire_date.Month, parent_fire_date.Day, MonoBehaviourSingletonTycoon<GameNotificationManager>.Data.m_blackout_period_end_hour, 0, 0, 0, parent_fire_date.Kind);

                        notifications_per_day[day_index].Add(notifs[k]);
                        notifs.RemoveAt(k);
                        count--;

                        notifications_per_day[days[j]] = notifs;
                    }
                }
            }

            if (!needs_to_recheck)
            {
                break;
            }
        }
    }

    private static bool check_hour_limits(Dictionary<int, List<GameNotificationBase>> notifications_per_day, DateTime last_notification_time)
    {
        if (notifications_per_day.is_null_or_empty())
        {
            return false;
        }

        if (last_notification_time < DateTime.Today.Subtract(ONE_DAY))
        {
            last_notification_time = DateTime.Today.Subtract(ONE_DAY);
        }

        List<int> days = notifications_per_day.Keys.ToList();
        days.Sort((x, y) => x.CompareTo(y));

        for (int i = 0; i < MAX_ITERATIONS; i++)
        {
            bool needs_to_recheck = false;
            for (int j = 0; j < days.Count; ++j)
            {
                List<GameNotificationBase> notifs = notifications_per_day[days[j]];
                notifs.Sort((x, y) => x.FireTime.CompareTo(y.FireTime));

                if (notifs.Count > 0)
                {
                    if (!notifs[0].IgnoreMinHoursBetween && notifs[0].FireTime < last_notification_time.AddHours(ABVariables.NOTIFICATIONS_MIN_HOURS_BETWEEN.Value))
                    {
                        notifs[0].FireTime = last_notification_time.AddHours(ABVariables.NOTIFICATIONS_MIN_HOURS_BETWEEN.Value);
                    }
                }

                for (int k = 1; k < notifs.Count; k++)
                {
                    GameNotificationBase next = notifs[k];
                    GameNotificationBase cur = notifs[k - 1];

                    // Same fire time, bump the lowest priority
                    if (next.FireTime == cur.FireTime)
                    {
                        if (next.Priority > cur.Priority || next.IgnoreMinHoursBetween)
                        {
                            cur.FireTime = cur.FireTime.AddHours(ABVariables.NOTIFICATIONS_MIN_HOURS_BETWEEN.Value);
                        }
                        else
                        {
                            next.FireTime = next.FireTime.AddHours(ABVariables.NOTIFICATIONS_MIN_HOURS_BETWEEN.Value);
                        }

                        needs_to_recheck = true;

                        continue;
                    }

                    // Min delay before next notif
                    if (!next.IgnoreMinHoursBetween && next.FireTime < last_notification_time.AddHours(ABVariables.NOTIFICATIONS_MIN_HOURS_BETWEEN.Value))
                    {
                        next.FireTime = last_notification_time.AddHours(ABVariables.NOTIFICATIONS_MIN_HOURS_BETWEEN.Value);
                    }

                    // Min hours between alerts
                    if (!next.IgnoreMinHoursBetween)
                    {
                        if (next.FireTime <= cur.FireTime.AddHours(ABVariables.NOTIFICATIONS_MIN_HOURS_BETWEEN.Value))
                        {
                            next.FireTime = cur.FireTime.AddHours(ABVariables.NOTIFICATIONS_MIN_HOURS_BETWEEN.Value);
                            continue;
                        }
                    }
                }
            }

            if (!needs_to_recheck)
            {
                break;
            }
        }

        bool needs_update = false;
        for (int i = 0; i < days.Count; ++i)
        {
            List<GameNotificationBase> notifs = notifications_per_day[days[i]];
            for (int j = 0; j < notifs.Count; ++j)
            {
                GameNotificationBase notif = notifs[j];
                if (!notif.IgnoreBlackoutPeriod && is_in_blackout_period(notif.FireTime))
                {
                    notif.FireTime = clamp_around_blackout_period(notif.FireTime);
                    needs_update = true;
                }
            }
        }

        return needs_update;
    }

    private static DateTime clamp_around_blackout_period(DateTime date)
    {
        if (is_in_blackout_period(date))
        {
            DateTime next_valid_time = new DateTime(date.Year, date.Month, date.Day, MonoBehaviourSingletonTycoon<GameNotificationManager>.Data.m_blackout_period_end_hour, 0, 0, 0, date.Kind);
            if (next_valid_time < date)
            {
                next_valid_time = next_valid_time.Add(ONE_DAY);
            }

            return next_valid_time;
        }

        return date;
    }

    private static bool is_in_blackout_period(DateTime date)
    {
        return date.Hour >= MonoBehaviourSingletonTycoon<GameNotificationManager>.Data.m_blackout_period_start_hour || date.Hour < MonoBehaviourSingletonTycoon<GameNotificationManager>.Data.m_blackout_period_end_hour;
    }

    private static void on_update_complete(List<GameNotificationBase> scheduled_notifications)
    {
        s_is_updating = false;

        if (DebugManager.IsReleaseBuild)
        {
            return;
        }

        if (scheduled_notifications.is_null_or_empty())
        {
            return;
        }

        s_notifications.Sort((x, y) => x.FireTime.CompareTo(y.FireTime));

        System.Text.StringBuilder builder = new System.Text.StringBuilder(100);
        builder.AppendLine(string.Format("{0} Notifications Setup", s_notifications.Count));
        for (int i = 0; i < scheduled_notifications.Count; ++i)
        {
            GameNotificationBase notif = scheduled_notifications[i];
            builder.AppendLine(string.Format("{0} Schedulable: {1} | Cancelled: {2}", notif.NotificationType, notif.IsSchedulable, notif.IsCancelled));
            if (notif.IsSchedulable && !notif.IsCancelled)
            {
                builder.Append(string.Format(", FireTime: {0}, OriginalFireTime: {1}", notif.FireTime, notif.OriginalFireTime));
            }
        }
    }

    private static void update_daily_limit()
    {
        if (DateTime.Now < DateDailyLimitReset)
        {
            return;
        }

        DailyFiredCount = 0;
        DateDailyLimitReset = DateTime.Today;
        if (DateDailyLimitReset < DateTime.Now)
        {
            DateDailyLimitReset = DateDailyLimitReset.Add(ONE_DAY);
        }

        DateTime daily_reset_start_time = DateDailyLimitReset.Subtract(ONE_DAY);
        for (int i = 0; i < s_notifications.Count; ++i)
        {
            if (s_notifications[i].FireTime < DateTime.Now && s_notifications[i].FireTime >= daily_reset_start_time)
            {
                DailyFiredCount++;
            }
        }
    }

    private static void update_notification_fire_times()
    {
        if (s_is_updating)
        {
            return;
        }
        s_is_updating = true;

        update_daily_limit();

        List<GameNotificationBase> scheduled_notifications = new List<GameNotificationBase>(s_notifications.Count);

        // Find highest priority immediate notification
        GameNotificationBase immediate_notif = null;

        // --------- SETUP notifications ----------
        for (int i = 0; i < s_notifications.Count; ++i)
        {
            GameNotificationBase notification = s_notifications[i];
            notification.IsCancelled = true;

            if (!notification.IsSchedulable)
            {
                continue;
            }

            if (notification is GameNotificationImmediate)
            {
                if (immediate_notif == null || notification.Priority > immediate_notif.Priority)
                {
                    immediate_notif = notification;
                }
            }
            else
            {
                notification.IsCancelled = false;
                notification.FireTime = notification.OriginalFireTime;
                scheduled_notifications.Add(notification);
            }
        }

        // Immediate notifications should fire now
        if (immediate_notif != null)
        {
            immediate_notif.FireTime = immediate_notif.OriginalFireTime;
            immediate_notif.IsCancelled = false;
        }

        scheduled_notifications.Sort((x, y) => x.FireTime.CompareTo(y.FireTime));

        // ---------- ENFORCE default delay ----------
        DateTime default_delay_time = DateTime.Now.AddSeconds(Math.Max(60d, (double)ABVariables.NOTIFICATIONS_MIN_DELAY.Value));

        for (int i = 0; i < scheduled_notifications.Count; ++i)
        {
            GameNotificationBase cur = scheduled_notifications[i];
            if (cur.FireTime < default_delay_time)
            {
                cur.FireTime = default_delay_time;
            }
        }

        Dictionary<int, List<GameNotificationBase>> notifications_per_day = new Dictionary<int, List<GameNotificationBase>>(scheduled_notifications.Count);
        DateTime last_notification_time = SaveSystem.get_date(SAVE_KEY_LAST_NOTIFICATION_TIME, DateTime.Today);

        for (int i = 0; i < MAX_ITERATIONS; ++i)
        {
            notifications_per_day.Clear();
            for (int j = 0; j < scheduled_notifications.Count; ++j)
            {
                GameNotificationBase cur = scheduled_notifications[j];
                if (!notifications_per_day.ContainsKey(cur.FireTime.Day))
                {
                    notifications_per_day[cur.FireTime.Day] = new List<GameNotificationBase>(MAX_ITERATIONS);
                }

                notifications_per_day[cur.FireTime.Day].Add(cur);
            }

            // -------- ENFORCE daily cap -----------
            check_daily_limit(notifications_per_day);

            // ---------- ENFORCE min hours between ----------
            if (!check_hour_limits(notifications_per_day, last_notification_time))
            {
                break;
            }
        }

        MonoBehaviourSingletonTycoon<GameNotificationManager>.wait_to_call(() =>
        {
            on_update_complete(scheduled_notifications);
        }, 0f, true);
    }

    private static IEnumerator process_notification_coroutine(GameNotificationBase notif)
    {
        yield return null;

        SaveSystem.set_date(SAVE_KEY_LAST_NOTIFICATION_TIME, DateTime.Now);

        Dictionary<PlayerResourceType, double> rewards_earned = new Dictionary<PlayerResourceType, double>();

        if (notif == null)
        {
            yield break;
        }

        // Cap each accumulation to max for given resource
        if (notif.PlayerResource != null && notif.PlayerResource.PlayerResourceType != PlayerResourceType.Invalid && notif.PlayerResource.Amount > 0)
        {
            double stored_amount;
            if (rewards_earned.TryGetValue(notif.PlayerResource.PlayerResourceType, out stored_amount))
            {
                if (notif.PlayerResource.Amount > stored_amount)
                {
                    rewards_earned[notif.PlayerResource.PlayerResourceType] = notif.PlayerResource.Amount;
                }
            }
            else
            {
                rewards_earned[notif.PlayerResource.PlayerResourceType] = notif.PlayerResource.Amount;
            }
        }

        // Credit awarded player resources
        foreach (KeyValuePair<PlayerResourceType, double> entry in rewards_earned)
        {
            PlayerResourceManager.add_amount(entry.Key, entry.Value, PlayerResourceSource.Notifications);
        }

        GameNotificationManager.s_coroutine_process_notification = null;

        if (on_game_notification_processed_event != null)
        {
            on_game_notification_processed_event(notif);
        }
    }

    private static void on_game_unpause_listener()
    {
        update_daily_limit();
        check_for_push_notifications();
    }

    #region unit_test
    //------unit_test_DailyFiredCount--------
    private static bool unit_test_unit_test_DailyFiredCount()
    {
        Unit.test(DailyFiredCount == 0);

        DailyFiredCount = 3;
        Unit.test(DailyFiredCount == 3);

        return true;
    }
    //------end unit_test_DailyFiredCount--------

    //------unit_test_DateDailyLimitReset--------
    private static bool unit_test_DateDailyLimitReset()
    {
        Unit.test(DateDailyLimitReset == DateTime.Today);

        DateDailyLimitReset = DateTime.Today;
        Unit.test(DateDailyLimitReset == DateTime.Today);

        return true;
    }
    //------end unit_test_DateDailyLimitReset--------

    //------unit_test_setup--------
    private static bool unit_test_setup()
    {
        setup();

        Unit.test(!s_notifications.is_null_or_empty());
        Unit.test(DailyFiredCount == 0);
        Unit.test(DateDailyLimitReset > DateTime.Today);

        return true;
    }
    //------end unit_test_setup--------

    //------unit_test_check_for_push_notifications--------
    private static bool unit_test_check_for_push_notifications()
    {
        Unit.test(check_for_push_notifications);

        return true;
    }
    //------end unit_test_check_for_push_notifications--------

    //------unit_test_get_notification--------
    private static bool unit_test_get_notification()
    {
        NotificationType[] types = Enum.GetValues(typeof(NotificationType)) as NotificationType[];
        foreach (NotificationType type in types)
        {
            GameNotificationBase notif = get_notification(type);

            if (notif == null)
            {
                Unit.test(type == NotificationType.Invalid);
            }
            else
            {
                Unit.test(notif.NotificationType == type);
            }
        }

        return true;
    }
    //------end unit_test_get_notification--------

    //------unit_test_process_notification--------
    private static bool unit_test_process_notification()
    {
        NotificationType[] types = Enum.GetValues(typeof(NotificationType)) as NotificationType[];
        foreach (NotificationType type in types)
        {
            process_notification(type, null);
            Unit.test(s_coroutine_process_notification != null);
        }

        return true;
    }
    //------end unit_test_process_notification--------

    //------unit_test_on_stop_all_coroutines--------
    private static bool unit_test_on_stop_all_coroutines()
    {
        Unit.test(s_coroutine_process_notification == null);

        return true;
    }
    //------end unit_test_on_stop_all_coroutines--------

    //------unit_test_check_daily_limit--------
    private static bool unit_test_check_daily_limit()
    {
        Unit.test(() => { check_daily_limit(null); });

        Dictionary<int, List<GameNotificationBase>> notifications_per_day = new Dictionary<int, List<GameNotificationBase>>
        {
            {0, s_notifications},
            {1, s_notifications},
            {2, s_notifications}
        };
        Unit.test(() => { check_daily_limit(notifications_per_day); });

        return true;
    }
    //------end unit_test_check_daily_limit--------

    //------unit_test_check_hour_limits--------
    private static bool unit_test_check_hour_limits()
    {
        Unit.test(!check_hour_limits(null, DateTime.Today));

        Dictionary<int, List<GameNotificationBase>> notifications_per_day = new Dictionary<int, List<GameNotificationBase>>
        {
            {0, s_notifications},
            {1, s_notifications},
            {2, s_notifications}
        };
        Unit.test(!check_hour_limits(notifications_per_day, DateTime.Today));

        return true;
    }
    //------end unit_test_check_hour_limits--------

    //------unit_test_clamp_around_blackout_period--------
    private static bool unit_test_clamp_around_blackout_period()
    {
        DateTime date = new DateTime();
        Unit.test(clamp_around_blackout_period(date) != date);

        date = new DateTime(2018, 1, 1, 12, 0, 0);
        Unit.test(clamp_around_blackout_period(date) == date);

        return true;
    }
    //------end unit_test_clamp_around_blackout_period--------

    //------unit_test_is_in_blackout_period--------
    private static bool unit_test_is_in_blackout_period()
    {
        DateTime date = new DateTime();
        Unit.test(is_in_blackout_period(date));

        date = new DateTime(2018, 1, 1, 12, 0, 0);
        Unit.test(!is_in_blackout_period(date));

        return true;
    }
    //------end unit_test_is_in_blackout_period--------

    //------unit_test_on_update_complete--------
    private static bool unit_test_on_update_complete()
    {
        s_is_updating = true;

        on_update_complete(null);
        on_update_complete(s_notifications);

        Unit.test(!s_is_updating);

        return true;
    }
    //------end unit_test_on_update_complete--------

    //------unit_test_update_daily_limit--------
    private static bool unit_test_update_daily_limit()
    {
        DailyFiredCount = 0;
        DateDailyLimitReset = new DateTime();

        update_daily_limit();

        Unit.test(DailyFiredCount == 0);
        Unit.test(DateDailyLimitReset == DateTime.Today.Add(ONE_DAY));
        Unit.test(DailyFiredCount == 0);

        return true;
    }
    //------end unit_test_update_daily_limit--------

    //------unit_test_update_notification_fire_times--------
    private static bool unit_test_update_notification_fire_times()
    {
        update_notification_fire_times();

        Unit.test(DailyFiredCount == 0);
        Unit.test(DateDailyLimitReset == DateTime.Today.Add(ONE_DAY));

        for (int i = 0; i < s_notifications.Count; ++i)
        {
            GameNotificationBase notification = s_notifications[i];

            if (notification.IsSchedulable)
            {
                Unit.test(notification.FireTime >= DateTime.Today);
            }
            else
            {
                Unit.test(notification.FireTime < DateTime.Today);
            }
        }

        return true;
    }
    //------end unit_test_update_notification_fire_times--------

    //------unit_test_process_notification_coroutine--------
    private static bool unit_test_process_notification_coroutine()
    {
        return true;
    }
    //------end unit_test_process_notification_coroutine--------

    //------unit_test_on_game_unpause_listener--------
    private static bool unit_test_on_game_unpause_listener()
    {
        Unit.test(on_game_unpause_listener);

        return true;
    }
    //------end unit_test_on_game_unpause_listener--------

    private static void unit_test_add_listener()
    {
        UnitTestManager.on_unit_test_start_event -= on_unit_test_start_listener;
        UnitTestManager.on_unit_test_start_event += on_unit_test_start_listener;
    }

    private static void on_unit_test_start_listener()
    {
        stop_all_coroutines();
    }
    #endregion
}
