using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs coroutines for objects that cannot run their own, each known by its owner and a name.
/// The host object is made the first time it is asked for and kept across scenes.
/// </summary>
public class CoroutineManager : MonoBehaviour
{
    private static CoroutineManager s_instance;

    private Dictionary<(object, string), Coroutine> m_coroutines = new Dictionary<(object, string), Coroutine>();

    public static CoroutineManager Instance
    {
        get
        {
            if (s_instance == null)
            {
                GameObject host = new GameObject("CoroutineManager");
                DontDestroyOnLoad(host);
                s_instance = host.AddComponent<CoroutineManager>();
            }

            return s_instance;
        }
    }

    /// <summary>
    /// Starts the routine under the owner and name; one already running under them keeps running.
    /// </summary>
    public Coroutine start_coroutine(object owner, string name, IEnumerator routine)
    {
        Coroutine coroutine = StartCoroutine(routine);
        m_coroutines[(owner, name)] = coroutine;
        return coroutine;
    }

    /// <summary>
    /// Stops the routine running under the owner and name, then starts this one in its place.
    /// </summary>
    public Coroutine start_coroutine_unique(object owner, string name, IEnumerator routine)
    {
        stop_coroutine(owner, name);
        return start_coroutine(owner, name, routine);
    }

    public void stop_coroutine(object owner, string name)
    {
        Coroutine coroutine;
        if (m_coroutines.TryGetValue((owner, name), out coroutine))
        {
            m_coroutines.Remove((owner, name));

            if (coroutine != null)
            {
                StopCoroutine(coroutine);
            }
        }
    }
}
