/*
 * Counts passed and failed checks in static totals. A false value or a throwing action counts as
 * failed and throws UnitTestException, so the caller stops at its first failed check.
 */
using System;

public class Unit
{
    public static int NumPassed { get; private set; }
    public static int NumFailed { get; private set; }

    public static void clear()
    {
        NumPassed = NumFailed = 0;
    }

    public static void test(bool value)
    {
        if (value)
        {
            ++NumPassed;
            return;
        }

        ++NumFailed;
        throw new UnitTestException();
    }

    public static void test(Action action)
    {
        try
        {
            action();
            ++NumPassed;
        }
        catch (Exception)
        {
            ++NumFailed;
            throw new UnitTestException();
        }
    }
}
