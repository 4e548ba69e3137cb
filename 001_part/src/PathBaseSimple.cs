/*
 * Moves a position along a list of points over a fixed duration, using straight segments timed per
 * point, straight segments timed by distance, or a curve smoothed through segment midpoints.
 * Callers give points through init or set_points, then advance a shared clock with update each
 * step. update clamps elapsed time over duration into RawT, reverses it on a ping-pong return leg,
 * evaluates the position, and then applies the wrap mode. check_for_complete changes the clock and
 * ping flag only after the result is computed, so a wrap shows on the next update.
 */
using UnityEngine;
using System.Collections.Generic;

public class PathBaseSimple
{
    /// <summary>
    /// Quadratic Bezier where control is the middle point: t = 0 gives start, t = 1 gives end, and
    /// the curve bends toward control without passing through it.
    /// </summary>
    private Vector3 bezier_interpolate(Vector3 start, Vector3 end, Vector3 control, float t)
    {
        float inv_t = 1.0f - t;
        return inv_t * inv_t * start + 2.0f * inv_t * t * control + t * t * end;
    }

    public List<Vector3> Points { get; set; }
    public float RawT { get; private set; }
    public bool IsComplete { get; private set; }

    /// <summary>
    /// Total polyline length, cached by set_points and read only by the distance-uniform mode.
    /// </summary>
    private float m_distance;
    private float m_current_time;
    /// <summary>
    /// True while a PingPong path runs back from the end, which makes update use 1 - RawT.
    /// </summary>
    private bool m_is_pinging;

    private PathType m_path_type = PathType.Linear;
    private WrapMode m_wrap_mode = WrapMode.Once;
    private float m_duration = 1.0f;

    /// <summary>
    /// Points stays null until init or set_points, so evaluate returns Vector3.zero before then.
    /// </summary>
    public PathBaseSimple(PathType path_type, WrapMode wrap_mode = WrapMode.Once)
    {
        this.m_path_type = path_type;
        this.m_wrap_mode = wrap_mode;
    }
    /// <summary>
    /// Resets the clock but not m_is_pinging.
    /// </summary>
    public Vector3 init(List<Vector3> points, float duration, PathType path_type, WrapMode wrap_mode = WrapMode.Once)
    {
        this.m_path_type = path_type;
        this.m_wrap_mode = wrap_mode;
        this.m_current_time = 0.0f;
        return set_points(points, duration);
    }

    public Vector3 set_points(List<Vector3> points, float duration)
    {
        this.m_duration = duration;
        // The list reference is stored, so later edits to it reach evaluate, but m_distance keeps
        // the old length.
        this.Points = points;
        m_distance = 0;
        for (int index = 0; index < points.Count - 1; index++)
        {
            m_distance += Vector3.Distance(points[index], points[index + 1]);
        }
        // Advancing by zero returns the position at the current clock without moving it.
        return update(0);
    }

    public Vector3 set_time(float time)
    {
        m_current_time = time;
        return update(0);
    }

    /// <summary>
    /// Only the clock and the returned point change here; RawT, IsComplete and the ping direction
    /// keep their values until the next update.
    /// </summary>
    public Vector3 reset_to_beginning()
    {
        m_current_time = 0;
        return evaluate(0);
    }

    public Vector3 update(float delta_time)
    {
        m_current_time += delta_time;
        // Example: duration 2 and clock 0.5 give 0.25, or 0.75 on a return leg.
        RawT = Mathf.Clamp01(m_current_time / m_duration);
        if (m_is_pinging)
        {
            RawT = 1 - RawT;
        }
        Vector3 result = evaluate(RawT);
        check_for_complete();
        return result;
    }

    private Vector3 evaluate(float raw_t)
    {
        if (Points == null || Points.Count == 0)
        {
            return Vector3.zero;
        }

        Vector3 eval_result = Vector3.zero;

        if (m_path_type == PathType.Bezier)
        {
            eval_result = evaluate_bezier(raw_t);
        }
        else if (m_path_type == PathType.Linear)
        {
            eval_result = evaluate_linear(raw_t);
        }
        else if (m_path_type == PathType.LinearUniform)
        {
            eval_result = evaluate_linear_uniform(raw_t);
        }
        else
        {
            // Any other PathType stays fixed at the first point.
            eval_result = Points[0];
        }

        return eval_result;
    }

