/// <summary>
/// Schedules a festival notification one SECONDS_PER_DAY before FestivalManager reaches
/// FeatureState.Invalid, but only while NumUnclaimedRewards is nonzero. IsSchedulable and
/// TickerText share the same gate: no active festival, or zero unclaimed rewards, gives false and
/// null. Past the gate, scheduling needs the seconds left to FeatureState.Invalid to exceed the
/// offset, and OriginalFireTime is DateTime.Now plus that same difference.
/// </summary>
public class GameNotificationFestivalConcludingA : GameNotificationBase
{
	public override string AlertTypeId { get { return EnumCache.NOTIFICATION_TYPE[NotificationType.FestivalConcludingA]; } }
	public override NotificationType NotificationType { get { return NotificationType.FestivalConcludingA; } }

	public GameNotificationFestivalConcludingA()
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
			return (FestivalManager.get_seconds_until_state(FeatureState.Invalid) - TimeConstants.SECONDS_PER_DAY) > 0.0;
		}
	}

	public override System.DateTime OriginalFireTime
	{
		get 
		{
			double seconds_until_fire_time = FestivalManager.get_seconds_until_state(FeatureState.Invalid) - TimeConstants.SECONDS_PER_DAY;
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
			return Localization.Format("NOTIFICATION_FESTIVAL_CONCLUDING_A", new object[] { StringDefinitions.DISPLAY_NAMES_FESTIVAL[FestivalManager.ActiveFestival] });
		}
	}
}
