/*
 * Schedules a reminder for an active video event with more than 3600 seconds (one hour) left,
 * firing one hour before it ends.
 */
using System;

public class GameNotificationVideoEventActiveD:
	GameNotificationBase
{

	public				GameNotificationVideoEventActiveD() {}

	public	override	string				AlertTypeId					{	get	{	return EnumCache.NOTIFICATION_TYPE[NotificationType.VideoEventActiveD];	}	}
	public	override	NotificationType	NotificationType			{	get	{	return NotificationType.VideoEventActiveD;								}	}
	public	override	bool				IsSchedulable				{	get	{	return VideoEventManager.FeatureState == FeatureState.Active && VideoEventManager.SecondsRemaining > 3600.0;				}	}
	/// <summary>
	/// For example, 5000 left fires in 1400; the Max clamp keeps the delay at zero or more.
	/// </summary>
	public	override	DateTime			OriginalFireTime			{	get	{	double seconds = VideoEventManager.SecondsRemaining - 3600.0;	return DateTime.Now.AddSeconds(Math.Max(0.0, seconds));		}	}
	/// <summary>
	/// Like C, this message carries only the plural name of the active resource.
	/// </summary>
	public override		string				TickerText					{	get	{	return Localization.Format("NOTIFICATION_VIDEO_EVENT_ACTIVE_D", new string[] { StringDefinitions.DISPLAY_NAMES_PLAYER_RESOURCE_PLURAL[VideoEventManager.ActivePlayerResource] });	}	}
}
