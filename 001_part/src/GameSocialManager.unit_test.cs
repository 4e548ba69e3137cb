/*
 * Unit tests for GameSocialManager; each runs its checks through Unit.test and returns true. They
 * cover the saved auto-login flag, the per-platform IsLoggedIn routing, setup's provider
 * initialization and the listeners. Several of them leave false in the saved auto-login flag as a
 * side effect.
 */
using UnityEngine;

public static partial class GameSocialManager
{   
    private static bool unit_test_IsAutoLoginEnabled()
    {
        Unit.test(IsAutoLoginEnabled); // should default to true.
        
        // Writes the save key directly, so the flag stays false in the save afterwards.
        SaveSystem.set_bool(SAVE_KEY_AUTO_LOGIN, false);
        Unit.test(!IsAutoLoginEnabled);
        
        return true;
    }

    private static bool unit_test_IsLoggedIn()
    {
        if(Platforms.IsAmazon)
        {
            // Should do nothing and return false.
            Unit.test((!IsLoggedIn));
        }
        else if(Platforms.IsiOS)
        {
            Unit.test(IsLoggedIn == GCGameCenterManager.IsLoggedIn);
        }
        else
        {
            Unit.test(IsLoggedIn == GCGooglePlayGamesManager.Instance.IsLoggedIn);
        }
        
        return true;
    }

    private static bool unit_test_login()
    {
        // Passes the login method itself to Unit.test rather than calling it here.
        Unit.test(login);
        return true;
    }

    private static bool unit_test_setup()
    {
        setup();

        if(Platforms.IsAmazon)
        {
            // On Amazon neither provider should be initialized after setup.
            Unit.test(!GCGameCenterManager.IsInitialized);
            Unit.test(!GCGooglePlayGamesManager.Instance.IsInitialized);
        }
        else if(Platforms.IsiOS)
        {
            Unit.test(GCGameCenterManager.IsInitialized);
        }
        else
        {
            Unit.test(GCGooglePlayGamesManager.Instance.IsInitialized);
        }
        
        return true;
    }

    private static bool unit_test_on_game_center_login_complete_listener()
    {
        Unit.test(on_game_center_login_complete_listener);
        return true;
    }

    private static bool unit_test_on_game_center_login_failed_listener()
    {
        Unit.test(on_game_center_login_failed_listener);
        return true;
    }

    private static bool unit_test_on_google_play_games_login_complete_listener()
    {
        Unit.test(on_google_play_games_login_complete_listener);
        return true;
    }

    private static bool unit_test_on_google_play_games_login_failed_listener()
    {
        // Calls the listener directly, then checks that it cleared auto-login.
        on_google_play_games_login_failed_listener();
        Unit.test((!IsAutoLoginEnabled));
        return true;
    }

    private static bool unit_test_on_google_play_games_logout_complete_listener()
    {
        // Same check for the logout callback.
        on_google_play_games_logout_complete_listener();
        Unit.test((!IsAutoLoginEnabled));
        return true;
    }

    private static void unit_test_add_listener()
    {
        // Removing before adding keeps a single subscription if this runs more than once.
        UnitTestManager.on_unit_test_start_event -= on_unit_test_start_listener;
        UnitTestManager.on_unit_test_start_event += on_unit_test_start_listener;
    }
    
    private static void on_unit_test_start_listener()
    {
    }
}
