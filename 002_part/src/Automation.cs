using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Test automation: switched on by starting the game with the -automation argument. While on,
/// the game logs what it shows as tagged JSON lines for the automation tools to read.
/// </summary>
public class Automation
{
    public const string ARGUMENT_ENABLE = "-automation";
    public const string LOG_PREFIX = "Automation";

    public bool IsEnabled { get; private set; }

    public Automation()
    {
        this.IsEnabled = Array.IndexOf(Environment.GetCommandLineArgs(), ARGUMENT_ENABLE) >= 0;
    }

    public static void log(string tag, Dictionary<string, object> data)
    {
        if (!Singleton<Automation>.Instance.IsEnabled)
        {
            return;
        }

        Debug.Log(string.Format("{0} {1}: {2}", LOG_PREFIX, tag, data.to_json()));
    }
}
