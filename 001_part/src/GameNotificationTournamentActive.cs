/*
 * Schedules the tournament notification while the tournament is in its Preview state. It fires
 * when the remaining time ends, but never sooner than 30 seconds from now; for example, 10 seconds
 * left gives 30.
 */
using System;

public class GameNotificationTournamentActive:
	GameNotificationBase
{

	public				GameNotificationTournamentActive() {}

	public	override	string				AlertTypeId					{	get	{	return EnumCache.NOTIFICATION_TYPE[NotificationType.TournamentActive];	}	}
	public	override	NotificationType	NotificationType			{	get	{	return NotificationType.TournamentActive;								}	}
	public	override	bool				IsSchedulable				{	get	{	return TournamentManager.FeatureState == FeatureState.Preview;			}	}
	public	override	DateTime			OriginalFireTime			{	get	{	double seconds = Math.Max(30, TournamentManager.SecondsRemaining);	return  DateTime.Now.AddSeconds(seconds);	}	}
}
