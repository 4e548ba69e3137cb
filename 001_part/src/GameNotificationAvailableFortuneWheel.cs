/*
 * Reminds the player about the fortune wheel at the next midnight, scheduled only while its
 * ABVariables flag is on and the wheel is available.
 */
using System;
using UnityEngine;

public class GameNotificationAvailableFortuneWheel : GameNotificationBase
{
    public GameNotificationAvailableFortuneWheel()
    {
    }

    public override string AlertTypeId
    {
        get { return EnumCache.NOTIFICATION_TYPE[NotificationType.AvailableFortuneWheel]; }
    }

    public override NotificationType NotificationType
    {
        get { return NotificationType.AvailableFortuneWheel; }
    }

    public override bool IsSchedulable
    {
        get
        {
			return ABVariables.NOTIFICATIONS_FORTUNE_WHEEL_AVAILABLE.Value && FortuneWheelManager.IsAvailable;
        }
    }
    
    public override DateTime OriginalFireTime
    {
        get
        {
            // Uses the seconds until midnight reported by Main, counted from the current local
            // time.
            return DateTime.Now.AddSeconds(Main.SecondsUntilMidnight);
        }
    }
}
