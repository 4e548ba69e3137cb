/*
 * Closes itself once m_dismiss_delay has passed after it starts showing.
 */
using UnityEngine;

public class PopupTimed : PopupBase
{
    [SerializeField] private float m_dismiss_delay;



    protected override void on_show_start()
    {
        base.on_show_start();
        GameHelper.wait_to_call(this, dismiss, m_dismiss_delay);
    }
}
