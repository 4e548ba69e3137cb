/// <summary>
/// Schedules a festival notification for one SECONDS_PER_HOUR before FestivalManager reaches
/// FeatureState.Concluding. IsSchedulable and OriginalFireTime must keep subtracting the same
/// offset. The first allows scheduling only while seconds left minus that offset is positive, and
/// the second turns the same difference into DateTime.Now plus seconds. Without an active festival,
/// IsSchedulable is false and TickerText is null; otherwise the text names the festival.
/// </summary>
public class GameNotificationFestivalActiveD : GameNotificationBase
{
	public override string AlertTypeId { get { return EnumCache.NOTIFICATION_TYPE[NotificationType.FestivalActiveD]; } }
	public override NotificationType NotificationType { get { return NotificationType.FestivalActiveD; } }

	public GameNotificationFestivalActiveD()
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
			return (FestivalManager.get_seconds_until_state(FeatureState.Concluding) - TimeConstants.SECONDS_PER_HOUR) > 0.0;
		}
	}

	public override System.DateTime OriginalFireTime
	{
		get 
		{
			double seconds_until_fire_time = FestivalManager.get_seconds_until_state(FeatureState.Concluding) - TimeConstants.SECONDS_PER_HOUR;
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
			return Localization.Format("NOTIFICATION_FESTIVAL_ACTIVE_D", new object[] { StringDefinitions.DISPLAY_NAMES_FESTIVAL[FestivalManager.ActiveFestival] });
		}
	}
}
