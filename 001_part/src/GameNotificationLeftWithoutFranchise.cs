/// <summary>
/// Fires after the inherited minimum delay for the unpurchased franchise building. With its
/// ABVariables flag on, BuildingManager must return an unpurchased franchise that is unlocked; a
/// null or locked one gives false. Otherwise the answer is whether its upgrade info is valid.
/// </summary>
public class GameNotificationLeftWithoutFranchise : GameNotificationImmediate
{
	public GameNotificationLeftWithoutFranchise()
	{
	}

	public override string AlertTypeId { get { return EnumCache.NOTIFICATION_TYPE[NotificationType.LeftWithoutFranchise]; } }
	public override NotificationType NotificationType { get { return NotificationType.LeftWithoutFranchise; } }

	public override bool IsSchedulable
	{
		get
		{
			if (!ABVariables.NOTIFICATIONS_LEFT_WITHOUT_FRANCHISE.Value)
			{
				return false;
			}
			var franchise = BuildingManager.get_unpurchased_building(BuildingType.Franchise);
			if (franchise == null || !franchise.IsUnlocked)
			{
				return false;
			}
			return franchise.get_upgrade_info().IsValid;
		}
	}
}
