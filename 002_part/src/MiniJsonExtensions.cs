using System.Collections;
using System.Collections.Generic;

/// <summary>
/// JSON helpers for dictionaries handed to native plug-ins and servers.
/// </summary>
public static class MiniJsonExtensions
{
    public static string to_json(this IDictionary dictionary)
    {
        return JSONUtility.encode_json(dictionary);
    }

    /// <summary>
    /// The JSON object as a dictionary; null when the text is not a JSON object.
    /// </summary>
    public static Dictionary<string, object> dictionary_from_json(this string json)
    {
        return JSONUtility.decode_json(json) as Dictionary<string, object>;
    }
}
