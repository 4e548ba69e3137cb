using System;
using UnityEngine;

/// <summary>
/// Whether the device can reach the internet, as the engine reports it. A change is noticed when
/// the state is read and is announced through OnConnectedEvent until stop is called.
/// </summary>
public static class NetworkStateManager
{
    public static event Action<bool> OnConnectedEvent;

    private static bool s_was_connected = true;
    private static bool s_is_stopped = false;

    public static bool isConnected
    {
        get
        {
            bool is_connected = Application.internetReachability != NetworkReachability.NotReachable;

            if (is_connected != s_was_connected && !s_is_stopped)
            {
                s_was_connected = is_connected;

                if (OnConnectedEvent != null)
                {
                    OnConnectedEvent(is_connected);
                }
            }

            return is_connected;
        }
    }

    public static void stop()
    {
        s_is_stopped = true;
    }
}
