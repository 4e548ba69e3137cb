/*
 * Shows one resource change: its icon, an amount label (or an hour count for soft currencies when
 * m_convert_to_hours is set), an optional VIP label, a timer for VIP time and a name for festival
 * currencies. The delta passed to populate is kept so show_flyoffs can later hand it to
 * FlyoffManager.
 */
using UnityEngine;

public class WidgetPlayerResourceDelta : MonoBehaviour
{
    [SerializeField]
    private GameObject m_display_currency_festival;

    [SerializeField]
    private Transform m_flyoff_origin;

    [SerializeField]
    private UILabel m_label_amount;

    [SerializeField]
    private UILabel m_label_festival_currency_name;

    [SerializeField]
    private UILabel m_label_timer;

    [SerializeField]
    private UILabel m_label_vip;

    [SerializeField]
    private WidgetIcon2D m_widget_icon;

    [SerializeField]
    private bool m_convert_to_hours;

    [SerializeField]
    private bool m_show_name;

    /// <summary>
    /// Last delta passed to populate; it is null after a null populate, which hides the widget.
    /// </summary>
    private PlayerResourceDelta m_player_resource_delta;

    public void populate(RewardPlayerResource reward)
    {
        if (reward == null)
        {
            NGUITools.SetActive(gameObject, false);
            return;
        }

        populate(reward.PlayerResourceDelta);
    }

    /// <summary>
    /// The icon is shown only when change_sprite reports success. The amount label is hidden while
    /// the VIP label is active.
    /// </summary>
    public void populate(PlayerResourceDelta data, bool has_vip = false)
    {
        m_player_resource_delta = data;

        if (m_player_resource_delta == null)
        {
            NGUITools.SetActive(gameObject, false);
            return;
        }

        var has_icon = false;
        var icon_name = string.Empty;
        var player_resource_type = m_player_resource_delta.PlayerResourceType;

        WidgetPlayerResource.PLAYER_RESOURCE_SPRITE.TryGetValue(player_resource_type, out icon_name);

        if (m_widget_icon != null)
            has_icon = m_widget_icon.change_sprite(icon_name);

        NGUITools.SetActive(gameObject, true);
        NGUITools.SetActive(m_widget_icon, has_icon);
        NGUITools.SetActive(m_label_vip, has_vip);
        NGUITools.SetActive(m_label_amount, (m_label_vip == null ? true : !GameHelperTycoon.is_active(m_label_vip, false)));
        NGUITools.SetActive(m_display_currency_festival, PlayerResourceManager.is_currency_festival(player_resource_type));

        if (m_convert_to_hours && PlayerResourceManager.is_currency_soft(player_resource_type))
        {
            // Converts the amount into hours of maximum income. For example, 7200 with a maximum
            // income of 1 per second gives 7200 / 3600 = 2, shown as "2 hrs". The divisor is at
            // least 1, so zero income shows the amount itself, rounded. Only values above 1 get
            // the plural s.
            var hours = System.Math.Round(m_player_resource_delta.Amount / System.Math.Max(1.0, BuildingManager.get_max_income_per_second(player_resource_type) * 3600.0));
            UIHelper.set_value(m_label_amount, string.Format("{0} hr{1}", hours.ToString("N0"), (hours > 1.0 ? "s" : string.Empty)));
        }
        else
            UIHelper.set_value(m_label_amount, (m_show_name ? StringDefinitions.build_string(m_player_resource_delta) : StringDefinitions.double_to_string(m_player_resource_delta.Amount, 2, true)));

        UIHelper.set_value(m_label_vip, m_player_resource_delta.Amount, 2, true);
        
        // VIPTime amounts are treated as hours; multiplying by 3600 gives seconds for the timer.
        if (player_resource_type == PlayerResourceType.VIPTime)
            UIHelper.set_timer(m_label_timer, (m_player_resource_delta.Amount * 3600.0));

        var is_festival_currency = PlayerResourceManager.is_currency_festival(m_player_resource_delta.PlayerResourceType);

        NGUITools.SetActive(m_label_festival_currency_name, is_festival_currency);

        if ((m_label_festival_currency_name != null) && is_festival_currency)
            UIHelper.set_value(m_label_festival_currency_name, StringDefinitions.build_plurality(player_resource_type, m_player_resource_delta.Amount));
    }

    public float show_flyoffs(float delay = 0.0f)
    {
        // Falls back to this widget's own transform when no origin is set, and returns
        // FlyoffManager's result.
        return FlyoffManager.show_player_resource_flyoffs(this, m_player_resource_delta, delay, m_flyoff_origin ?? transform);
    }
}
