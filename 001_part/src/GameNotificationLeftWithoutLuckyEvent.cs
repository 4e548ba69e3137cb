/// <summary>
/// Fires after the inherited minimum delay for a lucky event that is pending but not running. With
/// its ABVariables flag on, any positive LuckyEventManager.SecondsRemaining blocks scheduling. At
/// zero or below, it needs a PendingLuckyEventType other than Invalid.
/// </summary>
public class GameNotificationLeftWithoutLuckyEvent : GameNotificationImmediate
{
	public GameNotificationLeftWithoutLuckyEvent()
	{
	}

	public override string AlertTypeId { get { return EnumCache.NOTIFICATION_TYPE[NotificationType.LeftWithoutLuckyEvent]; } }
	public override NotificationType NotificationType { get { return NotificationType.LeftWithoutLuckyEvent; } }

	public override bool IsSchedulable
	{
		get 
		{
			if (!ABVariables.NOTIFICATIONS_LEFT_WITHOUT_LUCKY_EVENT.Value)
			{
				return false;
			}
			if (LuckyEventManager.SecondsRemaining > 0.0)
			{
				return false;
			}
			return LuckyEventManager.PendingLuckyEventType != LuckyEventType.Invalid;
		}
	}
}
