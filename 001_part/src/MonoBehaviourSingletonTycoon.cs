/*
 * A base class that registers the subclass instance as a per-type static in Awake, so static code
 * can start, stop and delay coroutines on it. Static fields are separate for each T, so each
 * subclass keeps its own registration, and the coroutine helpers need Awake to have run first.
 * Editor-only validation resets an error count, counts ERROR and CRITICAL log entries through
 * on_editor_log_listener, and marks the instance validated when the count stays zero.
 */
using System;
using System.Collections;
using System.Diagnostics;
using UnityEngine;

public abstract class MonoBehaviourSingletonTycoon<T> : MonoBehaviour where T : MonoBehaviour
{
    protected static T Data;
    private static MonoBehaviour s_mono_behavior;
    private static MonoBehaviourSingletonTycoon<T> s_mono_t = null;
    /// <summary>
    /// Serialized but hidden in the inspector, so the validation result is stored with the object.
    /// </summary>
    [SerializeField, HideInInspector] private bool m_is_validated;
    private int m_editor_error_count = 0;

    public bool IsValidated { get { return m_is_validated; } }


#region serialize methods

    /// <summary>
    /// Because of Conditional, calls to these methods are removed from builds that do not define
    /// UNITY_EDITOR.
    /// </summary>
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

    [Conditional("UNITY_EDITOR")]
    public virtual void editor_validate()
    {
        m_is_validated = false;
        m_editor_error_count = 0;
    }

    [Conditional("UNITY_EDITOR")]
    public virtual void editor_validate_complete()
    {
        m_is_validated = m_editor_error_count == 0;
    }

    private void on_editor_log_listener(LogLevel log_level, string message)
    {
        if (log_level == LogLevel.ERROR || log_level == LogLevel.CRITICAL)
            ++m_editor_error_count;
    }


#endregion

    protected static void set_mono_behavior(T mono_behavior)
    {
        s_mono_behavior = mono_behavior;
        // Keeps the base-class view so stop_all_coroutines can reach the overridable
        // on_stop_all_coroutines hook.
        s_mono_t = mono_behavior as MonoBehaviourSingletonTycoon<T>;
        Data = mono_behavior;
    }

    protected static Coroutine start_coroutine(IEnumerator routine)
    {
        return s_mono_behavior.StartCoroutine(routine);
    }

    protected static void start_coroutine(IEnumerator routine, ref Coroutine coroutine)
    {
        GameHelperTycoon.start_coroutine(s_mono_behavior, routine, ref coroutine);
    }

    /// <summary>
    /// Stops every coroutine running on the registered instance, including ones other code started
    /// on it, then runs the subclass hook.
    /// </summary>
    protected static void stop_all_coroutines()
    {
        s_mono_behavior.StopAllCoroutines();
        s_mono_t.on_stop_all_coroutines();
    }

    protected static void stop_coroutine(ref Coroutine coroutine)
    {
        GameHelperTycoon.stop_coroutine(s_mono_behavior, ref coroutine);
    }

    protected static void wait_to_call(Action action, ref Coroutine coroutine, float delay = 0, bool end_of_frame = false)
    {
       GameHelper.wait_to_call(s_mono_behavior, action, ref coroutine, delay, end_of_frame);
    }

    protected static Coroutine wait_to_call(Action action, float delay = 0, bool end_of_frame = false)
    {
       return GameHelper.wait_to_call(s_mono_behavior, action, delay, end_of_frame);
    }

    protected virtual void on_stop_all_coroutines() {}

    protected virtual void Awake()
    {
        MonoBehaviourSingletonTycoon<T>.set_mono_behavior(this as T);
    }

    private void OnValidate()
    {
    }
}
