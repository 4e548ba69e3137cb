using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;


/// <summary>
/// A/B values overridden on this machine: the file ABVariableOverrides.txt in the app's data folder
/// holds one "Name=value" line per variable (arrays as comma-joined text). Variables made after the
/// file is loaded read their override in their constructor.
/// </summary>
public class ABVariableFileOverrides : Singleton<ABVariableFileOverrides>
{
    public const string FILE_NAME = "ABVariableOverrides.txt";

    public static event Action on_override_file_loaded_event;

    public bool Loaded { get; private set; }

    private Dictionary<string, string> m_overrides = new Dictionary<string, string>();

    public ABVariableFileOverrides()
    {
        string path = Path.Combine(Application.persistentDataPath ?? string.Empty, FILE_NAME);

        if (File.Exists(path))
        {
            foreach (string line in File.ReadAllLines(path))
            {
                int index = line.IndexOf('=');
                if (index > 0)
                {
                    m_overrides[line.Substring(0, index).Trim()] = line.Substring(index + 1).Trim();
                }
            }

            internal_log(string.Format("ABVariableFileOverrides: {0} overrides loaded from {1}", m_overrides.Count, path), false);
        }

        this.Loaded = true;

        if (on_override_file_loaded_event != null)
        {
            on_override_file_loaded_event();
        }
    }

    /// <summary>
    /// Verbose messages are only logged at the Full log level.
    /// </summary>
    public static void internal_log(string message, bool is_verbose)
    {
        if (!is_verbose || DebugManager.LogLevel == LogLevel.Full)
        {
            Debug.Log(message);
        }
    }

    public bool? get_bool_variable_override(string name)
    {
        bool value;
        string text = get_string_variable_override(name);
        return (text != null && bool.TryParse(text, out value)) ? value : (bool?)null;
    }

    public int? get_int_variable_override(string name)
    {
        int value;
        string text = get_string_variable_override(name);
        return (text != null && int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value)) ? value : (int?)null;
    }

    public float? get_float_variable_override(string name)
    {
        float value;
        string text = get_string_variable_override(name);
        return (text != null && float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value)) ? value : (float?)null;
    }

    public string get_string_variable_override(string name)
    {
        string value;
        return m_overrides.TryGetValue(name, out value) ? value : null;
    }

    /// <summary>
    /// Warns about each override whose name matches no A/B variable.
    /// </summary>
    public void verify_override_file()
    {
        foreach (string name in m_overrides.Keys)
        {
            if (ABVariableBase.find(name) == null)
            {
                Debug.LogWarning(string.Format("ABVariableFileOverrides: no A/B variable named {0}", name));
            }
        }
    }
}
