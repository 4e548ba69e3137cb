/*
 * Error popup whose first show argument is the message placed in its label. With no arguments the
 * popup is not shown.
 */
using UnityEngine;

public class PopupFacebookDisconnected : PopupBase
{
    [SerializeField] UILabel m_label_error;

    public override void show(params object[] args)
    {
        if (args.Length > 0)
        {
            invoke_show(args.get_string(0), args);
        }
    }

    void invoke_show(string error_message, params object[] args)
    {
        // set the error message
        UIHelper.set_value(m_label_error, error_message);

        // show base
        base.show(args);
    }
}
