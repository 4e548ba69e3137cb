/*
 * Schedules a notice for after the premium currency subscription has expired, when its ABVariables
 * flag is on and more than SECONDS_DELAY of the subscription remains. It shares the alert type id
 * of the subscription-ready notification.
 */
using System;
using UnityEngine;

public class GameNotificationCurrencyPremiumSubscriptionExpired : GameNotificationBase
{
    public GameNotificationCurrencyPremiumSubscriptionExpired()
    {
    }

    public override string AlertTypeId
    {
        get { return EnumCache.NOTIFICATION_TYPE[NotificationType.CurrencyPremiumSubscriptionReady]; }
    }

    public override NotificationType NotificationType
    {
        get { return NotificationType.CurrencyPremiumSubscriptionExpired; }
    }

    public override bool IsSchedulable
    {
        get
        {
            if(!ABVariables.NOTIFICATIONS_CURRENCY_PREMIUM_SUBSCRIPTION_EXPIRED.Value)
            {
                return false;
            }

            return CurrencyPremiumSubscription.IsAvailable && CurrencyPremiumSubscription.SecondsRemaining > SECONDS_DELAY;
        }
    }
    
    public override DateTime OriginalFireTime
    {
        get
        {
            // Fires 1800 s after expiry; for example, 3600 s left gives 5400 s, and the Max keeps
            // the delay at least 30 s.
            double seconds_delay = CurrencyPremiumSubscription.SecondsRemaining + 1800;
            seconds_delay = Math.Max(SECONDS_DELAY, seconds_delay);
            
            return DateTime.Now.AddSeconds(seconds_delay);
        }
    }
}
