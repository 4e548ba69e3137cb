/*
 * Warns two hours ahead of the premium subscription's next collect time. Scheduling needs the
 * expiring ABVariables flag, an available subscription and more than SECONDS_DELAY until collect.
 * It shares the ready notification's alert type id.
 */
using System;
using UnityEngine;

public class GameNotificationCurrencyPremiumSubscriptionExpiringA : GameNotificationBase
{
    public GameNotificationCurrencyPremiumSubscriptionExpiringA()
    {
    }

    public override string AlertTypeId
    {
        get { return EnumCache.NOTIFICATION_TYPE[NotificationType.CurrencyPremiumSubscriptionReady]; }
    }

    public override NotificationType NotificationType
    {
        get { return NotificationType.CurrencyPremiumSubscriptionExpiringA; }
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
            // 7200 s is two hours. For example, 10000 s until collect gives 2800 s, while 5000 s
            // gives -2200, which is raised to the 30 s minimum.
            double seconds_delay = CurrencyPremiumSubscription.SecondsUntilCollect - 7200;
            seconds_delay = Math.Max(SECONDS_DELAY, seconds_delay);
            
            return DateTime.Now.AddSeconds(seconds_delay);
        }
    }
}
