using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;

#if UNITY_EDITOR
using UnityEditor;
using System.IO;

#endif

/// <summary>
/// Contains general purpose extensions and helpers used throughout the game
/// </summary>
public static class GameHelperTycoon
{  
    public static readonly System.DateTime DEFAULT_DATE = default(System.DateTime);
    public static readonly System.TimeSpan DEFAULT_TIME_SPAN = default(System.TimeSpan);
    private static readonly CultureInfo CULTURE = new CultureInfo("en-US");
    /// <summary>
    /// Returns a string with the value appended to the source string. If <paramref name="ignore_invalid"/>
    /// is true, nothing is appended if the value is "Invalid". If source ends with value, nothing is appended
    /// </summary>
    /// <param name="source">The base string</param>
    /// <param name="value">The value to append</param>
    /// <param name="ignore_invalid">If true, the default value is returned if value is Invalid</param>
    /// <returns>source + value</returns>
    public static string append(this string source, string value, bool ignore_invalid = true)
    {
        if (source == null) return value;
        if (ignore_invalid && value == "Invalid") return source;
        if (source.EndsWith(value)) return source;
        return source + value;
    }

    /// <summary>
    /// Applies any changes made to a singleton instance to the singleton prefab. Only valid in the editor.
    /// </summary>
    /// <typeparam name="T">The type of singleton to apply</typeparam>
    /// <param name="singleton">The singleton instance to apply</param>
    public static void apply_changes_to_prefab<T>(MonoBehaviourSingletonTycoon<T> singleton) where T : MonoBehaviour
    {
#if UNITY_EDITOR
        if (singleton == null || !singleton) return;

        string prefab_path = StringDefinitions.PATH_SINGLETONS + singleton.name + ".prefab";
        GameObject prefab = AssetDatabase.LoadAssetAtPath(prefab_path, typeof(GameObject)) as GameObject;

        if (prefab == null) return;
        PrefabUtility.ReplacePrefab(singleton.gameObject, prefab, ReplacePrefabOptions.ReplaceNameBased);
#endif
    }

    /// <summary>
    /// Consolidates a list of currency amounts such that they each have only one of each type of currency 
    /// and all similar currency amounts are combined into one value.
    /// <remarks>
    /// eg if a list had a duplicate of "1 Common Bomb Kit", this function would turn
    /// the list into "2 Common Bomb Kits"
    /// This will also delete any amounts in the list that are null.
    /// </remarks>
    /// </summary>
    /// <param name="data">The data set to consolidate</param>
    public static void consolidate(this List<PlayerResourceDelta> data)
    {

        //Consolidate duplicates
        int count = data.Count;
        for (int x = 0; x < count; x++)
        {
            PlayerResourceDelta primary = data[x];
            if (primary == null) continue;
            for (int y = x + 1; y < count; y++)
            {
                PlayerResourceDelta secondary = data[y];
                if (secondary == null) continue;
                if (secondary.PlayerResourceType == primary.PlayerResourceType)
                {
                    primary += secondary;
                    data[x] = primary;
                    data[y] = null;
                }
            }
        }

        //Delete null elements
        data.RemoveAll(x => x == null);
    }

    /// <summary>
    /// Returns true if the specified list contains an element
    /// </summary>
    /// <param name="list">The list to search</param>
    /// <param name="value">The element to search for</param>
    /// <returns>True, if the list contains the value, false if not</returns>
    public static bool contains(this IList list, object value)
    {
        int length = list.Count;
        for (int i = 0; i < length; i++)
            if (object.Equals(list[i], value))
                return true;
        return false;
    }

    /// <summary>
    /// Returns true if the source string contains all the given strings, false otherwise
    /// </summary>
    /// <param name="s">The string to search</param>
    /// <param name="values">An array of strings that should all be found in s</param>
    /// <returns>true if the string contains all the values, false otherwise</returns>
    public static bool contains_all(this string s, string[] values)
    {
        if (string.IsNullOrEmpty(s) || values.is_null_empty())
            return false;

        int count = values.Length;
        for (int i = 0; i < count; i++)
        {
            string value_look_for = values[i];

            //if the value we are searching for is empty, continue
            if (string.IsNullOrEmpty(value_look_for)) continue;

            //if current value is not in the source string, we return false
            if (!s.Contains(value_look_for)) return false;
        }

        return true;
    }

    /// <summary>
    /// Returns true if the source string contains any of the given strings, false otherwise
    /// </summary>
    /// <param name="s">The string to search</param>
    /// <param name="values">An array of strings that should contain at least one of to be true </param>
    /// <returns>true if the string contains any of the values, false otherwise</returns>
    public static bool contains_any(this string s, string[] values)
    {
        if (string.IsNullOrEmpty(s) || values.is_null_empty())
            return false;

        int count = values.Length;
        for (int i = 0; i < count; i++)
        {
            string value_look_for = values[i];

            //if the value we are searching for is empty, continue
            if (string.IsNullOrEmpty(value_look_for)) continue;

            //if current value is in the source string, we return true
            if (s.Contains(value_look_for)) return true;
        }

        return false;
    }

    /// <summary>
    /// Returns the total cumulative count of all given lists
    /// </summary>
    /// <param name="lists">The lists to count, null lists are skipped</param>
    /// <returns>The sum of the counts of all lists</returns>
    public static int count(params IList[] lists)
    {
        int count_lists = lists.Length;
        int count = 0;
        for (int i = 0; i < count_lists; i++)
        {
            IList list = lists[i];
            if (list == null) continue;
            count += list.Count;
        }
        return count;
    }

    /// <summary>
    /// Dequeues an element, returning the default value if the queue is empty
    /// </summary>
    /// <typeparam name="T">The type of the queue</typeparam>
    /// <param name="source">The queue to dequeue from</param>
    /// <returns>The element at the front of the queue, or the default value if the queue is empty or null</returns>
    public static T dequeue<T>(this Queue<T> source)
    {
        if (source == null || source.Count == 0) return default(T);
        return source.Dequeue();
    }

    /// <summary>
    /// Returns true if the given array of enum values contains the given value
    /// </summary>
    /// <typeparam name="T">The type of the enum to check</typeparam>
    /// <param name="args">a collection of params</param>
    /// <param name="value">The value to search for</param>
    /// <returns>True if the value is found, false otherwise or if T is not an enum</returns>
    public static bool contains_enum<T>(this T[] args, T value) where T : struct, IConvertible
    {
        if (args == null || args.Length == 0) return false;
        Type type = typeof(T);
        if (!type.IsEnum) return false;
        int length = args.Length;
        for (int i = 0; i < length; i++)
            if (args[i].Equals(value))
                return true;
        return false;
    }

