using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// JSON text to and from plain objects: objects become Dictionary&lt;string, object&gt;, arrays
/// List&lt;object&gt;, whole numbers long and other numbers double.
/// </summary>
public static class JSONUtility
{
    public static string encode_json(object value)
    {
        return JsonConvert.SerializeObject(value);
    }

    /// <summary>
    /// Null when the text is not JSON; the failure is logged when log_errors is set.
    /// </summary>
    public static object decode_json(string json, bool log_errors = false)
    {
        try
        {
            return to_object(JToken.Parse(json));
        }
        catch (Exception e)
        {
            if (log_errors)
            {
                Debug.LogWarning("JSONUtility: " + e.Message);
            }
            return null;
        }
    }

    private static object to_object(JToken token)
    {
        switch (token.Type)
        {
            case JTokenType.Object:
                var dictionary = new Dictionary<string, object>();
                foreach (JProperty property in ((JObject)token).Properties())
                {
                    dictionary[property.Name] = to_object(property.Value);
                }
                return dictionary;
            case JTokenType.Array:
                var list = new List<object>();
                foreach (JToken item in (JArray)token)
                {
                    list.Add(to_object(item));
                }
                return list;
            case JTokenType.Integer:
                return token.Value<long>();
            case JTokenType.Float:
                return token.Value<double>();
            case JTokenType.Boolean:
                return token.Value<bool>();
            case JTokenType.Null:
            case JTokenType.Undefined:
                return null;
            default:
                return token.ToString();
        }
    }
}
