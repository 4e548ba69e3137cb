/*
 * Collects static numeric helpers: integer wrapping, double min, max and clamp, a biased random
 * lerp, angle conversion, rounding to integer multiples, and extension methods for orienting
 * transforms and for rotating and reflecting 2D vectors.
 */
using System;
using UnityEngine;

public static class MathHelperTycoon
{
    public const double DOUBLE_EPSILON = 0.0000001;
    public const double SECONDS_PER_MINUTE = 60;
    public const double SECONDS_PER_HOUR = 3600;

    public static int wrap(int value, int min, int max)
    {
        // Wraps into the inclusive range min..max; values below min are first raised by whole
        // ranges so % works on a non-negative number. wrap(-1, 0, 9) gives 9, and wrap(12, 0, 9)
        // gives 2.
        int range = max - min + 1;

        if (value < min)
            value += range * ((min - value) / range + 1);

        return min + (value - min) % range;
    }

    public static double min(double a, double b)
    {
        return a < b ? a : b;
    }

    public static double max(double a, double b)
    {
        return a > b ? a : b;
    }

    public static double clamp(double value, double min, double max)
    {
        if (value < min)
            return min;

        if (value > max)
            return max;

        return value;
    }

    public static float random_biased_lerp(float from, float to, float power)
    {
        // Random.value lies in [0, 1], and a power above 1 shrinks it, so results lean toward the
        // to value: power 2 with a roll of 0.5 gives t = 0.75.
        return Mathf.Lerp(from, to, 1f - Mathf.Pow(UnityEngine.Random.value, power));
    }

#region angles

    // Converts given angle in range [0, 360] degrees to range [-180, 180]
    public static float convert_360_degrees_to_180_degrees(float in_angle)
    {
        float wrapAngle = in_angle % 360f;
        // 270 gives -90 and 180 gives -180; % keeps the sign of a negative input, so -90 stays
        // -90.
        return wrapAngle < 180 ? wrapAngle : wrapAngle - 360;
    }

#endregion

#region float math

    public static double round_to_multiple(double value, int multiple)
    {
        if (multiple == 0)
            return value;

        multiple = Math.Abs(multiple);

        double up = ceil_to_multiple(value, multiple);
        double down = floor_to_multiple(value, multiple);

        double up_diff = up - value;
        double down_diff = value - down;

        // Ties go to the higher multiple: 5 with multiple 10 gives 10.
        return up_diff <= down_diff ? up : down;
    }

    public static double ceil_to_multiple(double value, int multiple)
    {
        double ret = Math.Ceiling(value);

        if (multiple == 0)
            return ret;

        multiple = Mathf.Abs(multiple);

        if (ret == multiple)
            return ret;

        if (ret % multiple == 0)
            return ret;

        // For 12.3 with multiple 5, the ceiling is 13, which is not a multiple, so floor(13 / 5) +
        // 1 = 3 gives 15; -3.5 gives ceiling -3 and result 0.
        return (Math.Floor(ret / multiple) + 1) * multiple;
    }

    public static double floor_to_multiple(double value, int multiple)
    {
        double ret = Math.Floor(value);

        if (multiple == 0)
            return ret;

        multiple = Mathf.Abs(multiple);

        if (ret == multiple)
            return ret;

        if (ret % multiple == 0)
            return ret;

        // For 12.3 with multiple 5, the floor is 12 and the result is 10; -3.5 gives -4, then
        // floor(-0.8) * 5 = -5.
        return Math.Floor(ret / multiple) * multiple;
    }

#endregion

#region transform extensions

    public static void face_direction(this Transform transform, Vector2 direction)
    {
        Quaternion new_rotation = Quaternion.identity;
        // Turns the transform so its local +x points along direction.
        new_rotation.SetFromToRotation(Vector3.right, direction);
        transform.localRotation = new_rotation;
    }

#endregion

#region vector extensions

    public static Vector2 rotate(this Vector2 vector, float radians)
    {
        float cos = Mathf.Cos(radians);
    	float sin = Mathf.Sin(radians);
    	// new_x is held aside so the y line still reads the original x; positive radians turn
    	// counterclockwise.
    	float new_x = vector.x * cos - vector.y * sin;
    	vector.y = vector.x * sin + vector.y * cos;
    	vector.x = new_x;
        return vector;
    }

    public static Vector2 reflect(this Vector2 vector, Vector2 surface_normal)
    {
        surface_normal.Normalize();
        return vector - 2 * Vector2.Dot(vector, surface_normal) * surface_normal;
    }

    public static Vector2 nearest_axis(this Vector2 vector)
    {
        // On equal magnitudes y is kept and x is zeroed; a zero vector stays zero after
        // normalizing.
        if (Mathf.Abs(vector.x) > Math.Abs(vector.y))
            vector.y = 0;
        else
            vector.x = 0;

        return vector.normalized;
    }

#endregion
}
