/// <summary>
/// Fires after the inherited minimum delay when its ABVariables flag is on and BuildingManager
/// finds an affordable house for KingdomManager's active lineage, passing 0 as the second argument.
/// </summary>
public class GameNotificationLeftWithoutHouse : GameNotificationImmediate
{
	public GameNotificationLeftWithoutHouse()
	{}

	public override string AlertTypeId { get { return EnumCache.NOTIFICATION_TYPE[NotificationType.LeftWithoutHouse]; } }
	public override NotificationType NotificationType { get { return NotificationType.LeftWithoutHouse; } }

	public override bool IsSchedulable
	{
		get 
		{
			if (!ABVariables.NOTIFICATIONS_LEFT_WITHOUT_HOUSE.Value)
			{
				return false;
			}
			return BuildingManager.get_affordable_house(KingdomManager.ActiveLineage, 0) != null;
		}
	}
}
