/*
 * Shows an income amount and animates a progress bar that repeatedly fills over the maturation
 * period.
 */
using UnityEngine;

public class WidgetBar : MonoBehaviour 
{
    [SerializeField] private UILabel m_label_display;
    [SerializeField] private UISprite m_progress_bar;

    private float m_count;
    private float m_maturation;

    public void populate(double income, double maturation)
    {
        UIHelper.set_value(m_label_display, PlayerResourceType.CurrencySoftA, income, 0, 2, true);
        m_maturation = (float)maturation;
    }

    private void Update()
    {
        if (m_progress_bar == null || m_maturation == 0f) { return; }

        // The bar fills from 0 to 1 over m_maturation seconds, then m_count wraps to 0 and it
        // starts again. A maturation of zero leaves the bar untouched.
        m_count += Time.deltaTime;
        if (m_count > m_maturation) { m_count = 0f; }

        m_progress_bar.fillAmount = Mathf.Clamp01(m_count / m_maturation);
    }
}
