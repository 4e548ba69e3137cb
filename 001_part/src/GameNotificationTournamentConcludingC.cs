/*
 * Schedules a notification while the tournament is Concluding and a reward is still unclaimed,
 * with the same check as variant B but a shorter lead.
 */
using System;

public class GameNotificationTournamentConcludingC:
	GameNotificationBase
{
	public				GameNotificationTournamentConcludingC() {}

	public	override	string				AlertTypeId					{	get	{	return EnumCache.NOTIFICATION_TYPE[NotificationType.TournamentConcludingC];	}	}
	public 	override	NotificationType	NotificationType			{	get	{	return NotificationType.TournamentConcludingC;							}	}
	public 	override	bool				IsSchedulable				{	get	{	return TournamentManager.FeatureState == FeatureState.Concluding && TournamentManager.get_unclaimed_reward() != null;		}	}
	/// <summary>
	/// Fires one hour before the end, floored at 30 seconds; for example, 5000 left fires in 1400,
	/// and 3000 left fires in 30.
	/// </summary>
	public	override	DateTime			OriginalFireTime			{	get	{	double seconds = Math.Max(30, TournamentManager.SecondsRemaining - 3600);	return	DateTime.Now.AddSeconds(seconds); 	}	}
}
