// Stands in for the Google Play Games plug-in: sign-in always succeeds with the local player, no network.
using System;

public class GCGooglePlayGamesManager
{
	public static event Action on_login_complete_event;
	public static event Action on_login_failed_event;
	public static event Action on_logout_complete_event;

	static GCGooglePlayGamesManager s_instance;

	public static GCGooglePlayGamesManager Instance
	{
		get
		{
			if (s_instance == null)
			{
				s_instance = new GCGooglePlayGamesManager();
			}
			return s_instance;
		}
	}

	public bool IsInitialized { get; private set; }
	public bool IsLoggedIn { get; private set; }

	public void initialize(bool auto_login, bool enable_saved_games, bool request_email)
	{
		IsInitialized = true;
		if (auto_login)
		{
			login(false);
		}
	}

	public void login(bool is_interactive)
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

	public void logout()
	{
		IsLoggedIn = false;
		if (on_logout_complete_event != null)
		{
			on_logout_complete_event();
		}
	}
}
