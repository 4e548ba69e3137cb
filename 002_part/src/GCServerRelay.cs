using System;
using System.Collections.Generic;

/// <summary>
/// One call to a game server through Dispatch. Subclasses build and send the request and read the
/// response, whose shape is {"success": bool, "data": {...}} or, on a server error,
/// {"errorstr": text, "code": int}; on_call_finished_event tells when the call is over.
/// </summary>
public abstract class GCServerRelay
{
    protected const string ERROR_STR_KEY = "errorstr";
    protected const string SUCCESS_KEY = "success";
    protected const string DATA_KEY = "data";

    public event Action<GCServerRelay> on_call_finished_event;

    public abstract void send();

    protected abstract void process_server_response(Dictionary<string, object> response_data);

    protected void invoke_on_call_finished_event()
    {
        if (on_call_finished_event != null)
            on_call_finished_event(this);
    }
}
