/// <summary>
/// Identifies an immediate notification by its alert id and NotificationType.LeftWithoutMilestone,
/// taking its fire time from GameNotificationImmediate; its IsSchedulable getter checks the
/// NOTIFICATIONS_LEFT_WITHOUT_MILESTONE flag.
/// </summary>
public class GameNotificationLeftWithoutMilestone : GameNotificationImmediate
{
	public GameNotificationLeftWithoutMilestone()
	{
	}

	public override string AlertTypeId { get { return EnumCache.NOTIFICATION_TYPE[NotificationType.LeftWithoutMilestone]; } }
	public override NotificationType NotificationType { get { return NotificationType.LeftWithoutMilestone; } }

	public override bool IsSchedulable
	{
		get 
		{
			if (!ABVariables.NOTIFICATIONS_LEFT_WITHOUT_MILESTONE.Value)
			{
				return false;
			}
			return false;
		}
	}
}
