/// <summary>
/// Fires after the inherited minimum delay when its ABVariables flag is on and AchievementManager
/// reports at least one unclaimed achievement. With zero unclaimed achievements, scheduling is
/// refused.
/// </summary>
public class GameNotificationLeftWithoutAchievement : GameNotificationImmediate
{
	public GameNotificationLeftWithoutAchievement()
	{
	}

	public override string AlertTypeId { get { return EnumCache.NOTIFICATION_TYPE[NotificationType.LeftWithoutAchievement]; } }
	public override NotificationType NotificationType { get { return NotificationType.LeftWithoutAchievement; } }

	public override bool IsSchedulable
	{
		get 
		{
			if (!ABVariables.NOTIFICATIONS_LEFT_WITHOUT_ACHIEVEMENT.Value)
			{
				return false;
			}
			return AchievementManager.NumUnclaimedAchievements > 0;
		}
	}
}
