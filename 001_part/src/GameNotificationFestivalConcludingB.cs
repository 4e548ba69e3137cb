/// <summary>
/// Like the day-ahead concluding notification, but fires 14400 seconds (four hours) before
/// FestivalManager reaches FeatureState.Invalid. It needs an active festival and a nonzero
/// NumUnclaimedRewards; otherwise IsSchedulable is false and TickerText is null. For example, with
/// 20000 seconds left to that state the difference is 5600, so it is schedulable and
/// OriginalFireTime is DateTime.Now plus 5600 seconds.
/// </summary>
public class GameNotificationFestivalConcludingB : GameNotificationBase
{
	public override string AlertTypeId { get { return EnumCache.NOTIFICATION_TYPE[NotificationType.FestivalConcludingB]; } }
	public override NotificationType NotificationType { get { return NotificationType.FestivalConcludingB; } }

	public GameNotificationFestivalConcludingB()
	{
	}

	public override bool IsSchedulable
	{
		get 
		{
			if (FestivalManager.ActiveFestival == FestivalType.Invalid ||
				FestivalManager.NumUnclaimedRewards == 0)
			{
				return false;
			}
			return (FestivalManager.get_seconds_until_state(FeatureState.Invalid) - 14400.0) > 0.0;
		}
	}

	public override System.DateTime OriginalFireTime
	{
		get 
		{
			double seconds_until_fire_time = FestivalManager.get_seconds_until_state(FeatureState.Invalid) - 14400.0;
			return System.DateTime.Now.AddSeconds(seconds_until_fire_time);
		}
	}

	public override string TickerText
	{
		get
		{
			if (FestivalManager.ActiveFestival == FestivalType.Invalid ||
				FestivalManager.NumUnclaimedRewards == 0)
			{
				return null;
			}
			return Localization.Format("NOTIFICATION_FESTIVAL_CONCLUDING_B", new object[] { StringDefinitions.DISPLAY_NAMES_FESTIVAL[FestivalManager.ActiveFestival] });
		}
	}
}
