/// <summary>
/// Fires after the inherited minimum delay when its ABVariables flag is on and IncentivizeManager
/// reports points held for the incentive type named in the check.
/// </summary>
public class GameNotificationLeftWithoutOfferWallRewards : GameNotificationImmediate
{
	public GameNotificationLeftWithoutOfferWallRewards()
	{
	}

	public override string AlertTypeId { get { return EnumCache.NOTIFICATION_TYPE[NotificationType.LeftWithoutOfferWallRewards]; } }
	public override NotificationType NotificationType { get { return NotificationType.LeftWithoutOfferWallRewards; } }

	public override bool IsSchedulable
	{
		get 
		{
			if (!ABVariables.NOTIFICATIONS_LEFT_WITHOUT_OFFERWALL_REWARDS.Value)
			{
				return false;
			}
			return IncentivizeManager.has_points(IncentType.Tapjoy);
		}
	}
}
