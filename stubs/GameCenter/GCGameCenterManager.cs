// Stands in for the Game Center plug-in: sign-in always succeeds with the local player, no network.
using System;

public class GCGameCenterManager
{
	public static event Action on_login_complete_event;
	public static event Action on_login_failed_event;

	public static bool IsInitialized { get; private set; }
	public static bool IsLoggedIn { get; private set; }

	public static void initialize(bool auto_login)
	{
		IsInitialized = true;
		if (auto_login)
		{
			login();
		}
	}

	public static void login()
	{
		ServiceCallbacks.later(() =>
		{
			IsLoggedIn = true;
			if (on_login_complete_event != null)
			{
				on_login_complete_event();
			}
		});
	}
}
