/*
 * Defines a re-engagement notification whose serialized type sets how many days ahead it fires;
 * all instances share one alert id and the same premium currency reward.
 */
using System;
using UnityEngine;

public class GameNotificationPlayerLapsed : GameNotificationBase
{
    #region members
    [SerializeField] private NotificationType m_notification_type = NotificationType.Invalid;
    #endregion // members

    #region members property
    public override string AlertTypeId => EnumCache.NOTIFICATION_TYPE[NotificationType.PlayerLapsed00];

    public override NotificationType NotificationType => m_notification_type;

    public override bool IsSchedulable => ABVariables.NOTIFICATIONS_CURRENCY_PREMIUM_REENGAGE.Value;

    public override DateTime OriginalFireTime => DateTime.Now.AddDays(Days);

    public override string TickerText =>
        Localization.Format("NOTIFICATION_REENGAGE_CURRENCY_PREMIUM", ABVariables.NOTIFICATIONS_CURRENCY_PREMIUM_REENGAGE_GEM_COUNT.Value);

    public override PlayerResourceDelta PlayerResource => new PlayerResourceDelta(PlayerResourceType.CurrencyPremium, ABVariables.NOTIFICATIONS_CURRENCY_PREMIUM_REENGAGE_GEM_COUNT.Value);

    private int Days
    {
        get
        {
            // Scales the interval by the type's underlying value plus one: with a value of 2 and a
            // day setting of 3, it fires (2 + 1) * 3 = 9 days from now.
            return ((int)m_notification_type + 1) * ABVariables.NOTIFICATIONS_CURRENCY_PREMIUM_REENGAGE_DAYS.Value;
        }
    }
    #endregion // members property
}
