// Stands in for the plug-in's local notification: a component describing one notification that NotificationsManager schedules.
using System;
using System.Collections;
using UnityEngine;

public abstract class Notification : MonoBehaviour
{
	public abstract string Name { get; }
	public abstract string AlertActionText { get; }
	public abstract string AlertBodyText { get; }
	public abstract string AlertTitleText { get; }
	public abstract string AlertTypeId { get; }
	public abstract string ChannelId { get; }
	public abstract string ChannelTitle { get; }
	public abstract Hashtable CustomData { get; }
	public abstract DateTime FireTime { get; }
	public abstract string IconName { get; }
	public abstract string MetricId { get; }
	public abstract bool Schedulable { get; }
	public abstract string TickerText { get; }

	public abstract void process_notification(Hashtable custom_data);
}
