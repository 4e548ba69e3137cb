/*
 * Warns fifteen minutes before the product coupon expires, scheduling only while its setting is on
 * and the coupon has over 30 seconds left.
 */
using System;
using UnityEngine;

public class GameNotificationProductCouponExpiringB : GameNotificationBase
{
    private const double SECONDS_FIFTEEN_MINUTES = 15 * 60;

    public override string AlertTypeId { get { return EnumCache.NOTIFICATION_TYPE[NotificationType.ProductCouponExpiringA]; } }
    public override NotificationType NotificationType { get { return NotificationType.ProductCouponExpiringB; } }

    public override bool IsSchedulable
    {
        get
        {
            if (!ABVariables.NOTIFICATIONS_COUPON_EXPIRING_B.Value)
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
            // With 20 minutes left: 1200 - 900 = 300 seconds; under fifteen minutes it falls to
            // 30, which the manager raises to its minimum delay.
            double time = Math.Max(30, ProductCoupon.SecondsRemaining - SECONDS_FIFTEEN_MINUTES);
            return DateTime.Now.AddSeconds(time);
        }
    }
}
