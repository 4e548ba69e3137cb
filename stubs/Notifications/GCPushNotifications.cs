// Stands in for the plug-in's push notifications: the app is never opened from a push here, so no reward information arrives.
public class GCPushNotifications
{
	public static string push_notification_reward_information { get; private set; } = string.Empty;

	public static void clear_reward_information()
	{
		push_notification_reward_information = string.Empty;
	}
}
