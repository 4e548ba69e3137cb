/*
 * Milestone-available notification, gated by its ABVariables flag and by positive income, whose
 * fire time is seven days from now.
 */
using System;
using UnityEngine;

public class GameNotificationAvailableMilestone : GameNotificationBase
{
    public GameNotificationAvailableMilestone()
    {
    }

    public override string AlertTypeId
    {
        get { return EnumCache.NOTIFICATION_TYPE[NotificationType.AvailableMilestone]; }
    }

    public override NotificationType NotificationType
    {
        get { return NotificationType.AvailableMilestone; }
    }

    public override bool IsSchedulable
    {
        get
        {
            if(!ABVariables.NOTIFICATIONS_MILESTONE_AVAILABLE.Value)
            {
                return false;
            }

            // Without positive income nothing can be earned toward a milestone, so scheduling
            // stops here.
            if(BuildingManager.IncomePerSecondNoTimedBonus <= 0)
            {
                return false;
            }

            return false;
        }
    }

    public override DateTime OriginalFireTime
    {
        get
        {
            // 7*24*60*60 = 604800 seconds added to the current local time.
            return DateTime.Now.AddSeconds(7*24*60*60); // 7 days
        }
    }
}
