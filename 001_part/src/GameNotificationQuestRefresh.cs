/*
 * Fires when the quest refresh timer runs out, scheduling only while quests are available and at
 * least one standard quest is unlocked.
 */
using System;

public class GameNotificationQuestRefresh : GameNotificationBase
{
    public override string AlertTypeId { get { return EnumCache.NOTIFICATION_TYPE[NotificationType.QuestRefresh]; } }
    public override NotificationType NotificationType { get { return NotificationType.QuestRefresh; } }
    public override bool IsSchedulable { get { return QuestManager.IsAvailable && QuestManager.get_num_unlocked(QuestCategory.Standard) > 0; } }

    public override DateTime OriginalFireTime
    {
        get
        {
            double seconds = QuestManager.SecondsRemainingQuestRefresh;
            // Negative remaining time is clamped so the fire time never falls before now.
            return DateTime.Now.AddSeconds(Math.Max(0, seconds));
        }
    }
}
