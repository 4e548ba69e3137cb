/*
 * Schedules a notification for when the next lucky event is due, at now plus the countdown to it;
 * it qualifies only while its setting is on and no event is running or pending.
 */
using System;

public class GameNotificationOfflineLuckyEvent : GameNotificationBase
{
    public override string AlertTypeId { get { return EnumCache.NOTIFICATION_TYPE[NotificationType.OfflineLuckyEvent]; } }
    public override NotificationType NotificationType { get { return NotificationType.OfflineLuckyEvent; } }

    public override bool IsSchedulable
    {
        get
        {
            if (!ABVariables.NOTIFICATIONS_OFFLINE_LUCKY_EVENT.Value)
            {
                return false;
            }

            if (LuckyEventManager.SecondsRemaining > 0)
            {
                return false;
            }

            if (LuckyEventManager.PendingLuckyEventType != LuckyEventType.Invalid)
            {
                return false;
            }

            // With no positive countdown there is nothing to announce, so the manager leaves it
            // cancelled.
            return LuckyEventManager.SecondsUntilNextEvent > 0;
        }
    }

    public override DateTime OriginalFireTime { get { return DateTime.Now.AddSeconds(LuckyEventManager.SecondsUntilNextEvent); } }
}
