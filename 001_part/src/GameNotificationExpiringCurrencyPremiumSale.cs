/*
 * Warns before a premium currency sale ends, gated by its ABVariables flag and by more than
 * SECONDS_DELAY of sale time remaining.
 */
using System;
using UnityEngine;

public class GameNotificationExpiringCurrencyPremiumSale : GameNotificationBase
{
    public GameNotificationExpiringCurrencyPremiumSale()
    {
    }

    public override string AlertTypeId
    {
        get { return EnumCache.NOTIFICATION_TYPE[NotificationType.ExpiringCurrencyPremiumSale]; }
    }

    public override NotificationType NotificationType
    {
        get { return NotificationType.ExpiringCurrencyPremiumSale; }
    }

    public override bool IsSchedulable
    {
        get
        {
            if(!ABVariables.NOTIFICATIONS_CURRENCY_PREMIUM_SALE_EXPIRING.Value)
            {
                return false;
            }

            return CurrencyPremiumSale.SecondsRemaining > SECONDS_DELAY;
        }
    }

    public override DateTime OriginalFireTime
    {
        get
        {
            // Fires CURRENCY_PREMIUM_SALE_WARNING_TIME before the end. For example, 7200 s left
            // with a 3600 s warning gives 3600 s, and a warning longer than the time left falls
            // back to 30 s.
            double seconds_delay = Math.Max(SECONDS_DELAY, CurrencyPremiumSale.SecondsRemaining - ABVariables.CURRENCY_PREMIUM_SALE_WARNING_TIME.Value);
            return DateTime.Now.AddSeconds(seconds_delay);
        }
    }
}
