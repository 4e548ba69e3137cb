// Stands in for the plug-in's notifications manager: on leaving the app it schedules every schedulable Notification, on return it cancels them; both are recorded.
using System;
using System.Collections.Generic;
using UnityEngine;

public class NotificationsManager : MonoBehaviour
{
	public class Scheduled
	{
		public string Name;
		public string Title;
		public string Body;
		public DateTime FireTime;
	}

	static NotificationsManager s_instance;

	// What is scheduled now, and the names of those cancelled, for tests to read.
	public static readonly List<Scheduled> ScheduledNotifications = new List<Scheduled>();
	public static readonly List<string> CancelledNotifications = new List<string>();

	public static NotificationsManager Instance
	{
		get
		{
			if (s_instance == null)
			{
				GameObject go = new GameObject("NotificationsManager");
				DontDestroyOnLoad(go);
				s_instance = go.AddComponent<NotificationsManager>();
			}
			return s_instance;
		}
	}

	public bool NotificationsEnabled { get; set; } = true;

	void OnApplicationPause(bool is_paused)
	{
		foreach (Scheduled scheduled in ScheduledNotifications)
		{
			CancelledNotifications.Add(scheduled.Name);
		}
		ScheduledNotifications.Clear();
		if (!is_paused || !NotificationsEnabled)
		{
			return;
		}
		foreach (Notification notification in FindObjectsOfType<Notification>())
		{
			if (notification.Schedulable)
			{
				ScheduledNotifications.Add(new Scheduled() { Name = notification.Name, Title = notification.AlertTitleText, Body = notification.AlertBodyText, FireTime = notification.FireTime });
			}
		}
	}
}
