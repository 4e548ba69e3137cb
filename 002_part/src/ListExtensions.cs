/*
 * List and collection extensions that treat null or empty sources softly by returning false, -1 or
 * default instead of throwing. The random helpers use UnityEngine.Random, and they use
 * is_null_or_empty and is_index_valid for their range checks. Sorting is passed on to
 * SortingHelper.
 */
using System.Collections.Generic;
using System.Linq;

public static class ListExtensions
{
    /// <summary>
    /// Returns true only when the item was added: null is refused unless is_null_allowed, and an
    /// item already present by Contains equality is not added again.
    /// </summary>
    public static bool add_unique<T>(this IList<T> source, T item, bool is_null_allowed = false)
    {
        if (source == null)
        {
            return false;
        }

        if (item == null && !is_null_allowed)
        {
            return false;
        }
        else if (!source.Contains(item))
        {
            source.Add(item);
            return true;
        }

        return false;
    }

    /// <summary>
    /// A null or empty list gives default, since get_random_index returns -1 and that fails
    /// is_index_valid.
    /// </summary>
    public static T get_random_entry<T>(this IList<T> source)
    {
        if (source == null)
        {
            return default;
        }

        var random_index = source.get_random_index();

        if (source.is_index_valid(random_index))
        {
            return source[random_index];
        }

        return default;
    }

    /// <summary>
    /// UnityEngine.Random.Range with ints excludes the upper bound, so the index is from 0 to Count
    /// - 1.
    /// </summary>
    public static int get_random_index<T>(this IList<T> source)
    {
        // NOTE: This will return -1 if the source is null or empty, which is what we want.
        if (!source.is_null_or_empty())
        {
            return UnityEngine.Random.Range(0, source.Count);
        }

        return -1;
    }

    /// <summary>
    /// Fisher–Yates shuffle in place: walks n down from the end and swaps slot n with a random slot
    /// from 0 to n.
    /// </summary>
    public static void shuffle<T>(this IList<T> source)
    {
        if (source == null)
        {
            return;
        }

        var n = source.Count;
        while (n > 1)
        {
            n--;
            // n + 1 as the exclusive bound lets k equal n, so an element can stay where it is.
            var k = UnityEngine.Random.Range(0, n + 1);
            var value = source[k];
            source[k] = source[n];
            source[n] = value;
        }
    }

    /// <summary>
    /// Returns default for a null or empty list, which looks the same as a stored default value.
    /// </summary>
    public static T first<T>(this IList<T> source)
    {
        if (!source.is_null_or_empty())
        {
            T first = source[0];

            return first;
        }

        return default;
    }

    public static T last<T>(this IList<T> source)
    {
        if (!source.is_null_or_empty())
        {
            var last_index = source.Count - 1;
            T last = source[last_index];

            return last;
        }

        return default;
    }

    /// <summary>
    /// Removes and returns the last element; a null or empty list gives default and is left
    /// unchanged.
    /// </summary>
    public static T pop<T>(this IList<T> source)
    {
        if (!source.is_null_or_empty())
        {
            var last_index = source.Count - 1;
            T last = source[last_index];
            source.RemoveAt(last_index);

            return last;
        }

        return default;
    }

    /// <summary>
    /// Covers lists, arrays and dictionaries alike.
    /// </summary>
    public static bool is_null_or_empty<T>(this ICollection<T> source)
    {
        return (source == null || source.Count == 0);
    }

    /// <summary>
    /// Sorts in place through SortingHelper.
    /// </summary>
    public static void sort<T>(this IList<T> source, SortType sort_type, bool is_ascending = true) where T : ISortable
    {
        SortingHelper.sort(source, sort_type, is_ascending);
    }

    /// <summary>
    /// A null list has no valid index.
    /// </summary>
    public static bool is_index_valid<T>(this IList<T> source, int index)
    {
        return (source == null ? false : (index >= 0 && index < source.Count));
    }

    /// <summary>
    /// Returns the element at index, or default when the list is null or the index is out of range.
    /// </summary>
    public static T value_or_default<T>(this IList<T> source, int index)
    {
        if (source.is_index_valid(index))
        {
            return source[index];
        }

        return default;
    }

    /// <summary>
    /// Checks one index per dimension; for a 3×4 array, (2, 3) is valid, (3, 0) is out of range,
    /// and a single index fails because the count must equal Rank.
    /// </summary>
    public static bool is_index_valid_multi_dimensional(this System.Array arr, params int[] indexes)
    {
        if (arr == null || indexes == null || indexes.Length == 0 || arr.Rank != indexes.Length)
        {
            return false;
        }

        for (int i = 0; i < indexes.Length; i++)
        {
            // GetLength(i) is the size of dimension i, so each index must be from 0 to that size
            // minus 1.
            if (indexes[i] < 0 || indexes[i] >= arr.GetLength(i))
            {
                return false;
            }
        }

        return true;
    }
}
