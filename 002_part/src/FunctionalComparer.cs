/*
 * Adapts a two-argument delegate to IComparer<T> so a lambda can be passed where a comparer is
 * needed; a null delegate is rejected with ArgumentNullException.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class FunctionalComparer<T> : IComparer<T>
{
    private Func<T, T, int> m_comparer;

    public FunctionalComparer(Func<T, T, int> comparer)
    {
        if (comparer == null)
        {
            throw new ArgumentNullException();
        }

        m_comparer = comparer;
    }

    public int Compare(T x, T y)
    {
        return m_comparer(x, y);
    }

    public static IComparer<T> Create(Func<T, T, int> comparer)
    {
        return new FunctionalComparer<T>(comparer);
    }
}
