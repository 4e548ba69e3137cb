/// <summary>
/// Schedules a festival notification for one SECONDS_PER_DAY before FestivalManager reaches
/// FeatureState.Concluding. IsSchedulable and OriginalFireTime subtract the same offset from the
/// seconds left. Scheduling is allowed only while the result is positive, and the fire time is
/// DateTime.Now plus that result. With no active festival, IsSchedulable is false and TickerText is
/// null; otherwise the text carries the festival's display name.
/// </summary>
public class GameNotificationFestivalActiveB : GameNotificationBase
{
	public override string AlertTypeId { get { return EnumCache.NOTIFICATION_TYPE[NotificationType.FestivalActiveB]; } }
	public override NotificationType NotificationType { get { return NotificationType.FestivalActiveB; } }

	public GameNotificationFestivalActiveB()
	{
	}

	public override bool IsSchedulable
	{
		get 
		{
			if (FestivalManager.ActiveFestival == FestivalType.Invalid)
			{
				return false;
			}
			return (FestivalManager.get_seconds_until_state(FeatureState.Concluding) - TimeConstants.SECONDS_PER_DAY) > 0.0;
		}
	}

	public override System.DateTime OriginalFireTime
	{
		get 
		{
			double seconds_until_fire_time = FestivalManager.get_seconds_until_state(FeatureState.Concluding) - TimeConstants.SECONDS_PER_DAY;
			return System.DateTime.Now.AddSeconds(seconds_until_fire_time);
		}
	}

	public override string TickerText
	{
		get
		{
			if (FestivalManager.ActiveFestival == FestivalType.Invalid)
			{
				return null;
			}
			return Localization.Format("NOTIFICATION_FESTIVAL_ACTIVE_B", new object[] { StringDefinitions.DISPLAY_NAMES_FESTIVAL[FestivalManager.ActiveFestival] });
		}
	}
}
