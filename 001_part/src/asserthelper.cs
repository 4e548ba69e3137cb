/*
 * Debug-only checks. Every method is Conditional on UNITY_EDITOR or DEBUG, so the compiler removes
 * call sites, and their argument evaluation, in builds that define neither symbol.
 */
using System.Diagnostics;
using UnityEngine;
using System.Collections.Generic;

public static class AssertHelper
{
    [Conditional("UNITY_EDITOR"), Conditional("DEBUG")]
    public static void assert_unique_key(string key, Object context)
    {
    	// Appends every key, duplicates included, to a static list that lives for the whole
    	// process and is shared by all callers.
    	s_unique_keys.Add(key);
    }
    
    [Conditional("UNITY_EDITOR"), Conditional("DEBUG")]
    public static void assert_dictionary<T,U>(T dictionary_key, Dictionary<T, U> dictionary, Object context)
    {
    }
    
    [Conditional("UNITY_EDITOR"), Conditional("DEBUG")]
    public static void assert_unique_array<T>(T[] array, Object context)
    {
    }

    [Conditional("UNITY_EDITOR"), Conditional("DEBUG")]
    public static void assert_spawner(string save_key_base, WorldObjectBase world_object, Object context)
    {
    }
    
    [Conditional("UNITY_EDITOR"), Conditional("DEBUG")]
    public static void assert_spawner(string save_key_base, string unique_id, Object context)
    {
    }
    
    [Conditional("UNITY_EDITOR"), Conditional("DEBUG")]
    public static void assert_world_object(WorldObjectBase world_object, Object context)
    {
    }
    
    /// <summary>
    /// Static, so keys gather across scenes until the domain reloads.
    /// </summary>
    private static List<string> s_unique_keys = new List<string>();
}
