/// <summary>
/// Works like the other active-festival notifications, but fires 14400 seconds (four hours) before
/// FestivalManager reaches FeatureState.Concluding. Both IsSchedulable and OriginalFireTime
/// subtract 14400.0 from the seconds left. With 18000 left, it is schedulable and fires 3600
/// seconds after DateTime.Now; with 14400 or fewer left, it is not. No active festival gives false
/// and a null TickerText.
/// </summary>
public class GameNotificationFestivalActiveC : GameNotificationBase
{
	public override string AlertTypeId { get { return EnumCache.NOTIFICATION_TYPE[NotificationType.FestivalActiveC]; } }
	public override NotificationType NotificationType { get { return NotificationType.FestivalActiveC; } }

	public GameNotificationFestivalActiveC()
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
			return (FestivalManager.get_seconds_until_state(FeatureState.Concluding) - 14400.0) > 0.0;
		}
	}

	public override System.DateTime OriginalFireTime
	{
		get 
		{
			double seconds_until_fire_time = FestivalManager.get_seconds_until_state(FeatureState.Concluding) - 14400.0;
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
			return Localization.Format("NOTIFICATION_FESTIVAL_ACTIVE_C", new object[] { StringDefinitions.DISPLAY_NAMES_FESTIVAL[FestivalManager.ActiveFestival] });
		}
	}
}
