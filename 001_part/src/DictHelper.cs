/*
 * Extension methods that read typed values out of a non-generic IDictionary, plus helpers that
 * build a value-to-key copy of a generic Dictionary. Each try_get method first sets its out value
 * to a fallback. It returns false on a null dictionary, a missing key or a failed conversion, and
 * returns true only when it produced a value.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public static class DictHelper
{
    public static bool contains_all_keys(this IDictionary dict, params string[] keys)
    {
        if (dict == null)
        {
            return false;
        }

        // An empty list of keys counts as success, but only when the dictionary is not null.
        if (keys == null || keys.Length == 0)
        {
            return true;
        }

        for (int i = 0; i < keys.Length; ++i)
        {
            if (!dict.Contains(keys[i]))
            {
                return false;
            }
        }
        return true;
    }

    public static bool try_get_bool(this IDictionary dict, string key, out bool value, bool show_errors = false)
    {
        value = false;
        if (dict == null)
        {
            return false;
        }

        if (!dict.Contains(key))
        {
            if (show_errors)
            {
            }
            return false;
        }

        try
        {
            // Convert.ToBoolean accepts bools, numbers (non-zero is true) and the strings "True"
            // and "False" in any case; a string such as "1" throws, so the method returns false.
            value = Convert.ToBoolean(dict[key]);
        }
        catch (Exception)
        {
            if (show_errors)
            {
            }
            return false;
        }
        return true;
    }

    /// <summary>
    /// Reads the entry as an int and accepts it only if the enum defines that number; on any
    /// failure, value keeps default_value.
    /// </summary>
    public static bool try_get_enum<T>(this IDictionary dict, string key, out T value, T default_value, bool show_errors = false)
        where T : struct, IConvertible
    {
        value = default_value;
        if (dict == null)
        {
            return false;
        }

        Type enum_type = typeof(T);
        if (!enum_type.IsEnum)
        {
            return false;
        }

        int enum_index;
        if (!try_get_int(dict, key, out enum_index, show_errors))
        {
            return false;
        }

        // For example, a stored 2.0 converts to 2 and is accepted only if some member of T has the
        // value 2.
        if (Enum.IsDefined(enum_type, enum_index))
        {
            value = (T)(object)enum_index;
            return true;
        }

        if (show_errors)
        {
        }
        return false;
    }

    /// <summary>
    /// Matches the stored value by name through lookup, so the entry must already be a string
    /// because try_get_object does not convert. On failure, value is default(T), not a default
    /// chosen by the caller.
    /// </summary>
    public static bool try_get_enum<T>(this IDictionary dict, string key, Dictionary<string, T> lookup, out T value, bool show_errors = false)
        where T : struct, IConvertible
    {
        value = default(T);
        if (dict == null)
        {
            return false;
        }

        Type enum_type = typeof(T);
        if (!enum_type.IsEnum)
        {
            return false;
        }

        if (lookup == null)
        {
            return false;
        }

        string enum_name;
        if (!try_get_object(dict, key, out enum_name, show_errors))
        {
            return false;
        }

        if (!lookup.TryGetValue(enum_name, out value))
        {
            return false;
        }
        return true;
    }

    public static bool try_get_int(this IDictionary dict, string key, out int value, bool show_errors = false)
    {
        value = 0;
        if (dict == null)
        {
            return false;
        }

        if (!dict.Contains(key))
        {
            if (show_errors)
            {
            }
            return false;
        }
        try
        {
            // Convert.ToInt32 rounds ties to the nearest even number, so 2.5 gives 2 and 3.5 gives
            // 4; numbers out of range throw OverflowException, so the method returns false.
            value = Convert.ToInt32(dict[key]);
        }
        catch (Exception)
        {
            if (show_errors)
            {
            }
            return false;
        }
        return true;
    }

    public static bool try_get_double(this IDictionary dict, string key, out double value, bool show_errors = false)
    {
        value = 0d;
        if (dict == null)
        {
            return false;
        }

        if (!dict.Contains(key))
        {
            if (show_errors)
            {
            }
            return false;
        }
        try
        {
            value = Convert.ToDouble(dict[key]);
        }
        catch (Exception)
        {
            if (show_errors)
            {
            }
            return false;
        }
        return true;
    }

    public static bool try_get_string(this IDictionary dict, string key, out string value, bool show_errors = false)
    {
        value = string.Empty;
        if (dict == null)
        {
            return false;
        }

        if (!dict.Contains(key))
        {
            if (show_errors)
            {
            }
            return false;
        }

        try
        {
            value = Convert.ToString(dict[key]);
            // The text is trimmed, so "  abc " yields "abc".
            value = value.Trim();
        }
        catch (Exception)
        {
            if (show_errors)
            {
            }
            return false;
        }
        return true;
    }

    public static bool try_get_object<T>(this IDictionary dict, string key, out T value, bool show_errors = false)
        where T : class
    {
        value = null;
        if (dict == null)
        {
            return false;
        }

        if (!dict.Contains(key))
        {
            if (show_errors)
            {
            }
            return false;
        }
        // A null entry and an entry of another type both give null here, so both return false.
        value = dict[key] as T;
        if (value == null)
        {
            if (show_errors)
            {
            }
            return false;
        }
        return true;
    }

    /// <summary>
    /// Builds a new dictionary with keys and values swapped; if two keys share a value, Add throws
    /// ArgumentException.
    /// </summary>
    public static Dictionary<T2, T1> transpose<T1, T2>(this Dictionary<T1, T2> dict)
    {
        Dictionary<T2, T1> new_dict = new Dictionary<T2, T1>();
        transpose_from(new_dict, dict);
        return new_dict;
    }

    /// <summary>
    /// Adds every pair of target into dict in reverse, so { "a": 1 } maps 1 to "a"; it throws if
    /// dict already has one of those values as a key.
    /// </summary>
    public static void transpose_from<T1, T2>(this Dictionary<T2, T1> dict, Dictionary<T1, T2> target)
    {
        if (target == null)
        {
            return;
        }

        if (dict == null)
        {
            dict = new Dictionary<T2, T1>(target.Count);
        }

        foreach (KeyValuePair<T1, T2> pair in target)
        {
            dict.Add(pair.Value, pair.Key);
        }
    }
}
