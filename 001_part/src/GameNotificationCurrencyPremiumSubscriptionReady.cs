/*
 * Notifies when the premium subscription's currency can be collected, firing at the collect time
 * itself. It needs the ready ABVariables flag, an available subscription and more than
 * SECONDS_DELAY until collect.
 */
using System;
using UnityEngine;

public class GameNotificationCurrencyPremiumSubscriptionReady : GameNotificationBase
{
    public GameNotificationCurrencyPremiumSubscriptionReady()
    {
    }

    public override string AlertTypeId
    {
        get { return EnumCache.NOTIFICATION_TYPE[NotificationType.CurrencyPremiumSubscriptionReady]; }
    }

    public override NotificationType NotificationType
    {
        get { return NotificationType.CurrencyPremiumSubscriptionReady; }
    }

    public override bool IsSchedulable
    {
        get
        {
            if(!ABVariables.NOTIFICATIONS_CURRENCY_PREMIUM_SUBSCRIPTION_READY.Value)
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
            // Clamped to at least 30 s. Because scheduling already requires more than that, the
            // clamp leaves an unchanged SecondsUntilCollect as it is.
            double seconds_delay = Math.Max(SECONDS_DELAY, CurrencyPremiumSubscription.SecondsUntilCollect);
            return DateTime.Now.AddSeconds(seconds_delay);
        }
    }
}