    /// <summary>
    /// Runs through a list of reward tiers and validates their weighting and fires off any warnings
    /// about how their weighting will result in strange conditions, 
    /// eg the probability of getting basic tiers here will be 0%, or the probability of getting special items here will be 99.5% etc.
    /// </summary>
    /// <param name="reward_tiers">The list to run through</param>
    public static void editor_validate(this List<RewardTierDefinition> reward_tiers)
    {
#if UNITY_EDITOR
        if (reward_tiers == null) return;
        int length = reward_tiers.Count;
        RewardTierDefinition previous_tier = null;
        for (int i = length - 1; i >= 0; i--)
        {
            RewardTierDefinition current_tier = reward_tiers[i];
            RewardTierDefinition next_tier = previous_tier;

            previous_tier = current_tier;

            if (current_tier == null)
            {
                MonoBehaviourSingleton.log_warning("find_or_create_gift: Encountered null tier");
                continue;
            }

            if (current_tier.TierWeight <= 0)
                MonoBehaviourSingleton.log_warning("find_or_create_gift: tier " + current_tier.DisplayName + " weight " + current_tier.TierWeight + " is < 0, gift selection will be affected as a result");

            if (next_tier == null)
                continue;

            if (next_tier.TierWeight > current_tier.TierWeight)
                MonoBehaviourSingleton.log_warning("find_or_create_gift: tier " + current_tier.DisplayName + " weight " + current_tier.TierWeight + " is less than previous tier " + next_tier.DisplayName + " weight " + next_tier.TierWeight + ", reordering list to ensure correct weighting");
        }

        reward_tiers.Sort();
#endif
    }

    /// <summary>
    /// Enables all objects in the given collection
    /// <example>
    /// If you have a list of objects, let them be MonoBehaviours, and are so sick of writing a foreach() call 
    /// every single time you want to enable those objects this function will come in handy for you.
    /// </example>
    /// </summary>
    /// <typeparam name="T">The type of MonoBehaviour</typeparam>
    /// <param name="source">The list fo MonoBehaviours you would like enabled</param>
    public static void enable_all<T>(this IList<T> source) where T : MonoBehaviour
    {
        if (source == null) return;
        int count = source.Count;
        for (int i = 0; i < count; i++)
        {
            T element = source[i];
            if (element != null) element.enabled = true;
        }
    }

