using System;
using System.Collections.Generic;

/// <summary>
/// A connection to one game server. The server's address comes from the code, but its host is
/// always the one the server setting names (GameServer.Host), which is this machine.
/// </summary>
public class Dispatch
{
    private string m_url;
    private Dictionary<string, object> m_controls = new Dictionary<string, object>();

    private Dispatch(string url)
    {
        m_url = url;
    }

    /// <summary>
    /// The url keeps its scheme and path; its host is replaced by the configured one. The callers
    /// pass no key.
    /// </summary>
    public static Dispatch connect(string url, string key)
    {
        UriBuilder address = new UriBuilder(url);
        address.Host = GameServer.Host;
        return new Dispatch(address.Uri.ToString());
    }

    /// <summary>
    /// A setting sent with every call, such as the call system version.
    /// </summary>
    public void set_control(string name, object value)
    {
        m_controls[name] = value;
    }

    /// <summary>
    /// Sends the parameters; on_response gets the server's answer on a later frame.
    /// </summary>
    public void send(Dictionary<string, object> parameters, Action<Dictionary<string, object>> on_response)
    {
        GameServer.request(m_url, new Dictionary<string, object>(parameters), new Dictionary<string, object>(m_controls), on_response);
    }
}
