/*
 * Schedules a notification for when the earliest active profit boost runs out. It is schedulable
 * as soon as any lineage after the first entry has time left. It fires at the smallest positive
 * remaining time among those lineages.
 */
using System;

public class GameNotificationAvailableProfitBoost : GameNotificationBase
{
    public GameNotificationAvailableProfitBoost()
    {
    }

    public override string AlertTypeId
    {
        get { return EnumCache.NOTIFICATION_TYPE[NotificationType.AvailableProfitBoost]; }
    }

    public override NotificationType NotificationType
    {
        get { return NotificationType.AvailableProfitBoost; }
    }

    public override bool IsSchedulable
    {
        get
        {
            // Returns on the first lineage with time left; lineages at 0 or below are passed over.
            for(int i = 1; i < EnumList.LINEAGE_TYPE.Length; i++)
            {
                LineageType lineage = EnumList.LINEAGE_TYPE[i];

                // If expired completely, don't bother with notification.
                if(ProfitBoostManager.get_seconds_remaining(lineage) > 0)
                {
                    return true;
                }
            }

            return false;
        }
    }
    
    public override DateTime OriginalFireTime
    {
        get
        {
            // Starts at double.MaxValue so the first positive remaining time replaces it. For
            // example, boosts with 600 and 1800 s left give 600 s.
            double min_boost_seconds = double.MaxValue;
            
            for(int i = 1; i < EnumList.LINEAGE_TYPE.Length; i++)
            {
                LineageType lineage = EnumList.LINEAGE_TYPE[i];
                double seconds_remaining = ProfitBoostManager.get_seconds_remaining(lineage);
                if(seconds_remaining > 0 && seconds_remaining < min_boost_seconds)
                {
                    min_boost_seconds = seconds_remaining;
                }
            }

            return DateTime.Now.AddSeconds(min_boost_seconds);
        }
    }
}
