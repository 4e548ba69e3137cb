/*
 * Warns two hours before the product coupon expires, scheduling only while its setting is on and
 * the coupon is available with more than 30 seconds left.
 */
using System;
using UnityEngine;

public class GameNotificationProductCouponExpiringA : GameNotificationBase
{
    private const double SECONDS_TWO_HOURS = 2 * 60 * 60;

    public override string AlertTypeId { get { return EnumCache.NOTIFICATION_TYPE[NotificationType.ProductCouponExpiringA]; } }
    public override NotificationType NotificationType { get { return NotificationType.ProductCouponExpiringA; } }

    public override bool IsSchedulable
    {
        get
        {
            if (!ABVariables.NOTIFICATIONS_COUPON_EXPIRING_A.Value)
            {
                return false;
            }

            return ProductCoupon.IsAvailable && ProductCoupon.SecondsRemaining > 30;
        }
    }

    public override DateTime OriginalFireTime
    {
        get
        {
            // With 3 hours left this gives 10800 - 7200 = 3600 seconds; with under two hours left
            // it falls to 30.
            double time = Math.Max(30, ProductCoupon.SecondsRemaining - SECONDS_TWO_HOURS);
            return DateTime.Now.AddSeconds(time);
        }
    }
}
