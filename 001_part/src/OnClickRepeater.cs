using UnityEngine;
using System.Collections;

/// This class is meant to be used in conjunction with GenericButton's SendMessage functionality.
/// To use this, simply attach this script to the GenericButton in the prefab window on the GameObject you
/// want to receive the callback (this way you don't have to touch any code or add in any GOB references).
/// 
/// Modify the sample variables on the component for your desired delay and repeat rates.
public class OnClickRepeater : MonoBehaviour
{
    public const string ON_CLICK = "OnClick";
    public const string ON_PRESS = "OnPress";
    
    [SerializeField]
    private string m_message = OnClickRepeater.ON_CLICK;

    [SerializeField]
    private float m_delay;

    [SerializeField]
    private float m_click_rate;

    private YieldInstruction m_wait_for_delay;
    private YieldInstruction m_wait_for_click;

    private bool m_sending_press;

    public string Message
    {
        get { return m_message; }
        set { m_message = value; }
    }

    public float Delay
    {
        get { return m_delay; }
        set { m_delay = value; }
    }

    public float ClickRate
    {
        get { return m_click_rate; }
        set { m_click_rate = value; }
    }

    void OnPress(bool is_pressed)
    {
        // Presses sent by the repeat loop itself must not restart it.
        if (m_sending_press)
            return;

        // Stopping first means a release ends the repeat, and a repeated press never runs two
        // loops at once.
        StopAllCoroutines();

        // Unity refuses to start a coroutine on an inactive object, so repeating only begins while
        // it is active.
        if (is_pressed && this.gameObject.activeInHierarchy)
            StartCoroutine(repeat_coroutine());
    }

    IEnumerator repeat_coroutine()
    {
        // The waits are built once, on the first press; later changes to Delay or ClickRate are
        // not picked up.
        if (m_wait_for_click == null)
            m_wait_for_click = new WaitForSeconds(m_click_rate);

        if (m_wait_for_delay == null)
            m_wait_for_delay = new WaitForSeconds(m_delay);

        // wait for initial delay
        yield return m_wait_for_delay;

        while (true)
        {
            if (m_message == OnClickRepeater.ON_PRESS)
            {
                m_sending_press = true;
                try
                {
                    SendMessage(OnClickRepeater.ON_PRESS, true);
                }
                finally
                {
                    m_sending_press = false;
                }
            }
            else
                SendMessage(m_message, SendMessageOptions.DontRequireReceiver);

            yield return m_wait_for_click;
        }
    }
}
