using System;
using UnityEngine;

/// <summary>
/// What kind of build and device this is, and the level of logging wanted.
/// </summary>
public static class DebugManager
{
    /// <summary>
    /// Raised with each message logged through the debug manager.
    /// </summary>
    public static event Action<LogLevel, string> OnLogEvent;

    public static LogLevel LogLevel { get; set; } = LogLevel.WARNING;

    public static bool IsDebugBuild
    {
        get { return Debug.isDebugBuild; }
    }

    public static bool IsReleaseBuild
    {
        get { return !Debug.isDebugBuild; }
    }

    /// <summary>
    /// Debug builds are only put on the developers' own devices.
    /// </summary>
    public static bool IsDeveloperDevice
    {
        get { return Debug.isDebugBuild; }
    }
}
