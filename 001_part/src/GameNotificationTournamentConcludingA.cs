/*
 * Schedules a warning while the tournament is Active, set one hour (3600 seconds) before it ends.
 * For example, 7200 seconds left fires in 3600, and anything under 3630 left clamps to 30 seconds.
 */
using System;

public class GameNotificationTournamentConcludingA:
	GameNotificationBase
{
	public				GameNotificationTournamentConcludingA() {}

	public	override	string				AlertTypeId					{	get	{	return EnumCache.NOTIFICATION_TYPE[NotificationType.TournamentConcludingA];	}	}
	public 	override	NotificationType	NotificationType			{	get	{	return NotificationType.TournamentConcludingA;						}	}
	public 	override	bool				IsSchedulable				{	get	{	return TournamentManager.FeatureState == FeatureState.Active;		}	}
	public	override	DateTime			OriginalFireTime			{	get	{	double seconds = Math.Max(30, TournamentManager.SecondsRemaining - 3600);	return	DateTime.Now.AddSeconds(seconds); 	}	}
}
