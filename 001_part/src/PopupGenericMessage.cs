/*
 * Message popup that takes a title and up to two message strings as show arguments. Message label
 * groups with empty text are hidden.
 */
using UnityEngine;

public class PopupGenericMessage : PopupBase
{
#pragma warning disable 0649
    [SerializeField] protected UILabel m_label_title;
    [SerializeField] protected UILabel[] m_label_message_00;
    [SerializeField] protected UILabel[] m_label_message_01;
#pragma warning restore 0649

    public override void show(params object[] args)
    {
        // Without arguments the popup is not shown. The arguments are read by position: 0 is the
        // title, 1 and 2 are the messages.
        if (args.Length > 0)
        {
            invoke_show(args.get_string(0), args.get_string(1), args.get_string(2), args);
        }
    }

    void invoke_show(string title, string message_00, string message_01, params object[] args)
    {
        // set our text labels
        UIHelper.set_value(m_label_title, title);
        UIHelper.set_value(m_label_message_00, message_00);
        UIHelper.set_value(m_label_message_01, message_01);

        // make sure our labels are visible
        NGUITools.SetActive(m_label_message_00, !string.IsNullOrEmpty(message_00));
        NGUITools.SetActive(m_label_message_01, !string.IsNullOrEmpty(message_01));

        // show base
        base.show(args);
    }
}
