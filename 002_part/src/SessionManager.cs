using System;
using UnityEngine;

/// <summary>
/// Passes the engine's pause, resume and quit on to the game. The bool says whether the return
/// from the pause starts a new session, which it does after SECONDS_NEW_SESSION away. One must be
/// on an object in the loading scene that is kept across scenes.
/// </summary>
public class SessionManager : MonoBehaviour
{
    public const float SECONDS_NEW_SESSION = 1800f;

    public static event Action<bool> OnApplicationPauseEvent;
    public static event Action<bool> OnApplicationResumeEvent;
    public static event Action OnApplicationQuitEvent;

    private DateTime m_pause_time = DateTime.UtcNow;

    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    private void OnApplicationPause(bool is_paused)
    {
        if (is_paused)
        {
            m_pause_time = DateTime.UtcNow;

            if (OnApplicationPauseEvent != null)
            {
                OnApplicationPauseEvent(false);
            }
        }
        else
        {
            bool is_new_session = (DateTime.UtcNow - m_pause_time).TotalSeconds > SECONDS_NEW_SESSION;

            if (OnApplicationResumeEvent != null)
            {
                OnApplicationResumeEvent(is_new_session);
            }
        }
    }

    private void OnApplicationQuit()
    {
        if (OnApplicationQuitEvent != null)
        {
            OnApplicationQuitEvent();
        }
    }
}
