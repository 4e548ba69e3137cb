/*
 * Generic base that stores the most recently awoken instance of T in static fields and lets
 * subclasses start, stop and delay coroutines through static helpers hosted on that instance.
 * Awake calls set_mono_behavior, so each static helper needs an Awake to have run first, and a
 * later Awake of another instance replaces the stored one. Editor-only validation resets an error
 * counter in editor_validate, and editor_validate_complete marks the object validated only when
 * that counter is still zero.
 */
using UnityEngine;
using System.Collections;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

public abstract class MonoBehaviourSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    /// <summary>
    /// Same object as Instance; it is set together with the two fields below by set_mono_behavior.
    /// </summary>
    protected static T Data;
    public static T Instance { get { return Data; } protected set { set_mono_behavior(value); } }
    /// <summary>
    /// Used only to call the on_stop_all_coroutines hook on the stored instance.
    /// </summary>
    private static MonoBehaviourSingleton<T> s_mono_t = null;
    /// <summary>
    /// Hosts every coroutine started through the static helpers.
    /// </summary>
    private static MonoBehaviour s_mono_behavior;

    [HideInInspector]
    [SerializeField]
    private bool m_is_validated = false;

    private int m_editor_error_count;

    protected static void set_mono_behavior(T mono_behavior)
    {
        s_mono_behavior = mono_behavior;
        // Null when the object is not a MonoBehaviourSingleton<T>; stop_all_coroutines needs this
        // to be non-null.
        s_mono_t = mono_behavior as MonoBehaviourSingleton<T>;
        Data = mono_behavior;
    }

    protected static Coroutine start_coroutine(IEnumerator routine)
    {
        // If no instance has awoken yet, s_mono_behavior is null and this call throws.
        return s_mono_behavior.StartCoroutine(routine);
    }

    protected static void start_coroutine(IEnumerator routine, ref Coroutine coroutine)
    {
        GameHelperTycoon.start_coroutine(s_mono_behavior, routine, ref coroutine);
    }

    protected static void stop_all_coroutines()
    {
        s_mono_behavior.StopAllCoroutines();

        // Runs after StopAllCoroutines, so the override sees no coroutines running on the
        // instance.
        s_mono_t.on_stop_all_coroutines();
    }

    protected static void stop_coroutine(ref Coroutine coroutine)
    {
        GameHelperTycoon.stop_coroutine(s_mono_behavior, ref coroutine);
    }

    protected static void wait_to_call(System.Action action, ref Coroutine coroutine, float delay = 0f, bool end_of_frame = false)
    {
        GameHelper.wait_to_call(s_mono_behavior, action, ref coroutine, delay, end_of_frame);
    }

    protected static Coroutine wait_to_call(System.Action action, float delay = 0f, bool end_of_frame = false)
    {
        return GameHelper.wait_to_call(s_mono_behavior, action, delay, end_of_frame);
    }

    protected virtual void on_stop_all_coroutines()
    {
    }

    public bool IsValidated
    {
        get
        {
            return m_is_validated;
        }
    }

    /// <summary>
    /// Conditional calls are removed outside editor builds, so there IsValidated keeps its
    /// serialized value.
    /// </summary>
    [Conditional("UNITY_EDITOR")]
    public virtual void editor_validate()
    {
        m_is_validated = false;
        m_editor_error_count = 0;
    }

    [Conditional("UNITY_EDITOR")]
    public virtual void editor_validate_complete()
    {
        // Any warning or error counted since editor_validate leaves this false.
        m_is_validated = (m_editor_error_count == 0);
    }

    [Conditional("UNITY_EDITOR")]
    private void editor_validation_add_listeners()
    {
        DebugManager.OnLogEvent += on_editor_log_listener;
    }

    [Conditional("UNITY_EDITOR")]
    private void editor_validation_remove_listeners()
    {
        DebugManager.OnLogEvent -= on_editor_log_listener;
    }

    private void on_editor_log_listener(LogLevel log_level, string message)
    {
        // Only the e and w levels count; every other level is ignored.
        if (log_level == LogLevel.e || log_level == LogLevel.w)
        {
            ++m_editor_error_count;
        }
    }

    private void OnValidate()
    {
    }

    protected virtual void Awake()
    {
        // this as T is null when a subclass passes a T other than its own type, which would leave
        // Instance null.
        set_mono_behavior(this as T);
    }
}
