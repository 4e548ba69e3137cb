/// <summary>
/// Fires after the inherited minimum delay when a profit boost has run out. With its ABVariables
/// flag on, Statistics must count at least MIN_PROFIT_BOOST_COUNT (2) boosts, so a player with one
/// boost is never notified. After that, any lineage from index 1 with zero or fewer seconds
/// remaining makes it schedulable.
/// </summary>
public class GameNotificationLeftWithoutProfitBoost : GameNotificationImmediate
{
	private const int MIN_PROFIT_BOOST_COUNT = 2;

	public GameNotificationLeftWithoutProfitBoost()
	{
	}

	public override string AlertTypeId { get { return EnumCache.NOTIFICATION_TYPE[NotificationType.LeftWithoutProfitBoost]; } }
	public override NotificationType NotificationType { get { return NotificationType.LeftWithoutProfitBoost; } }

	public override bool IsSchedulable
	{
		get 
		{
			if (!ABVariables.NOTIFICATIONS_LEFT_WITHOUT_PROFIT_BOOST.Value)
			{
				return false;
			}
			if (Statistics.get_num_profit_boost() < MIN_PROFIT_BOOST_COUNT)
			{
				return false;
			}
			for (int i = 1; i < EnumList.LINEAGE_TYPE.Length; i++)
			{
				var lineage_type = EnumList.LINEAGE_TYPE[i];
				if (ProfitBoostManager.get_seconds_remaining(lineage_type) <= 0.0)
				{
					return true;
				}
			}
			return false;
		}
	}
}
