/*
 * Fires when the daily quest reward timer runs out, scheduling whenever quests are available.
 */
using System;

public class GameNotificationQuestDailyReward : GameNotificationBase
{
    public override string AlertTypeId { get { return EnumCache.NOTIFICATION_TYPE[NotificationType.QuestDailyReward]; } }
    public override NotificationType NotificationType { get { return NotificationType.QuestDailyReward; } }
    public override bool IsSchedulable { get { return QuestManager.IsAvailable; } }

    public override DateTime OriginalFireTime
    {
        get
        {
            double seconds = QuestManager.SecondsRemainingRewardDaily;
            // A timer already past zero fires now, which the manager then pushes to its minimum
            // delay.
            return DateTime.Now.AddSeconds(Math.Max(0, seconds));
        }
    }
}
