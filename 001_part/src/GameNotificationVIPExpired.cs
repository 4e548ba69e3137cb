/*
 * Schedules a notification after VIP status has run out. It is gated by its ABVariables setting
 * and needs more than 30 seconds of VIP left.
 */
using System;

public class GameNotificationVIPExpired:
	GameNotificationBase
{

	public				GameNotificationVIPExpired() {}

	public	override	string				AlertTypeId					{	get	{	return EnumCache.NOTIFICATION_TYPE[NotificationType.VIPExpiring];	}	}
	public	override	NotificationType	NotificationType			{	get	{	return NotificationType.VIPExpired;									}	}
	public	override	bool				IsSchedulable				{	get	{	return ABVariables.NOTIFICATIONS_VIP_EXPIRED.Value && VIPManager.SecondsRemaining > 30;	}	}
	/// <summary>
	/// Adds the warn-time setting after expiry, floored at 30 seconds; for example, 100 left plus
	/// 60 fires in 160.
	/// </summary>
	public	override	DateTime			OriginalFireTime			{	get	{	double seconds = Math.Max(30, VIPManager.SecondsRemaining + ABVariables.NOTIFICATIONS_VIP_EXPIRED_WARN_TIME.Value);	return  DateTime.Now.AddSeconds(seconds);	}	}
}
