/*
 * Warns before the earliest running profit boost expires. Only boosts with more than SECONDS_DELAY
 * left count, both for scheduling and for picking the soonest one. The warning lead comes from an
 * ABVariables value.
 */
using System;

public class GameNotificationExpiringProfitBoost : GameNotificationBase
{
    public GameNotificationExpiringProfitBoost()
    {
    }

    public override string AlertTypeId
    {
        get { return EnumCache.NOTIFICATION_TYPE[NotificationType.ExpiringProfitBoost]; }
    }

    public override NotificationType NotificationType
    {
        get { return NotificationType.ExpiringProfitBoost; }
    }

    public override bool IsSchedulable
    {
        get
        {
            for(int i = 1; i < EnumList.LINEAGE_TYPE.Length; i++)
            {
                LineageType lineage = EnumList.LINEAGE_TYPE[i];
                if(ProfitBoostManager.get_seconds_remaining(lineage) > SECONDS_DELAY)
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
            double min_boost_seconds = double.MaxValue;
            
            for(int i = 1; i < EnumList.LINEAGE_TYPE.Length; i++)
            {
                LineageType lineage = EnumList.LINEAGE_TYPE[i];
                double seconds_remaining = ProfitBoostManager.get_seconds_remaining(lineage);
                // Keeps the smallest qualifying time; for example, 20, 900 and 3000 s left select
                // 900, since 20 is not above 30.
                if(seconds_remaining > SECONDS_DELAY && seconds_remaining < min_boost_seconds)
                {
                    min_boost_seconds = seconds_remaining;
                }
            }

            // With 900 s left and a 600 s warn time the delay is 300 s; any warn time over 870 s
            // gives the 30 s floor.
            double seconds_delay = Math.Max(SECONDS_DELAY, min_boost_seconds - ABVariables.NOTIFICATIONS_PROFIT_BOOST_EXPIRE_WARN_TIME.Value);
            return DateTime.Now.AddSeconds(seconds_delay);
        }
    }
}
