/*
 * Schedules a notification ahead of VIP expiry. It is gated by its ABVariables setting and needs
 * more than 30 seconds of VIP left.
 */
using System;

public class GameNotificationVIPExpiring:
	GameNotificationBase
{

	public				GameNotificationVIPExpiring() {}

	public	override	string				AlertTypeId					{	get	{	return EnumCache.NOTIFICATION_TYPE[NotificationType.VIPExpiring];	}	}
	public	override	NotificationType	NotificationType			{	get	{	return NotificationType.VIPExpiring;								}	}
	public	override	bool				IsSchedulable				{	get	{	return ABVariables.NOTIFICATIONS_VIP_EXPIRING.Value && VIPManager.SecondsRemaining > 30;	}	}
	/// <summary>
	/// Subtracts the warn time from the remaining seconds, floored at 30; for example, 600 left
	/// minus 300 fires in 300, while 100 minus 300 fires in 30.
	/// </summary>
	public	override	DateTime			OriginalFireTime			{	get	{	double seconds = Math.Max(30, VIPManager.SecondsRemaining - ABVariables.NOTIFICATIONS_VIP_EXPIRING_WARN_TIME.Value);	return  DateTime.Now.AddSeconds(seconds);	}	}
}
