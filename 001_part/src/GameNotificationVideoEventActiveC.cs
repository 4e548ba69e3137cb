/*
 * Schedules a reminder for an active video event with more than 21600 seconds (six hours) left,
 * firing six hours before it ends.
 */
using System;

public class GameNotificationVideoEventActiveC:
	GameNotificationBase
{
	public				GameNotificationVideoEventActiveC() {}

	public	override	string				AlertTypeId					{	get	{	return EnumCache.NOTIFICATION_TYPE[NotificationType.VideoEventActiveC];	}	}
	public	override	NotificationType	NotificationType			{	get	{	return NotificationType.VideoEventActiveC;								}	}
	public	override	bool				IsSchedulable				{	get	{	return VideoEventManager.FeatureState == FeatureState.Active && VideoEventManager.SecondsRemaining > 21600.0;			}	}
	/// <summary>
	/// For example, 30000 left fires in 8400; the Max clamp keeps the delay at zero or more.
	/// </summary>
	public	override	DateTime			OriginalFireTime			{	get	{	double seconds = VideoEventManager.SecondsRemaining - 21600.0;	return DateTime.Now.AddSeconds(Math.Max(0.0, seconds));		}	}
	/// <summary>
	/// Unlike A and B, this message carries only the resource's plural name, not the event name.
	/// </summary>
	public override		string				TickerText					{	get {	return Localization.Format("NOTIFICATION_VIDEO_EVENT_ACTIVE_C", new string[] { StringDefinitions.DISPLAY_NAMES_PLAYER_RESOURCE_PLURAL[VideoEventManager.ActivePlayerResource] }); }	}
}
