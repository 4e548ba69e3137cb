/*
 * Schedules a reminder for an active video event with more than 43200 seconds (12 hours) left,
 * timed 12 hours before it ends.
 */
using System;

public class GameNotificationVideoEventActiveB:
	GameNotificationBase
{

	public				GameNotificationVideoEventActiveB() {}

	public	override	string				AlertTypeId					{	get	{	return EnumCache.NOTIFICATION_TYPE[NotificationType.VideoEventActiveB];	}	}
	public	override	NotificationType	NotificationType			{	get	{	return NotificationType.VideoEventActiveB;								}	}
	public	override	bool				IsSchedulable				{	get	{	return VideoEventManager.FeatureState == FeatureState.Active && VideoEventManager.SecondsRemaining > 43200.0;	}	}
	/// <summary>
	/// A negative offset clamps to zero, so the delay is never below zero; for example, 50000 left
	/// fires in 6800.
	/// </summary>
	public	override	DateTime			OriginalFireTime			{	get	{	double seconds = VideoEventManager.SecondsRemaining - 43200.0;	return DateTime.Now.AddSeconds(Math.Max(0.0, seconds));		}	}
	/// <summary>
	/// Passes the event's display name and its resource's plural name to the B message.
	/// </summary>
	public override		string				TickerText					{	get	{	return Localization.Format("NOTIFICATION_VIDEO_EVENT_ACTIVE_B", new string[] { StringDefinitions.DISPLAY_NAMES_VIDEO_EVENT[VideoEventManager.ActiveVideoEvent], StringDefinitions.DISPLAY_NAMES_PLAYER_RESOURCE_PLURAL[VideoEventManager.ActivePlayerResource] });			}	}
}
