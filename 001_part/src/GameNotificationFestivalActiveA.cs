/*
 * Announces an active festival an hour after it reaches the Active state, naming the festival and
 * its currency. It needs both a valid festival and a valid festival currency. The delay is the
 * seconds until Active plus 3600.
 */
using System;

public class GameNotificationFestivalActiveA : GameNotificationBase
{
	public GameNotificationFestivalActiveA()
    {
    }

    public override string AlertTypeId
    {
        get { return EnumCache.NOTIFICATION_TYPE[NotificationType.FestivalActiveA]; }
    }

    public override NotificationType NotificationType
    {
        get { return NotificationType.FestivalActiveA; }
    }

    public override bool IsSchedulable
    {
        get
		{
			if(FestivalManager.ActiveFestival == FestivalType.Invalid || FestivalManager.ActiveCurrencyFestival == PlayerResourceType.Invalid)
			{
				return false;
			}
			
			// A negative seconds-until value less than an hour old still passes; for example,
			// -1800 plus 3600 gives 1800 s.
			return FestivalManager.get_seconds_until_state(FeatureState.Active) + 3600 > 0;
        }
    }
    
    public override DateTime OriginalFireTime
    {
        get
        {
            double seconds_delay = FestivalManager.get_seconds_until_state(FeatureState.Active) + 3600;
            
            return DateTime.Now.AddSeconds(seconds_delay);
        }
    }

    public override string TickerText
    {
        get
        {
			// Same validity check as IsSchedulable, giving null text when no festival or festival
			// currency is set.
			if(FestivalManager.ActiveFestival == FestivalType.Invalid || FestivalManager.ActiveCurrencyFestival == PlayerResourceType.Invalid)
			{
				return null;
			}
			
			return Localization.Format("NOTIFICATION_FESTIVAL_ACTIVE_A", StringDefinitions.DISPLAY_NAMES_FESTIVAL[FestivalManager.ActiveFestival], StringDefinitions.DISPLAY_NAMES_PLAYER_RESOURCE_PLURAL[FestivalManager.ActiveCurrencyFestival]);
        }
    }
}
