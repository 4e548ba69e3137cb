/*
 * Generic list helpers. add_unique appends an item only when the list does not already hold it.
 * The max_element and min_element extensions scan a list once, skip any item the filter rejects,
 * and return the item whose selector value is largest or smallest.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using LitJson;

public static class ListHelper
{
    /// <summary>
    /// Returns true only when the item was actually added. A null list, a null item without
    /// is_null_allowed, or an item already present by Contains equality all return false and leave
    /// the list unchanged.
    /// </summary>
    public static bool add_unique<T>(IList<T> source, T item, bool is_null_allowed = false)
    {
        if (source == null || (item == null && !is_null_allowed))
            return false;
        if (!source.Contains(item))
        {
            source.Add(item);
            return true;
        }
        return false;
    }

    public static T max_element<T, U>(this IList<T> source, Func<T, U> selector, Func<T, bool> filter = null) where U : struct, IComparable
    {
        T max_element = default(T);
        // This is nullable so that the first item passing the filter always becomes the current
        // best. If nothing passes or the list is empty, default(T) is returned. Ties keep the
        // earliest item, because only a strictly greater value replaces it.
        U? max_element_value = null;

        for (int index_element = 0; index_element < source.Count; index_element++)
        {
            if (filter != null && !filter(source[index_element]))
                continue;
            U element_value = selector(source[index_element]);
            if (max_element_value == null || element_value.CompareTo(max_element_value.Value) > 0)
            {
                max_element_value = element_value;
                max_element = source[index_element];
            }
        }
        return max_element;
    }

    public static T min_element<T, U>(this IList<T> source, Func<T, U> selector, Func<T, bool> filter = null) where U : struct, IComparable
    {
        T min_element = default(T);
        U? min_element_value = null;

        for (int index_element = 0; index_element < source.Count; index_element++)
        {
            if (filter != null && !filter(source[index_element]))
                continue;
            U element_value = selector(source[index_element]);
            if (min_element_value == null || element_value.CompareTo(min_element_value) < 0)
            {
                min_element_value = element_value;
                min_element = source[index_element];
            }
        }
        return min_element;
    }
}
