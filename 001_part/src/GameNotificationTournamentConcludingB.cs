/*
 * Schedules a notification while the tournament is Concluding and a reward is still unclaimed.
 */
using System;

public class GameNotificationTournamentConcludingB:
	GameNotificationBase
{
	public				GameNotificationTournamentConcludingB() {}

	public	override	string				AlertTypeId					{	get	{	return EnumCache.NOTIFICATION_TYPE[NotificationType.TournamentConcludingB];	}	}
	public 	override	NotificationType	NotificationType			{	get	{	return NotificationType.TournamentConcludingB;							}	}
	public 	override	bool				IsSchedulable				{	get	{	return TournamentManager.FeatureState == FeatureState.Concluding && TournamentManager.get_unclaimed_reward() != null;		}	}
	/// <summary>
	/// Fires 86400 seconds (one day) before the remaining time runs out, floored at 30 seconds; for
	/// example, 90000 left fires in 3600, and 80000 left fires in 30.
	/// </summary>
	public	override	DateTime			OriginalFireTime			{	get	{	double seconds = Math.Max(30, TournamentManager.SecondsRemaining - 86400);return	DateTime.Now.AddSeconds(seconds); 	}	}
}
