using System.Globalization;
using UnityEngine;

/// <summary>
/// The build's version number, read from the engine's application version (e.g. "2.29").
/// </summary>
public class AppInfo : Singleton<AppInfo>
{
    public float Version { get; private set; }

    /// <summary>
    /// The build's source revision; the version string carries none here, so it stays 0.
    /// </summary>
    public int Revision { get; private set; }

    public AppInfo()
    {
        float version;
        float.TryParse(Application.version, NumberStyles.Float, CultureInfo.InvariantCulture, out version);
        this.Version = version;
    }
}
