/*
 * Schedules a reminder for an active video event with more than 300 seconds left, timed five
 * minutes before the event ends.
 */
using System;

public class GameNotificationVideoEventActiveA:
	GameNotificationBase
{

	public				GameNotificationVideoEventActiveA() {}

	public	override	string				AlertTypeId					{	get	{	return EnumCache.NOTIFICATION_TYPE[NotificationType.VideoEventActiveA];	}	}
	public	override	NotificationType	NotificationType			{	get	{	return NotificationType.VideoEventActiveA;								}	}
	public	override	bool				IsSchedulable				{	get	{	return VideoEventManager.FeatureState == FeatureState.Active && VideoEventManager.SecondsRemaining > 300.0;	}	}
	/// <summary>
	/// Fires 300 seconds before the end, with a negative delay clamped to zero; for example, 900
	/// left fires in 600.
	/// </summary>
	public	override	DateTime			OriginalFireTime			{	get	{	double seconds = VideoEventManager.SecondsRemaining - 300.0;	return DateTime.Now.AddSeconds(Math.Max(0.0, seconds));		}	}
	/// <summary>
	/// Fills the message with the event's display name and the plural name of its resource.
	/// </summary>
	public override		string				TickerText					{	get	{	return Localization.Format("NOTIFICATION_VIDEO_EVENT_ACTIVE_A", new string[] { StringDefinitions.DISPLAY_NAMES_VIDEO_EVENT[VideoEventManager.ActiveVideoEvent], StringDefinitions.DISPLAY_NAMES_PLAYER_RESOURCE_PLURAL[VideoEventManager.ActivePlayerResource] });			}	}
}
