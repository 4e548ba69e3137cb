/*
 * Bridges the platform notification interface to the game's notification objects. Each instance
 * stores a NotificationType and looks up the matching GameNotificationBase from
 * GameNotificationManager on every access. It forwards that object's texts, fire time and
 * identifiers, and hands the processing of a received notification to the manager by type.
 */
using System;
using System.Collections;
using UnityEngine;

public class NotificationMessenger: Notification
{
	[SerializeField]	private	NotificationType	m_notification_type = NotificationType.Invalid;

	public						NotificationMessenger() {}

	/// <summary>
	/// The name is the type's integer padded to two digits; for example, type 7 gives
	/// Notification07.
	/// </summary>
	public	override	string		Name					{	get	{	return "Notification"+((int)m_notification_type).ToString("00");	}	}
	public	override	string		AlertActionText			{	get	{	return GameNotification.AlertActionText;		}	}
	public	override	string		AlertBodyText			{	get	{	return GameNotification.AlertBodyText;			}	}
	public	override	string		AlertTitleText			{	get	{	return GameNotification.AlertTitleText;			}	}
	public	override	string		AlertTypeId				{	get	{	return GameNotification.AlertTypeId;			}	}
	public	override	string		ChannelId				{	get	{	return GameNotification.ChannelId;				}	}
	public	override	string		ChannelTitle			{	get	{	return GameNotification.ChannelTitle;			}	}
	/// <summary>
	/// No custom data is attached here; process_notification receives its data from the caller.
	/// </summary>
	public	override	Hashtable	CustomData				{	get	{	return null;	}	}
	public	override	DateTime	FireTime				{	get	{	return GameNotification.FireTime;				}	}
	public	override	string		IconName				{	get	{	return GameNotification.IconName;				}	}
	public	override	string		MetricId				{	get	{	return GameNotification.MetricId;			  	}	}
	/// <summary>
	/// Requires the lookup to find a notification that is neither cancelled nor reporting itself
	/// unschedulable.
	/// </summary>
	public	override	bool		Schedulable				{	get	{	return GameNotification != null && !GameNotification.IsCancelled && GameNotification.IsSchedulable;	}	}
	public	override	string		TickerText				{	get	{	return GameNotification.TickerText;				}	}

	private GameNotificationBase GameNotification
	{
		get
		{
			return GameNotificationManager.get_notification(m_notification_type, true);
		}
	}

	public	override void process_notification(Hashtable custom_data)
	{
		GameNotificationManager.process_notification(m_notification_type, custom_data);
	}
}
