using System;
using UnityEngine;

/// <summary>
/// Shared constants and comparisons for numbers and vectors.
/// </summary>
public static class MathHelper
{
    public const double EPSILON = 0.0001;

    public static readonly Quaternion QUATERNION_IDENTITY = Quaternion.identity;
    public static readonly Vector3 VECTOR3_ZERO = Vector3.zero;
    public static readonly Vector3 VECTOR3_ONE = Vector3.one;

    /// <summary>
    /// True when a and b differ by no more than the tolerance.
    /// </summary>
    public static bool approximately(double a, double b, double tolerance = EPSILON)
    {
        return Math.Abs(a - b) <= tolerance;
    }

    public static bool approximately(Vector3 a, Vector3 b, double tolerance = EPSILON)
    {
        return approximately(a.x, b.x, tolerance) && approximately(a.y, b.y, tolerance) && approximately(a.z, b.z, tolerance);
    }

    /// <summary>
    /// True when the value lies strictly between the bounds, given in either order.
    /// </summary>
    public static bool within(this double value, double bound1, double bound2)
    {
        return value > Math.Min(bound1, bound2) && value < Math.Max(bound1, bound2);
    }

    /// <summary>
    /// True when the value lies between the bounds or on one of them.
    /// </summary>
    public static bool within_inclusive(double value, double bound1, double bound2)
    {
        return value >= Math.Min(bound1, bound2) && value <= Math.Max(bound1, bound2);
    }
}