    private Vector3 evaluate_linear(float raw_t)
    {
        if (Points.Count == 1)
        {
            return Points[0];
        }
        // Example with 3 points: 0.75 becomes 1.5, so the segment is 1 at t 0.5. A value of 1
        // clamps to the last segment with t 1, which gives the final point.
        raw_t *= (Points.Count - 1);
        int index = Mathf.Clamp(Mathf.FloorToInt(raw_t), 0, Points.Count - 2);
        float t = raw_t - index;
        Vector3 start = Points[index];
        Vector3 end = Points[index + 1];
        return Vector3.Lerp(start, end, t);
    }

    private Vector3 evaluate_linear_uniform(float raw_t)
    {
        if (m_distance == 0)
        {
            return Points[0];
        }

        // Example: segments of 2 and 6 (total 8) with raw_t 0.5 give 4 units. That passes the
        // first segment, then returns 2 units along the second.
        float point_t = raw_t * m_distance;
        float c_distance = 0;
        for (int index = 0; index < Points.Count - 1; index++)
        {
            Vector3 start = Points[index];
            Vector3 end = Points[index + 1];
            float c_dis = Vector3.Distance(start, end);
            if (point_t <= c_distance + c_dis)
            {
                return start + (end - start).normalized * (point_t - c_distance);
            }
            c_distance += c_dis;
        }
        return Points.last();
    }

    private Vector3 evaluate_bezier(float raw_t)
    {
        if (Points.Count == 1)
        {
            return Points[0];
        }
        // There are Count pieces. The first and last are half segments, and each middle piece
        // curves from one midpoint to the next around its point. With 3 points, 0.5 becomes 1.5,
        // so the piece runs around point 1 at t 0.5. A value of 1 clamps to the last piece at t 1,
        // which gives the final point.
        raw_t *= Points.Count;
        int start_index = Mathf.Clamp(Mathf.FloorToInt(raw_t), 0, Points.Count - 1);
        float lerp_t = raw_t - start_index;

        Vector3 c1 = Vector3.zero;
        Vector3 end = Vector3.zero;

        if (start_index == 0)
        {
            c1 = Points[0];
            end = (Points[1] + Points[0]) * 0.5f;
            return Vector3.Lerp(c1, end, lerp_t);
        }
        else if (start_index == Points.Count - 1)
        {
            int lastIndex = Points.Count - 1;
            c1 = (Points[lastIndex - 1] + Points[lastIndex]) * 0.5f;
            end = Points[lastIndex];
            return Vector3.Lerp(c1, end, lerp_t);
        }

        c1 = (Points[start_index - 1] + Points[start_index]) * 0.5f;
        end = (Points[start_index + 1] + Points[start_index]) * 0.5f;
        Vector3 controlPoint = Points[start_index];
        return bezier_interpolate(c1, end, controlPoint, lerp_t);
    }

    private void check_for_complete()
    {
        // Recomputed on every update. Loop and PingPong only report complete when there are no
        // points.
        IsComplete = false;

        if (Points == null || Points.Count == 0)
        {
            IsComplete = true;
            return;
        }

        if (m_wrap_mode == WrapMode.Once || m_wrap_mode == WrapMode.ClampForever)
        {
            // The clock is not reset, so later updates keep RawT clamped at 1.
            if (m_current_time >= m_duration)
            {
                IsComplete = true;
                evaluate(1);
                return;
            }
        }
        else if (m_wrap_mode == WrapMode.Default || m_wrap_mode == WrapMode.ClampForever)
        {
            if (m_current_time >= m_duration)
            {
                IsComplete = true;
                evaluate(0);
                return;
            }
        }
        else if (m_wrap_mode == WrapMode.PingPong)
        {
            if (m_current_time >= m_duration)
            {
                // Each pass end turns direction and carries the overshoot into the next pass.
                m_is_pinging = !m_is_pinging;
                m_current_time -= m_duration;

                evaluate(1);
            }
            else if (m_current_time <= 0)
            {
                m_is_pinging = false;
                evaluate(0);
            }
            return;
        }
        else if (m_wrap_mode == WrapMode.Loop)
        {
            if (m_current_time >= m_duration)
            {
                // Overshoot is dropped, so each loop restarts exactly at the first point.
                m_current_time = 0;
                evaluate(1);
            }
            return;
        }
    }
}
