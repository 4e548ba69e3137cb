/*
 * Routes social sign-in to Game Center on iOS and to Google Play Games on other platforms, and
 * gives Amazon builds no sign-in. setup registers provider listeners and initializes the provider
 * with the saved auto-login choice. Provider callbacks are forwarded to this class's own login
 * events. The auto-login flag lives in SaveSystem; login enables it, and a Google Play Games login
 * failure or logout turns it off.
 */
using System;
using UnityEngine;

public static partial class GameSocialManager
{
    private const string SAVE_KEY_AUTO_LOGIN = "GameSocialManager::AutoLogin";

    public static event Action on_login_complete_event;
    public static event Action on_login_failed_event;

    public static bool IsAutoLoginEnabled
    {
        // Defaults to true when nothing has been saved.
        get { return SaveSystem.get_bool(SAVE_KEY_AUTO_LOGIN, true); }
        private set { SaveSystem.set_bool(SAVE_KEY_AUTO_LOGIN, value); }
    }

    public static bool IsLoggedIn
    {
        get
        {
            // Amazon builds never report a signed-in user.
            if(Platforms.IsAmazon)
            {
                return false;
            }

            return Platforms.IsiOS ? GCGameCenterManager.IsLoggedIn : GCGooglePlayGamesManager.Instance.IsLoggedIn;
        }
    }

    public static void login()
    {
        // An explicit login turns auto-login back on before calling the provider.
        IsAutoLoginEnabled = true;

        if(Platforms.IsiOS)
        {
            GCGameCenterManager.login();
        }
        else if(!Platforms.IsAmazon)
        {
            GCGooglePlayGamesManager.Instance.login(true);
        }
    }

    public static void setup()
    {
        add_listeners();

        if(Platforms.IsiOS)
        {
            GCGameCenterManager.initialize(IsAutoLoginEnabled);
        }
        else if(!Platforms.IsAmazon)
        {
            GCGooglePlayGamesManager.Instance.initialize(IsAutoLoginEnabled, false, false);
        }
    }

    /// <summary>
    /// On iOS only Game Center login events are hooked. Elsewhere the Google Play Games login,
    /// failure and logout events are hooked.
    /// </summary>
    private static void add_listeners()
    {
        if(Platforms.IsAmazon)
        {
            return;
        }

        if(Platforms.IsiOS)
        {
            GCGameCenterManager.on_login_complete_event += on_game_center_login_complete_listener;
            GCGameCenterManager.on_login_failed_event += on_game_center_login_failed_listener;
            return;
        }

        GCGooglePlayGamesManager.on_login_complete_event += on_google_play_games_login_complete_listener;
        GCGooglePlayGamesManager.on_login_failed_event += on_google_play_games_login_failed_listener;
        GCGooglePlayGamesManager.on_logout_complete_event += on_google_play_games_logout_complete_listener;
    }

    private static void remove_listeners()
    {
        // Unsubscribes from both providers whatever the platform.
        GCGameCenterManager.on_login_complete_event -= on_game_center_login_complete_listener;
        GCGameCenterManager.on_login_failed_event -= on_game_center_login_failed_listener;
        GCGooglePlayGamesManager.on_login_complete_event -= on_google_play_games_login_complete_listener;
        GCGooglePlayGamesManager.on_login_failed_event -= on_google_play_games_login_failed_listener;
        GCGooglePlayGamesManager.on_logout_complete_event -= on_google_play_games_logout_complete_listener;
    }

    private static void on_game_center_login_complete_listener()
    {
        // The null check skips invoking the event when nobody has subscribed.
        if(on_login_complete_event != null)
        {
            on_login_complete_event();
        }
    }

    private static void on_game_center_login_failed_listener()
    {
        if(on_login_failed_event != null)
        {
            on_login_failed_event();
        }
    }

    private static void on_google_play_games_login_complete_listener()
    {
        if(on_login_complete_event != null)
        {
            on_login_complete_event();
        }
    }

    private static void on_google_play_games_login_failed_listener()
    {
        // Unlike a Game Center failure, a Google Play Games failure disables auto-login, so the
        // next setup passes false to initialize.
        IsAutoLoginEnabled = false;

        if(on_login_failed_event != null)
        {
            on_login_failed_event();
        }
    }

    private static void on_google_play_games_logout_complete_listener()
    {
        // Signing out likewise disables auto-login.
        IsAutoLoginEnabled = false;
    }
}
