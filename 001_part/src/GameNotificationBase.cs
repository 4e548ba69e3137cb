/*
 * Abstract base that makes each local game notification a Unity component. Subclasses supply the
 * type, the schedulability test and the computed fire time. The base holds inspector-set options,
 * text lookups and the saved fire time. FireTime is stored in SaveSystem under a key built from
 * the notification type, so each type keeps its own value.
 */
using System;
using UnityEngine;

public abstract class GameNotificationBase : MonoBehaviour
{
    private const string CHANNEL_VALUE = "Game Notifications";
    /// <summary>
    /// 365 * 86400 seconds, the upper bound on an estimated wait used by several subclasses.
    /// </summary>
    protected const double MAX_SCHEDULE_TIME = 31536000; // 1 year
    protected const string SAVE_KEY_NOTIFICATION_PREFIX = "GameNotification";
    /// <summary>
    /// Minimum lead in seconds; subclasses clamp delays to at least this and require remaining
    /// times above it.
    /// </summary>
    protected const double SECONDS_DELAY = 30;
    /// <summary>
    /// Yesterday at midnight, evaluated once when the type is initialized; FireTime returns it when
    /// nothing is saved.
    /// </summary>
    private static readonly DateTime DEFAULT_DATE = DateTime.Today.Subtract(new TimeSpan(24, 0, 0));
    private const string ICON_NAME = "t2r";
    
    [SerializeField]
    private int m_priority;
    [SerializeField]
    protected string m_ticker_key;
    [SerializeField]
    private bool m_ignore_blackout_period;
    [SerializeField]
    private bool m_ignore_daily_limit;
    [SerializeField]
    private bool m_ignore_min_hours_between;

    /// <summary>
    /// Built on first use of FireTime as "GameNotification" + type name + "FireTime", then reused
    /// by both accessors.
    /// </summary>
    private string m_save_key_fire_time = null;

    public abstract string AlertTypeId { get; }
    public abstract NotificationType NotificationType { get; }
    public abstract DateTime OriginalFireTime { get; }
    public abstract bool IsSchedulable { get; }

    public bool IsCancelled { get; set; }

    public DateTime FireTime
    {
        get
        {
            if(m_save_key_fire_time == null)
            {
                m_save_key_fire_time = SAVE_KEY_NOTIFICATION_PREFIX + EnumCache.NOTIFICATION_TYPE[NotificationType] + "FireTime";
            }

            return SaveSystem.get_date(m_save_key_fire_time, DEFAULT_DATE);
        }
        set
        {
            if(m_save_key_fire_time == null)
            {
                m_save_key_fire_time = SAVE_KEY_NOTIFICATION_PREFIX + EnumCache.NOTIFICATION_TYPE[NotificationType] + "FireTime";
            }

            SaveSystem.set_date(m_save_key_fire_time, value);
        }
    }

    public int Priority { get { return m_priority; } }

    public virtual string AlertActionText { get { return TickerText; } }
    public virtual string AlertBodyText { get { return TickerText; } }
    public string AlertTitleText { get { return "Taps to Riches"; } }
    public string ChannelId { get { return CHANNEL_VALUE; } }
    public string ChannelTitle { get { return CHANNEL_VALUE; } }

    public virtual string TickerText
    {
        get
        {
            // The two lucky-event types fill their localized text with the localized name chosen
            // through ABVariables.
            if(NotificationType == NotificationType.LeftWithoutLuckyEvent || NotificationType == NotificationType.OfflineLuckyEvent)
            {
                return Localization.Format(m_ticker_key, Localization.Get(ABVariables.LUCKY_EVENTS_LOCALIZATION_KEY.Value));
            }
            
            return Localization.Get(m_ticker_key);
        }
    }

    public string IconName { get { return ICON_NAME; } }
    public bool IgnoreBlackoutPeriod { get { return m_ignore_blackout_period; } }
    public bool IgnoreDailyLimit { get { return m_ignore_daily_limit; } }
    public bool IgnoreMinHoursBetween { get { return m_ignore_min_hours_between; } }

    public string MetricId { get { return EnumCache.NOTIFICATION_TYPE[NotificationType]; } }

    public virtual PlayerResourceDelta PlayerResource { get { return null; } }
}
