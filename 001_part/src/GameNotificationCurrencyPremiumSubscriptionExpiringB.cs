/*
 * Second warning before the premium subscription's collect time, fifteen minutes ahead. It uses
 * the same gating as the two-hour warning: the expiring ABVariables flag, an available
 * subscription and more than SECONDS_DELAY until collect.
 */
using System;
using UnityEngine;

public class GameNotificationCurrencyPremiumSubscriptionExpiringB : GameNotificationBase
{
    /// <summary>
    /// 900 seconds.
    /// </summary>
    private const double SECONDS_FIFTEEN_MINUTES = 15 * 60;

    public GameNotificationCurrencyPremiumSubscriptionExpiringB()
    {
    }

    public override string AlertTypeId
    {
        get { return EnumCache.NOTIFICATION_TYPE[NotificationType.CurrencyPremiumSubscriptionReady]; }
    }

    public override NotificationType NotificationType
    {
        get { return NotificationType.CurrencyPremiumSubscriptionExpiringB; }
    }

    public override bool IsSchedulable
    {
        get
        {
            if(!ABVariables.NOTIFICATIONS_CURRENCY_PREMIUM_SUBSCRIPTION_EXPIRING.Value)
            {
                return false;
            }

            return CurrencyPremiumSubscription.IsAvailable && CurrencyPremiumSubscription.SecondsUntilCollect > SECONDS_DELAY;
        }
    }
    
    public override DateTime OriginalFireTime
    {
        get
        {
            // For example, 3600 s until collect gives 2700 s; below 930 s the result drops under
            // 30 and is clamped to SECONDS_DELAY.
            double seconds_delay = CurrencyPremiumSubscription.SecondsUntilCollect - SECONDS_FIFTEEN_MINUTES;
            seconds_delay = Math.Max(SECONDS_DELAY, seconds_delay);

            return DateTime.Now.AddSeconds(seconds_delay);
        }
    }
}