    /// <summary>
    /// Enqueues a value into the specified queue only if the queue doesn't already 
    /// contain the given value. 
    /// </summary>
    /// <typeparam name="T">The type of queue to enqueue into</typeparam>
    /// <param name="source">The queue to search</param>
    /// <param name="item">The value to enqueue (if it doesn't already exist)</param>
    /// <param name="is_null_allowed">Whether or not a null value is being enqueued</param>
    /// <returns>True if the object is enqueued, false otherwise</returns>
    public static bool enqueue_unique<T>(this Queue<T> source, T item, bool is_null_allowed = false)
    {
        if (source == null) return false;
        if (item == null && !is_null_allowed) return false;

        //ensure there are not multiple of the same element queued
        if (!source.Contains(item))
        {
            source.Enqueue(item);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Searches an enum to see if a given list contains all possible values. 
    /// </summary>
    /// <typeparam name="T">The type of the enum to check</typeparam>
    /// <param name="list">The list to check</param>
    public static void find_missing_enums<T>(this IList<T> list) where T : struct, IConvertible
    {
        if (list == null) return;
        Type enum_type = typeof(T);
        if (!enum_type.IsEnum) return;
        foreach (T possible_value in Enum.GetValues(typeof(T)))
        {
            if (list.Contains(possible_value))
                continue;
        }
    }

    /// <summary>
    /// Gets the first instance of a parameter with the given type or null if not found
    /// </summary>
    /// <typeparam name="T">The type of parameter to get the first instance of</typeparam>
    /// <param name="args">The collection of parameters to search through</param>
    /// <returns>The first instance of a parameter with type T</returns>
    public static T get<T>(this object[] args) where T : class
    {
        if (args.is_null_empty()) return null;
        int length = args.Length;
        for (int i = 0; i < length; i++)
        {
            object[] recursive_list = args[i] as object[];
            if (recursive_list != null)
                return get<T>(recursive_list);
            T param = args[i] as T;
            if (param != null)
                return param;
        }
        return null;
    }

    /// <summary>
    /// Returns the abv_string referenced by the given lineage type or null if the 
    /// given assetbundle string argument doesn't contain a value for the given lineage type
    /// </summary>
    /// <param name="abv_array">An array of abv_strings (component parts of an abv_string_lins object)</param>
    /// <param name="lineage_type">The lineage type</param>
    /// <returns>The abv_string at the lineage type's index, or null</returns>
    public static ABVariableString get_abv_string(this ABVariableString[] abv_array, LineageType lineage_type)
    {
        if (abv_array == null) return null;
        int index = (int)lineage_type;
        return abv_array.is_index_valid(index) ? abv_array[index] : null;
    }

    /// <summary>
    /// Gets the first active element in a collection of components. 
    /// Will return null if the collection is null or empty 
    /// </summary>
    /// <typeparam name="T">The type of elements in the collection</typeparam>
    /// <param name="list">The collection of elements</param>
    /// <returns>The first active element, or null</returns>
    public static T get_active<T>(this IList<T> list) where T : Component
    {
        if (list == null) return null;
        int length = list.Count;
        for (int i = 0; i < length; i++)
        {
            T element = list[i];
            if (element.gameObject.is_active(true))
                return element;
        }
        return null;
    }

    /// <summary>
    /// Gets the transform of the first active element in a collection of Game Objects. 
    /// Will return null if collection is null or empty
    /// </summary>
    /// <param name="list">a collection of game objects</param>
    /// <returns>The transform of the first active game object, or null</returns>
    public static Transform get_active_transform(this IList<GameObject> list)
    {
        if (list.is_null_or_empty())
            return null;

        int length = list.Count;
        for (int i = 0; i < length; i++)
        {
            GameObject game_object = list[i];
            if (game_object.is_active(true))
                return game_object.transform;
        }
        return null;
    }



    /// <summary>
    /// Gets the transform of the first active element in a collection of Monobehaviours. 
    /// Will return null if collection is null or empty
    /// </summary>
    /// <param name="list">a collection of Monobehaviours</param>
    /// <returns>The transform of the first active script, or null</returns>
    public static Transform get_active_transform(this IList<MonoBehaviour> list)
    {
        MonoBehaviour script = list.get_active();
        return script == null ? null : script.transform;
    }

    /// <summary>
    /// Gets the first active element in a collection of transforms. 
    /// Will return null if the collection is null or empty 
    /// </summary>
    /// <param name="list">The collection of elements</param>
    /// <returns>The first active transform, or null</returns>
    public static Transform get_active_transform(this IList<Transform> list)
    {
        if (list == null) return null;
        int length = list.Count;
        for (int i = 0; i < length; i++)
        {
            Transform element = list[i];
            if (element.is_active(true))
                return element;
        }
        return null;
    }

    /// <summary>
    /// Returns the advisor with the given id or null if it cannot be found.
    /// </summary>
    /// <remarks>
    /// Can accept the unique id, or the simplified display name as an argument.
    /// </remarks>
    /// <param name="list">an iList of advisorBase derived objects</param>
    /// <param name="id">The id of the advisor to search for</param>
    /// <returns>The matching advisor, or null</returns>
    public static AdvisorBase get_advisor(this IList<AdvisorBase> list, string id)
    {
        if (list == null || string.IsNullOrEmpty(id)) return null;
        int length = list.Count;
        for (int i = 0; i < length; i++)
        {
            AdvisorBase advisor = list[i];
            if (advisor.UniqueID == id) return advisor;
            if (advisor.DisplayNameSimplified.ToLower() ==
                AdvisorBase.get_display_name_simplified(id).ToLower()) return advisor;
        }
        return null;
    }

    /// <summary>
    /// Iterates through an enumerable of currency amounts and returns the sum
    /// of all amounts with a currency type matching the given currenty type
    /// </summary>
    /// <param name="data">The collection of currency amounts</param>
    /// <param name="player_resource_type">The currency type to search for</param>
    /// <returns>The amounts of currency of the specified type</returns>
    public static double get_amount(this IList<PlayerResourceDelta> data, PlayerResourceType player_resource_type)
    {
        double sum = 0;
        int count = data.Count;
        for (int i = 0; i < count; i++)
            if (data[i].PlayerResourceType == player_resource_type)
                sum += data[i].Amount;
        return sum;
    }

    /// <summary>
    /// Iterates through a list of gifts, retrieving the sum of each gift's amount for the given player resource type.
    /// </summary>
    /// <param name="gifts">The list of gifts to iterate through</param>
    /// <param name="player_resource_type">The player resource to search for</param>
    /// <param name="include_vip">If true, this function will take vip mulitpliers into account when returning the amounts</param>
    /// <returns>The sum of all amounts for the given player resource</returns>
    public static double get_amount(this IList<GiftWithPurchase> gifts, PlayerResourceType player_resource_type,
        bool include_vip = true)
    {
        if (gifts == null) return 0;
        double amount = 0;
        int count = gifts.Count;
        for (int i = 0; i < count; i++)
            if (gifts[i] != null)
                amount += (int)gifts[i].get_amount(player_resource_type, include_vip);
        return amount;
    }

    /// <summary>
    /// Gets the first bool parameter in the array
    /// </summary>
    /// <param name="args">The paramaters to search through</param>
    /// <param name="offset">Which bool instance, starting at 0, to return; -1 returns the first</param>
    /// <param name="default_value">The value returned if no matching bool is found</param>
    /// <returns>The bool found, or default_value</returns>
    public static bool get_bool(this object[] args, int offset = 0, bool default_value = false)
    {
        if (args.is_null_empty()) return default_value;
        int index = 0;
        int length = args.Length;
        for (int i = 0; i < length; i++)
        {
            object arg = args[i];
            if (arg == null) continue;
            if (arg is object[]) return get_bool(arg as object[], offset, default_value);
            if (!(arg is bool)) continue;
            if (index++ != offset && offset != -1) continue;
            return (bool)arg;
        }
        return default_value;
    }

    /// <summary>
    /// Returns the DateTime representation of abv_string whether it is expressed 
    /// as a UTC or local DateTime. DEFAULT_DATE if conversion fails.
    /// </summary>
    /// <param name="abv_string">The string to convert to DateTime</param>
    /// <returns>The parsed date, or DEFAULT_DATE</returns>
    public static DateTime get_date(this ABVariableString abv_string)
    {
        return abv_string == null ? DEFAULT_DATE : get_date(abv_string.Value);
    }

    /// <summary>
    /// Returns the DateTime representation of date_string whether it is expressed 
    /// as a UTC or local DateTime. DEFAULT_DATE if conversion fails.
    /// </summary>
    /// <param name="date_string">The string to convert to DateTime</param>
    /// <returns>The parsed date, or DEFAULT_DATE</returns>
    public static DateTime get_date(string date_string)
    {
        DateTime result = DEFAULT_DATE;
        if (string.IsNullOrEmpty(date_string))
            return result;

        try
        {
            result = Convert.ToDateTime(date_string, CULTURE);
        }
        catch (Exception)
        {
            result = DEFAULT_DATE;
        }

        return result;
    }

    /// <summary>
    /// Returns the double value of the given ABVariableString[] index 
    /// specified by a lineage_type.
    /// </summary>
    /// <param name="lineage_type">The lineage type</param>
    /// <param name="abv_array">The array to check</param>
    /// <returns>The double value or 0 if the array doesn't have an entry matching
    /// the given lineage type</returns>
    public static double get_double(this ABVariableString[] abv_array, LineageType lineage_type)
    {
        if (abv_array == null) return 0;
        int index = (int)lineage_type;
        if (abv_array.is_index_valid(index))
        {
            double value = 0;
            if (double.TryParse(abv_array[index].Value, out value))
                return value;
        }

        return 0;
    }

    /// <summary>
    /// Gets the first double parameter in the array
    /// </summary>
    /// <param name="args">The paramaters to search through</param>
    /// <param name="offset">Which double instance, starting at 0, to return; -1 returns the first</param>
    /// <param name="default_value">The value returned if no matching double is found</param>
    /// <returns>The double found, or default_value</returns>
    public static double get_double(this object[] args, int offset = 0, double default_value = -1)
    {
        if (args.is_null_empty()) return default_value;
        int index = 0;
        int length = args.Length;
        for (int i = 0; i < length; i++)
        {
            object arg = args[i];
            if (arg == null) continue;
            if (arg is object[]) return get_double(arg as object[], offset, default_value);
            if (!(arg is double)) continue;
            if (index++ != offset && offset != -1) continue;
            return (double)arg;
        }
        return default_value;
    }

    /// <summary>
    /// Gets the first enum parameter in the array
    /// </summary>
    /// <typeparam name="T">The type of enum to get</typeparam>
    /// <param name="args">The collection of params to search through</param>
    /// <param name="default_value">The value returned if no params were found</param>
    /// <returns>The first enum instance found, of type enum</returns>
    public static T get_enum<T>(this object[] args, T default_value) where T : struct, IConvertible
    {
        if (args.is_null_empty())
            return default_value;
        Type type = typeof(T);
        if (!type.IsEnum) return default_value;
        int length = args.Length;
        for (int i = 0; i < length; i++)
        {
            object arg = args[i];
            if (arg == null) continue;
            if (arg is object[]) return get_enum<T>(arg as object[], default_value);
            if (arg.GetType() != type) continue;
            return (T)arg;
        }
        return default_value;
    }

    /// <summary>
    /// Calculates 10's exponent of a double 
    /// </summary>
    /// <param name="num">The double to get the base 10 exponent of</param>
    /// <returns>The base 10 exponent, or 0 if num is 0</returns>
    public static int get_exponent(this double num)
    {
        //ignore 0
        if (num == 0)
            return 0;

        double result = Math.Floor(Math.Log10(Math.Abs(num)));
        return (int)result;
    }

    /// <summary>
    /// Returns the float representation of the ABVariableFloat[] index 
    /// specified by a given lineage type
    /// </summary>
    /// <param name="lineage_type">The lineage type</param>
    /// <param name="abv_array">The array to check</param>
    /// <returns>The float value or 0 if the array doesn't have an entry matching
    /// the given lineage type</returns>
    public static float get_float(this ABVariableFloat[] abv_array, LineageType lineage_type)
    {
        if (abv_array == null) return 0;
        int index = (int)lineage_type;
        return abv_array.is_index_valid(index) ? abv_array[index].Value : 0;
    }

    /// <summary>
    /// Gets the first float parameter in the array
    /// </summary>
    /// <param name="args">The paramaters to search through</param>
    /// <param name="offset">Which float instance, starting at 0, to return; -1 returns the first</param>
    /// <param name="default_value">The value returned if no matching float is found</param>
    /// <returns>The float found, or default_value</returns>
    public static float get_float(this object[] args, int offset = 0, float default_value = -1)
    {
        if (args.is_null_empty()) return default_value;
        int index = 0;
        int length = args.Length;
        for (int i = 0; i < length; i++)
        {
            object arg = args[i];
            if (arg == null) continue;
            if (arg is object[]) return get_float(arg as object[], offset, default_value);
            if (!(arg is float)) continue;
            if (index++ != offset && offset != -1) continue;
            return (float)arg;
        }
        return default_value;
    }

    /// <summary>
    /// Returns the int representation of the ABVariableInt[] index 
    /// specified by a given lineage type
    /// </summary>
    /// <param name="lineage_type">The lineage type</param>
    /// <param name="abv_array">The array to check</param>
    /// <returns>The int value or 0 if the array doesn't have an entry matching
    /// the given lineage type</returns>
    public static int get_int(this ABVariableInt[] abv_array, LineageType lineage_type)
    {
        if (abv_array == null) return 0;
        int index = (int)lineage_type;
        return abv_array.is_index_valid(index) ? abv_array[index].Value : 0;
    }

    /// <summary>
    /// Gets the first int parameter in the array
    /// </summary>
    /// <param name="args">The paramaters to search through</param>
    /// <param name="offset">Which int instance, starting at 0, to return; -1 returns the first</param>
    /// <param name="default_value">The value returned if no matching int is found</param>
    /// <returns>The int found, or default_value</returns>
    public static int get_int(this object[] args, int offset = 0, int default_value = -1)
    {
        if (args.is_null_empty()) return default_value;
        int index = 0;
        int length = args.Length;
        for (int i = 0; i < length; i++)
        {
            object arg = args[i];
            if (arg == null) continue;
            if (arg is object[]) return get_int(arg as object[], offset, default_value);
            if (!(arg is int)) continue;
            if (index++ != offset && offset != -1) continue;
            return (int)arg;
        }
        return default_value;
    }

    /// <summary>
    /// Returns the object in the list at current + 1 or wraps to the beginning
    /// </summary>
    /// <typeparam name="T">The type of objects in the list</typeparam>
    /// <param name="list">The list to search through</param>
    /// <param name="current">The index we are pulling from</param>
    /// <returns>The object in the list at current + 1 or wraps to the beginning</returns>
    public static T get_next_wrapped<T>(this List<T> list, T current) where T : class
    {
        if (list.is_null_or_empty()) return null;
        if (current == null) return list[0];
        int current_index = list.IndexOf(current);
        return list.get_next_wrapped(current_index);
    }

    /// <summary>
    /// Returns the object in the list at current + 1 or wraps to the beginning
    /// </summary>
    /// <typeparam name="T">The type of objects in the list</typeparam>
    /// <param name="list">The list to search through</param>
    /// <param name="index">The index we are pulling from</param>
    /// <returns>The object in the list at current + 1 or wraps to the beginning</returns>
    public static T get_next_wrapped<T>(this List<T> list, int index) where T : class
    {
        if (list.is_null_or_empty()) return null;
        return list.is_index_valid(index + 1) ? list[index + 1] : list[0];
    }

    /// <summary>
    /// Gets the probability string for a reward list listing each reward by display name, and the probability 
    /// of that item in display output.
    /// eg "Diggit: 42%"
    /// </summary>
    /// <param name="rewards">The list to search through</param>
    /// <param name="hide_zero_weights">Removes all items that are 0% from the output</param>
    /// <returns>The string of probabilities</returns>
    public static string get_probability_info(this List<RewardBase> rewards, bool hide_zero_weights = true)
    {
        if (!ABVariables.FEATURE_INFO_PROBABILITY.Value) return string.Empty;
        if (rewards.is_null_or_empty()) return string.Empty;
        float total_weight = rewards.get_total_weight();
        StringBuilder sb = new StringBuilder(512);
        int length = rewards.Count;
        for (int i = 0; i < length; i++)
        {
            RewardBase item = rewards[i];
            if (hide_zero_weights && item.Weight == 0) continue;
            float percent = item.Weight / total_weight;
            double clamped_percent = Math.Max(0.01, percent);
            sb.AppendLine(string.Format("{0}: {1}", item.DisplayName, clamped_percent.build_percent(0)));
        }
        return sb.ToString();
    }

    /// <summary>
    /// A <see cref="GameHelper.get_components_in_direct_children{T}"/> overload for game objects, 
    /// which searches the direct children of the object's transform.
    /// </summary>
    /// <typeparam name="T">The type of components to return</typeparam>
    /// <param name="obj">The object whoes children we will search</param>
    /// <param name="include_inactive">If true include objects that are not enabled when searching</param>
    /// <returns>An array of all direct children of obj which derive from T</returns>
    public static T[] get_sorted_components_in_direct_children<T>(this GameObject obj, bool include_inactive = false)
        where T : Component
    {
        return GameHelper.get_components_in_direct_children<T>(obj.transform, include_inactive);
    }

    /// <summary>
    /// Returns the string representation of the ABVariableString[] index 
    /// specified by a given lineage type
    /// </summary>
    /// <param name="lineage_type">The lineage type</param>
    /// <param name="abv_array">The array to check</param>
    /// <returns>The string value or string.Empty if the array doesn't have an entry matching
    /// the given lineage type</returns>
    public static string get_string(this ABVariableString[] abv_array, LineageType lineage_type)
    {
        if (abv_array == null) return string.Empty;
        int index = (int)lineage_type;
        return abv_array.is_index_valid(index) ? abv_array[index].Value : string.Empty;
    }

    /// <summary>
    /// Returns the first string object found in args
    /// </summary>
    /// <param name="args">The array to search through</param>
    /// <param name="offset">What instance of the object, starting at 0, to return instance == offset</param>
    /// <param name="default_value">Passed on when searching nested arrays</param>
    /// <returns>The first instance of string found ex args[i] is string, or null</returns>
    public static string get_string(this object[] args, int offset = 0, string default_value = null)
    {
        if (args.is_null_empty()) return null;
        int index = 0;
        int length = args.Length;
        for (int i = 0; i < length; i++)
        {
            object arg = args[i];
            if (arg == null) continue;
            if (arg is object[]) return get_string(arg as object[], offset, default_value);
            string str = arg as string;
            if (str == null) continue;
            if (index++ != offset && offset != -1) continue;
            return str;
        }
        return null;
    }

    /// <summary>
    /// Returns true if obj and in component and if the gameObject is active and enabled
    /// </summary>
    /// <param name="obj">The object to check</param>
    /// <param name="is_active_in_hierarchy">If true a parent checks to make sure the object chain is still enabled
    /// by calling gameObject.activeInHierarchy
    /// </param>
    /// <returns>True if obj is not null and obj is not in the process of being destroyed</returns>
    public static bool is_active(this GameObject obj, bool is_active_in_hierarchy = false)
    {
        if (obj == null) return false;
        return is_active_in_hierarchy ? obj.activeInHierarchy : obj.activeSelf;
    }

    /// <summary>
    /// Returns true if the object is active, Useful for checking if the collider string has been destroyed or not
    /// or if a mono behaviour final enabled value. Checks both enabled and enabled in hierarchy.
    /// </summary>
    /// <param name="script">The script whose game object is checked</param>
    /// <param name="is_active_in_hierarchy">If true a parent checks to make sure the object chain is still enabled
    /// by calling gameObject.activeInHierarchy
    /// </param>
    /// <returns>True is the object is active and false otherwise</returns>
    public static bool is_active(this MonoBehaviour script, bool is_active_in_hierarchy = false)
    {
        if (script == null) return false;
        return script.gameObject.is_active(is_active_in_hierarchy);
    }

    /// <summary>
    /// Returns true if transform's gameObject is active and enabled
    /// </summary>
    /// <param name="transform">The transform to check</param>
    /// <param name="is_active_in_hierarchy">If true a parent checks to make sure the object chain is still enabled
    /// by calling gameObject.activeInHierarchy
    /// </param>
    /// <returns>True if transform is not null and its gameObject isn't in the process of being destroyed</returns>
    public static bool is_active(this Transform transform, bool is_active_in_hierarchy = false)
    {
        if (transform == null) return false;
        return transform.gameObject.is_active(is_active_in_hierarchy);
    }

    /// <summary>
    /// Returns true if any game object in source is active and enabled.
    /// </summary>
    /// <param name="source">A list of Game Objects to check</param>
    /// <param name="is_active_in_hierarchy">If true a parent checks to make sure the object chain is still enabled
    /// by calling gameObject.activeInHierarchy
    /// </param>
    /// <returns>True if any game object is active, false otherwise</returns>
    public static bool is_any_active(this IList<GameObject> source, bool is_active_in_hierarchy = false)
    {
        if (source == null) return false;
        int length = source.Count;
        for (int i = 0; i < length; i++)
        {
            GameObject game_object = source[i];
            if (game_object == null) continue;
            if (is_active_in_hierarchy)
            {
                if (game_object.activeInHierarchy) return true;
            }
            else
            {
                if (game_object.activeSelf) return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Checks to see if type T is an enmum
    /// </summary>
    /// <typeparam name="T">The type to check</typeparam>
    /// <param name="log_warning">Currently unused</param>
    /// <returns>True if the type is indeed an enum</returns>
    public static bool is_enum<T>(bool log_warning = true) where T : struct, IConvertible
    {
        Type type = typeof(T);
        if (type.IsEnum) return true;
        return false;
    }

    /// <summary>
    /// Returns true if every element in the source exists only once
    /// </summary>
    /// <typeparam name="T">The type of List</typeparam>
    /// <param name="source">The list to check</param>
    /// <returns>True if no two elements share a unique id, false otherwise</returns>
    public static bool is_list_unique<T>(this IList<T> source) where T : ISortable
    {
        if (source == null) return true;
        int length = source.Count;
        for (int i = 0; i < length; i++)
        {
            T element_one = source[i];
            for (int j = 0; j < length; j++)
            {
                if (i == j) continue;
                T element_two = source[j];
                if (element_one == null && element_two == null) return false;
                if (element_one == null || element_two == null) continue;
                if (element_one.UniqueID == element_two.UniqueID) return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Returns true if the given object[] is null or its length == 0
    /// </summary>
    /// <param name="args">The object[] to check</param>
    /// <returns>True if the given object[] is null or its length == 0</returns>
    public static bool is_null_empty(this object[] args)
    {
        return args == null || args.Length == 0;
    }

    /// <summary>
    /// Returns the larger value
    /// </summary>
    /// <typeparam name="T">The type of values</typeparam>
    /// <param name="a">The first value</param>
    /// <param name="b">The second value</param>
    /// <returns>a if a is larger than b, b otherwise</returns>
    public static T max<T>(T a, T b) where T : IComparable
    {
        return a.CompareTo(b) > 0 ? a : b;
    }

    /// <summary>
    /// Returns the smaller value
    /// </summary>
    /// <typeparam name="T">The type of values</typeparam>
    /// <param name="a">The first value</param>
    /// <param name="b">The second value</param>
    /// <returns>a if a is smaller than b, b otherwise</returns>
    public static T min<T>(T a, T b) where T : IComparable
    {
        return a.CompareTo(b) <= 0 ? a : b;
    }

    /// <summary>
    /// A simple helper for adding a button to a singleton
    /// </summary>
    /// <typeparam name="T">The type of singleton</typeparam>
    /// <param name="singleton">The singleton instance to target</param>
    public static void on_singleton_inspector_gui<T>(MonoBehaviourSingletonTycoon<T> singleton) where T : MonoBehaviour
    {
#if UNITY_EDITOR
        MonoBehaviourSingleton.label("Console Tag", singleton.Script.get_console_tag());
        bool sub = MonoBehaviourSingleton.button("Save Changes To Prefab", "GameOptions");
        bool value = MonoBehaviourSingleton.button("Revert To Prefab Values", "GameOptions");
        if (sub) apply_changes_to_prefab(singleton);
        if (value) revert_prefab(singleton);
#endif
    }

    /// <summary>
    /// Iterates through an enum and makes sure that the dictionary has an entry for
    /// each enum value. If the dictionary entry does not exist an entry is added,
    /// padded with a given pad_value.
    /// This allows for run time checking and censoring of a dictionary to make sure it contains all
    /// enum entries.
    /// </summary>
    /// <typeparam name="T">The enum type</typeparam>
    /// <param name="dictionary">The string to string dictionary to iterate through</param>
    /// <param name="pad_value">The default value to add to the dictionary if it is missing an enum entry</param>
    /// <param name="warn">Currently unused</param>
    public static void pad_missing_enums<T, U>(this Dictionary<T, Dictionary<U, string>> dictionary,
        string pad_value = "NULL", bool warn = false)
        where T : struct, IConvertible
        where U : struct, IConvertible
    {
        if (dictionary == null) return;
        Type type = typeof(T);
        if (!type.IsEnum) return; //must be a valid enum
        foreach (T possible_value in Enum.GetValues(typeof(T)))
        {
            //iterate through each enum value and check if the list contains it

            if (dictionary.ContainsKey(possible_value))
                continue; //if so skip

            dictionary[possible_value] = new Dictionary<U, string>();
            dictionary[possible_value].pad_missing_enums<U>(pad_value);
        }
    }

    /// <summary>
    /// Iterates through an enum and makes sure that the dictionary has an entry for
    /// each enum value. If the dictionary entry does not exist an entry is added,
    /// padded with a given pad_value.
    /// This allows for run time checking and censoring of a dictionary to make sure it contains all
    /// enum entries.
    /// </summary>
    /// <typeparam name="T">The enum type</typeparam>
    /// <param name="dictionary">The string to string dictionary to iterate through</param>
    /// <param name="pad_value">The default value to add to the dictionary if it is missing an enum entry</param>
    /// <param name="warn">Currently unused</param>
    public static void pad_missing_enums<T>(this Dictionary<T, string> dictionary, string pad_value = "NULL",
        bool warn = false) where T : struct, IConvertible
    {
        if (dictionary == null) return;
        Type type = typeof(T);
        if (!type.IsEnum) return; //must be a valid enum
        foreach (T possible_value in Enum.GetValues(typeof(T)))
        {
            //iterate through each enum value and check if the list contains it

            if (dictionary.ContainsKey(possible_value))
                continue; //if so skip

            dictionary[possible_value] = pad_value;
        }
    }

    /// <summary>
    /// Iterates through an enum and makes sure that the dictionary has an entry for
    /// each enum value. If the dictionary entry does not exist an entry is added,
    /// padded with a given pad_value.
    /// This allows for run time checking and censoring of a dictionary to make sure it contains all
    /// enum entries.
    /// </summary>
    /// <typeparam name="T">The enum type</typeparam>
    /// <param name="dictionary">The enum to bool dictionary to iterate through</param>
    /// <param name="pad_value">The default value to add to the dictionary if it is missing an enum entry</param>
    /// <param name="warn">Currently unused</param>
    public static void pad_missing_enums<T>(this Dictionary<T, bool> dictionary, bool pad_value = false,
        bool warn = false) where T : struct, IConvertible
    {
        if (dictionary == null) return;
        Type type = typeof(T);
        if (!type.IsEnum) return; //must be a valid enum
        foreach (T possible_value in Enum.GetValues(typeof(T)))
        {
            //iterate through each enum value and check if the list contains it

            if (dictionary.ContainsKey(possible_value))
                continue; //if so skip

            dictionary[possible_value] = pad_value;
        }
    }

    /// <summary>
    /// Iterates through an enum and makes sure that the dictionary has an entry for
    /// each enum value. If the dictionary entry does not exist an entry is added,
    /// padded with a given pad_value.
    /// This allows for run time checking and censoring of a dictionary to make sure it contains all
    /// enum entries.
    /// </summary>
    /// <typeparam name="T">The enum type</typeparam>
    /// <param name="dictionary">The enum to double dictionary to iterate through</param>
    /// <param name="pad_value">The default value to add to the dictionary if it is missing an enum entry</param>
    /// <param name="warn">Currently unused</param>
    public static void pad_missing_enums<T>(this Dictionary<T, double> dictionary, double pad_value = default(double),
        bool warn = false) where T : struct, IConvertible
    {
        if (dictionary == null) return;
        Type type = typeof(T);
        if (!type.IsEnum) return; //must be a valid enum
        foreach (T possible_value in Enum.GetValues(typeof(T)))
        {
            //iterate through each enum value and check if the list contains it

            if (dictionary.ContainsKey(possible_value))
                continue; //if so skip

            dictionary[possible_value] = pad_value;
        }
    }

    /// <summary>
    /// In the form of a stringbuilder, prepends a new line at the beginning if the count is not 0, then appends the given text
    /// </summary>
    /// <param name="sb">The string builder to modify</param>
    /// <param name="text">The given text we wish to print</param>
    /// <param name="count">The current number of lines added in the string builder</param>
    public static void prepend_line(this StringBuilder sb, string text, int count)
    {
        if (sb == null) return;
        if (count != 0) sb.Append(Environment.NewLine);
        sb.Append(text);
    }

    /// <summary>
    /// Returns a copy of the source array with every element found in any of the targets removed
    /// </summary>
    /// <typeparam name="T">The type of elements</typeparam>
    /// <param name="source">The array to filter</param>
    /// <param name="targets">The lists of elements to remove</param>
    /// <returns>The filtered array</returns>
    public static T[] remove<T>(this T[] source, params IList<T>[] targets)
    {
        List<T> indicies_to_delete = new List<T>();
        int count_targets = targets.Length;
        for (int i = 0; i < count_targets; i++)
            indicies_to_delete.AddRange(targets[i]);

        List<T> result_list = new List<T>();
        count_targets = source.Length;
        for (int i = 0; i < count_targets; i++)
        {
            T element = source[i];
            if (!indicies_to_delete.contains(element))
                result_list.Add(element);
        }

        return result_list.ToArray();
    }

    /// <summary>
    /// Removes diacritics from a given string. eg the letter "é" becomes "e" in the output.
    /// </summary>
    /// <param name="text">The string to search</param>
    /// <returns>The output string with diacritics removed</returns>
    public static string remove_diacritics(this string text)
    {
        string normalized_text = text.Normalize(NormalizationForm.FormD);
        StringBuilder sb = new StringBuilder();

        char character;
        foreach (char c in normalized_text)
        {
            UnicodeCategory category = CharUnicodeInfo.GetUnicodeCategory(character = c);
            if (category != UnicodeCategory.NonSpacingMark)
                sb.Append(character);
        }

        return sb.ToString().Normalize(NormalizationForm.FormC);
    }

    /// <summary>
    /// Removes whitespace from a given string
    /// </summary>
    /// <param name="text">The string to search</param>
    /// <returns>The string with whitespace removed</returns>
    public static string remove_whitespace(this string text)
    {
        return string.Join(string.Empty, text.Split(
            (string[])null,
            StringSplitOptions.RemoveEmptyEntries));
    }

    /// <summary>
    /// Renames the asset by removing substring <paramref name="find"/> and replacing it with
    /// substring <paramref name="replace"/>
    /// </summary>
    /// <example>
    /// The asset SPR_UIActionFrame could be renamed SPR_UI_ActionFrame by calling
    /// SPR_UIActionFrame script's gameObject, "UI", "UI_"
    /// </example>
    /// <param name="obj">The asset to rename</param>
    /// <param name="find">string to find and remove [ie what to replace]</param>
    /// <param name="replace">The replacement string in place of find</param>
    public static void rename_asset(UnityEngine.Object obj, string find, string replace)
    {
#if UNITY_EDITOR
        string asset_path = AssetDatabase.GetAssetPath(obj);
        if (asset_path.Contains(find))
        {
            string asset_name = Path.GetFileNameWithoutExtension(asset_path);
            string new_name = asset_name.Replace(find, replace);
            MonoBehaviourSingleton.log(asset_name + " becomes " + new_name, "rename_asset");
            AssetDatabase.RenameAsset(asset_path, new_name);
            set_asset_database_dirty(); //must force update after AssetDatabase operations
        }
#endif
    }

    /// <summary>
    /// A Helper function for <see cref="rename_asset"/> that renames a given 
    /// type of asset 
    /// </summary>
    /// <example>
    /// Refer to the example of rename_asset(Object, string, string), all
    /// we are doing here is finding all assets of the type and renaming each of them
    /// </example>
    /// <typeparam name="T">The type of asset</typeparam>
    /// <param name="find">string to find and remove [ie what to replace]</param>
    /// <param name="replace">The replacement string in place of find</param>
    public static void rename_all_assets<T>(string find, string replace)
    {
#if UNITY_EDITOR
        string[] assets = AssetDatabase.FindAssets("t:" + typeof(T).Name);
        int length = assets.Length;
        for (int i = 0; i < length; i++)
        {
            string asset_guid = assets[i];
            string path = AssetDatabase.GUIDToAssetPath(asset_guid);
            if (!path.Contains(find)) continue;
            string asset_name = Path.GetFileNameWithoutExtension(path);
            string new_name = asset_name.Replace(find, replace);
            MonoBehaviourSingleton.log(asset_name + " becomes " + new_name, "rename_all_assets 1");
            AssetDatabase.RenameAsset(path, new_name);
        }
        set_asset_database_dirty(); //must force update after AssetDatabase operations
#endif
    }

    /// <summary>
    /// A Helper function for <see cref="rename_asset"/> that renames all assets  
    /// in all folders
    /// </summary>
    /// <example>
    /// Example is the same as <see cref="rename_all_assets{T}(string, string)"/>, 
    /// all we are doing here is repeating that action on all assets in all folders
    /// </example>
    /// <param name="find">string to find and remove [ie what to replace]</param>
    /// <param name="replace">The replacement string in place of find</param>
    public static void rename_all_assets(string find, string replace)
    {
#if UNITY_EDITOR
        string[] assets = AssetDatabase.FindAssets("");
        int length = assets.Length;
        MonoBehaviourSingleton.log("renaming " + length + " assets", "rename_all_assets 2");
        for (int i = 0; i < length; i++)
        {
            string asset_guid = assets[i];
            string path = AssetDatabase.GUIDToAssetPath(asset_guid);
            if (!path.Contains(find)) continue;
            string asset_name = Path.GetFileNameWithoutExtension(path);
            string new_name = asset_name.Replace(find, replace);
            MonoBehaviourSingleton.log(asset_name + " becomes " + new_name, "rename_all_assets 2");
            AssetDatabase.RenameAsset(path, new_name);
        }
        set_asset_database_dirty(); //must force update after AssetDatabase operations
#endif
    }

    /// <summary>
    /// Renames all game objects in the scene whose name contains a given string
    /// </summary>
    /// <param name="find">string to find and remove [ie what to replace]</param>
    /// <param name="replace">The replacement string in place of find</param>
    /// <example>
    /// Analogous to <see cref="rename_all_assets{T}(string , string)"/>, except instead of renaming
    /// assets in the project view, we are renaming objects in the scene view.
    /// </example>
    public static void rename_in_scene(string find, string replace)
    {
#if UNITY_EDITOR
        var objs = UnityEngine.Object.FindObjectsOfType<GameObject>();
        int length_objs = objs.Length;
        for (int n = 0; n < length_objs; n++)
        {
            GameObject obj = objs[n];
            if (!obj.name.Contains(find))
                continue;
            string new_name = obj.name.Replace(find, replace);
            MonoBehaviourSingleton.log(obj.name + " becomes " + new_name, "rename_in_scene");
            obj.name = new_name;
        }
#endif
    }

    /// <summary>
    /// Reverts any changes made to a singleton instance after it was loaded 
    /// from a singleton prefab. 
    /// </summary>
    /// <typeparam name="T">The type of singleton to revert</typeparam>
    /// <param name="singleton">The instance of the singleton to revert</param>
    public static void revert_prefab<T>(MonoBehaviourSingletonTycoon<T> singleton) where T : MonoBehaviour
    {
#if UNITY_EDITOR
        if (singleton == null || !singleton) return;
        string prefab_path = StringDefinitions.PATH_SINGLETONS + singleton.name + ".prefab";
        GameObject prefab = AssetDatabase.LoadAssetAtPath(prefab_path, typeof(GameObject)) as GameObject;
        if (prefab == null) return;
        PrefabUtility.ReconnectToLastPrefab(singleton.gameObject);
        PrefabUtility.RevertPrefabInstance(singleton.gameObject);
        PrefabUtility.ReconnectToLastPrefab(singleton.gameObject);
#endif
    }

    /// <summary>
    /// The screen position of the transform, if the screen position of the parents is != (0,0)
    /// then it will NOT === Screen.mousePosition 
    /// </summary>
    /// <returns>The screen position of the transform</returns>
    public static Vector2 screen_position(this Transform transform)
    {
        if (transform == null) return Vector2.zero;
        return transform.screen_position(Vector3.zero);
    }

    /// <summary>
    /// Gets the screen position of the transform plus a certain offset. 
    /// If screen position of the parents is != (0,0) then 
    /// it will NOT === Screen.mousePosition 
    /// </summary>
    /// <returns>Returns screen position of the transform 
    /// + offset accounting for the different camera viewports
    /// </returns>
    public static Vector2 screen_position(this Transform transform, Vector3 offset)
    {
        if (transform == null) return Vector2.zero;
        Vector3 position = transform.position + offset;
        Camera camera = Main.Camera;
        if (transform.gameObject.layer == LayerDefinitions.Map || transform.gameObject.layer == LayerDefinitions.MapSelected)
            camera = UIManager.Camera3D; // if transform is in the map layer, return the screen position from the map camera IE the 3d mining map
        else if (transform.gameObject.layer == LayerDefinitions.UI)
            camera = UIManager.Camera2D;
        if (camera == null || UIManager.Camera2D == null) return Vector2.zero;
        Vector3 screen_space_position_from_camera = camera.WorldToScreenPoint(position);
        Vector3 screen_space_position_from_2d_camera = UIManager.Camera2D.ScreenToWorldPoint(screen_space_position_from_camera);
        return new Vector2(screen_space_position_from_2d_camera.x, screen_space_position_from_2d_camera.y);
    }

    /// <summary>
    /// Marks the asset database backing store dirty so that changes made within the editor 
    /// are saved. Only valid in the editor.
    /// </summary>
    public static void set_asset_database_dirty()
    {
#if UNITY_EDITOR
        EditorUtility.SetDirty(AssetDatabase.LoadMainAssetAtPath(Readme.PATH_DATA_BACKING_STORE));
#endif
    }

    /// <summary>
    /// Sets an array to all possible values of an enum.
    /// </summary>
    /// <example>
    /// Lets you focus more on writing code by reducing your keystrokes, rather than typing your enums
    /// manually, you can just make a call to this function and let it convert the enum
    /// into an array, to pass into your functionc.
    /// </example>
    /// <typeparam name="T">The type of enum to convert into an array</typeparam>
    /// <param name="result">The initial array</param>
    public static void set_values<T>(ref T[] result) where T : struct, IConvertible
    {
        Array values = Enum.GetValues(typeof(T));
        result = new T[values.Length];
        int index = 0;
        foreach (T value in values)
            result[index++] = value;
        Array.Sort(result);
    }

    /// <summary>
    /// Sets the string values of the given dictionary to the possible values of the given enumerator type
    /// </summary>
    /// <typeparam name="T">The type of enum</typeparam>
    /// <param name="dictionary">The dictionary to set the string values of</param>
    public static void set_values<T>(this Dictionary<T, string> dictionary) where T : struct, IConvertible
    {
        if (dictionary == null)
            dictionary = new Dictionary<T, string>();
        else dictionary.Clear();
        Array values = Enum.GetValues(typeof(T));
        foreach (T value in values)
            dictionary[value] = value.ToString();
    }

    /// <summary>
    /// Begins the start indicator ("windmill of dots" that spins when the app is loading). This can be slow at times
    /// so it is recommended to use this logic in a precached coroutine, after setting up a 
    /// short wait for decisecond.
    /// </summary>
    /// <returns>A coroutine that waits a decisecond after starting the indicator</returns>
    public static IEnumerator start_activity_indicator_coroutine()
    {
        Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Large);
        Handheld.StartActivityIndicator();
        yield return GameHelper.WAIT_FOR_DECISECOND;
    }

    /// <summary>
    /// Starts a coroutine, animation, or any other IEnumerator function on script. 
    /// Keeps a reference to the started coroutine in the provided ref parameter, 
    /// so that it can be stopped at a later time via stop_coroutine(). 
    /// Useful for ensuring that only one coroutine is running at a time.
    /// </summary>
    /// <example>
    /// A manual start_coroutine call might look something like this:
    /// 
    /// if(my_coroutine != null) StopCoroutine(my_coroutine);
    /// my_coroutine = StartCoroutine(my_function());
    /// 
    /// However, now you can condense all of this into one line:
    /// 
    /// start_coroutine(my_function(), ref my_coroutine);
    /// </example>
    /// <param name="script">The script that will call the coroutine</param>
    /// <param name="routine">The coroutine or IEnumerator to run</param>
    /// <param name="coroutine">The coroutine reference to set to the started coroutine</param>
    public static void start_coroutine(this MonoBehaviour script, IEnumerator routine, ref Coroutine coroutine)
    {
        if (script == null) return;
        if (coroutine != null) script.StopCoroutine(coroutine);
        coroutine = script.StartCoroutine(routine);
    }

    /// <summary>
    /// Stops any coroutine on script and sets the coroutine to null.
    /// </summary>
    /// <param name="script">The script that called the coroutine</param>
    /// <param name="coroutine">The coroutine reference to stop</param>
    public static void stop_coroutine(this MonoBehaviour script, ref Coroutine coroutine)
    {
        if (script == null) return;
        if (coroutine != null) script.StopCoroutine(coroutine);
        coroutine = null;
    }

    /// <summary>
    /// Iterates through all assets and replaces all occurances of text_a with text_b
    /// </summary>
    /// <param name="text_a">The string to find and replace</param>
    /// <param name="text_b">The string to replace the found string with</param>
    public static void swap_all_assets(string text_a, string text_b)
    {
#if UNITY_EDITOR
        string[] assets = AssetDatabase.FindAssets("");
        int length_assets = assets.Length;
        for (int n = 0; n < length_assets; n++)
        {
            string path = AssetDatabase.GUIDToAssetPath(assets[n]);
            if (AssetDatabase.IsValidFolder(path)) continue;
            StreamReader reader = new StreamReader(path);
            string text = reader.ReadToEnd();
            reader.Close();
            if (text.IndexOf('\0') >= 0 || !text.Contains(text_a)) continue;
            text = text.Replace(text_a, text_b);
            StreamWriter writer = new StreamWriter(path);
            writer.Write(text);
            writer.Close();
        }
        #endif
    }

    /// <summary>
    /// Writes out the key / value pairs stored in a dictionary as a single string. 
    /// </summary>
    /// <param name="dictionary">The dictionary to iterate through</param>
    /// <returns>A string containing the key / value pairs of the dictionary</returns>
    public static string to_debug_string<TKey, TValue>(this IDictionary<TKey, TValue> dictionary)
    {
        return "{" + string.Join(",", dictionary.Select(kv => kv.Key + "=" + kv.Value).ToArray()) + "}";
    }

    /// <summary>
    /// Converts a double to an int, clamps any result larger or smaller than int.Max and int.Min to 
    /// the result.
    /// </summary>
    /// <param name="num">The double to convert</param>
    /// <returns>Return 0 if num = 0, otherwise return int.Max and int.Min for any result
    /// larger or smaller than those values. Finally return (a floored) int value of the double
    /// </returns>
    public static int to_int(this double num)
    {
        if (num == 0) return 0;
        if (num >= int.MaxValue) return int.MaxValue;
        if (num <= int.MinValue) return int.MinValue;
        return (int)Math.Floor(num);
    }

    /// <summary>
    /// Converts a float to an int, clamps any result larger or smaller than int.Max and int.Min to 
    /// the result.
    /// </summary>
    /// <param name="num">The float to convert</param>
    /// <returns>Return 0 if num = 0, otherwise return int.Max and int.Min for any result
    /// larger or smaller than those values. Finally return (a floored) int value of the float
    /// </returns>
    public static int to_int(this float num)
    {
        if (num == 0) return 0;
        if (num >= int.MaxValue) return int.MaxValue;
        if (num <= int.MinValue) return int.MinValue;
        return Mathf.FloorToInt(num);
    }

    /// <summary>
    /// Gets the short date string of a time then appends a space and then the long time string
    /// </summary>
    /// <param name="date">The DateTime object to repreesnt</param>
    /// <returns>a string formatted as dd/mm/yy hh:mm:ss AMPM changing XX/YYYY
    /// based on the region
    /// </returns>
    public static string to_short_long_string(this DateTime date)
    {
        return string.Format("{0} {1}", date.ToShortDateString(), date.ToLongTimeString());
    }

    /// <summary>
    /// Waits while we are in a paused state and then runs an assigned action
    /// </summary>
    /// <param name="script">The script to start the coroutine from</param>
    /// <param name="action">The function to run after Main is unpaused</param>
    /// <param name="additional_delay">Any additional time to delay after un-pausing before calling action</param>
    /// <param name="end_of_frame">If true, the call is delayed until the end of the current frame</param>
    public static void wait_while_paused(this MonoBehaviour script, System.Action action, float additional_delay = 0f,
        bool end_of_frame = false)
    {
        if (script == null) return;
        script.StartCoroutine(wait_while_paused_coroutine(action, additional_delay, end_of_frame));
    }

    /// <summary>
    /// Waits a given number of frames on script by starting up wait_x_frames_coroutine to
    /// delay an action by frame count. This in response, either calls an action immediately, or with a delay
    /// if end of frame is true.
    /// </summary>
    /// <param name="script">The script that called wait_x_frames</param>
    /// <param name="action">The action to call after x frames</param>
    /// <param name="frame_count">The amount of frames to wait before calling the action</param>
    /// <param name="end_of_frame">If true, action is called at the end of the current frame
    /// while if false it is called without a delay</param>
    /// <returns>The started coroutine, or null if the script's game object is inactive</returns>
    public static Coroutine wait_x_frames(this MonoBehaviour script, System.Action action, int frame_count, bool end_of_frame = false)
    {
        if (!script.gameObject.activeInHierarchy) return null;
        return script.StartCoroutine(wait_x_frames_coroutine(action, frame_count, end_of_frame));
    }

    /// <summary>
    /// A private helper function for starting / saving asset database changes
    /// </summary>
    /// <typeparam name="T">The type to refresh</typeparam>
    private static void editor_refresh_asset_database<T>()
    {
#if UNITY_EDITOR
        AssetDatabase.SaveAssets();
        EditorUtility.FocusProjectWindow();
#endif
    }

    /// <summary>
    /// Waits for Main to unpause before calling an action
    /// </summary>
    /// <param name="action">The action we are delaying</param>
    /// <param name="additional_delay">Any additional delay to include
    /// after Main unpauses before calling action
    /// </param>
    /// <param name="end_of_frame">If we are to yield at the end of the frame before calling our action</param>
    /// <returns>Plays after the pause screen has ended</returns>
    private static IEnumerator wait_while_paused_coroutine(System.Action action, float additional_delay,
        bool end_of_frame)
    {
        float remaining_delay = additional_delay;
        while (remaining_delay > 0 || Main.IsPaused)
        {
            if (!Main.IsPaused)
                remaining_delay -= Time.fixedDeltaTime;
            yield return null;
        }
        if (end_of_frame) yield return GameHelper.WAIT_FOR_END_OF_FRAME;
        action.Invoke();
    }


    /// <summary>
    /// Waits for a certain amount of frames to pass before calling an action
    /// </summary>
    /// <param name="action">The action we will delay</param>
    /// <param name="frame_count">The amount of frames to wait</param>
    /// <param name="end_of_frame">If true, wait until end of frame to call our action</param>
    /// <returns>A coroutine that calls the action after the frames have passed</returns>
    private static IEnumerator wait_x_frames_coroutine(System.Action action, int frame_count, bool end_of_frame)
    {
        for (int i = 0; i < frame_count; i++)
            yield return null;
        if (end_of_frame) yield return GameHelper.WAIT_FOR_END_OF_FRAME;
        action.Invoke();
    }
}
