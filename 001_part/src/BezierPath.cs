using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Moves Target along a Bezier curve over Duration seconds. The authored Points are offsets from
/// this object's position; a Start or End given in the options pins the first or last point there,
/// and the inner points shift with them so the curve keeps its shape.
/// </summary>
public class BezierPath : MonoBehaviour
{
    public class Options
    {
        // A Transform or a Vector3 position; null keeps the authored point.
        public object Start;
        public object End;
        // The end is read again every frame, for targets that move during the flight.
        public bool IsEndMoving;
        public Action OnFinishedEvent;

        public void copy(Options other)
        {
            if (other == this || other == null) return;

            Start = other.Start;
            End = other.End;
            IsEndMoving = other.IsEndMoving;
            OnFinishedEvent = other.OnFinishedEvent;
        }

        public void reset()
        {
            Start = null;
            End = null;
            IsEndMoving = false;
            OnFinishedEvent = null;
        }
    }

    [SerializeField] private Transform m_target;
    [SerializeField] private Vector3[] m_points = new Vector3[0];
    [SerializeField] private float m_duration = 1f;

    private Options m_options = new Options();
    private Vector3 m_start;
    private Vector3 m_end;
    private Vector3[] m_curve = new Vector3[0];

    public float Duration { get { return m_duration; } set { m_duration = value; } }
    public Vector3[] Points { get { return m_points; } set { m_points = value; } }
    // The path moves its own object when no target is assigned.
    public Transform Target { get { return m_target != null ? m_target : transform; } set { m_target = value; } }

    /// <summary>
    /// Stores the options and places Target on the first point.
    /// </summary>
    public void reset_to_beginning(Options options)
    {
        StopAllCoroutines();
        m_options.copy(options);

        Vector3 origin = transform.position;
        m_start = (m_points.Length > 0) ? origin + m_points[0] : origin;
        m_end = (m_points.Length > 0) ? origin + m_points[m_points.Length - 1] : origin;
        get_position(m_options.Start, ref m_start);
        get_position(m_options.End, ref m_end);

        build_curve();
        Target.position = evaluate(0f);
    }

    /// <summary>
    /// Flies Target from the first to the last point, then calls the options' OnFinishedEvent.
    /// </summary>
    public void play(Options options)
    {
        reset_to_beginning(options);
        StartCoroutine(play_coroutine());
    }

    private IEnumerator play_coroutine()
    {
        float time = 0f;
        while (time < m_duration)
        {
            yield return null;
            time += Time.deltaTime;

            if (m_options.IsEndMoving && get_position(m_options.End, ref m_end))
            {
                build_curve();
            }
            Target.position = evaluate(m_duration > 0f ? Mathf.Clamp01(time / m_duration) : 1f);
        }
        Target.position = evaluate(1f);

        // Cleared before the call, so a listener that plays the path again keeps its own handler.
        Action on_finished = m_options.OnFinishedEvent;
        m_options.OnFinishedEvent = null;
        if (on_finished != null)
        {
            on_finished();
        }
    }

    private static bool get_position(object target, ref Vector3 position)
    {
        Transform target_transform = target as Transform;
        if (target_transform != null)
        {
            position = target_transform.position;
            return true;
        }
        if (target is Vector3)
        {
            position = (Vector3)target;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Authored points in world space, each shifted by the start and end offsets blended by its
    /// place along the list, e.g. the middle of three points moves by half of each.
    /// </summary>
    private void build_curve()
    {
        int count = m_points.Length;
        if (count < 2)
        {
            m_curve = new Vector3[] { m_start, m_end };
            return;
        }
        if (m_curve.Length != count)
        {
            m_curve = new Vector3[count];
        }

        Vector3 origin = transform.position;
        Vector3 start_offset = m_start - (origin + m_points[0]);
        Vector3 end_offset = m_end - (origin + m_points[count - 1]);
        for (int i = 0; i < count; ++i)
        {
            float t = (float)i / (count - 1);
            m_curve[i] = origin + m_points[i] + Vector3.Lerp(start_offset, end_offset, t);
        }
    }

    /// <summary>
    /// De Casteljau: repeated lerps between neighbouring points until one is left.
    /// </summary>
    private Vector3 evaluate(float t)
    {
        Vector3[] points = (Vector3[])m_curve.Clone();
        for (int length = points.Length - 1; length > 0; --length)
        {
            for (int i = 0; i < length; ++i)
            {
                points[i] = Vector3.Lerp(points[i], points[i + 1], t);
            }
        }
        return points[0];
    }
}
