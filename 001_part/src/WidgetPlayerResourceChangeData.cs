/*
 * Shows a single resource change as a UI element: populate stores the change, activates the one
 * display object mapped to its type and fills the amount, VIP and timer labels, while show_flyoffs
 * later launches on-screen flyoffs for the same stored change. The reward overload turns a
 * RewardPlayerResource into a change and forwards it without VIP. A null input hides the whole
 * widget and leaves the stored change null, so show_flyoffs then returns 0. The type-to-object map
 * is built lazily on the first non-null populate and reused afterwards.
 */
using UnityEngine;
using System.Collections.Generic;

public class WidgetPlayerResourceChangeData : MonoBehaviour
{
    [SerializeField]
    private GameObject m_display_crate_key;
    [SerializeField]
    private GameObject m_display_currency_festival;
    [SerializeField]
    private GameObject m_display_currency_gold_empire;
    [SerializeField]
    private GameObject m_display_currency_soft_a;
    [SerializeField]
    private GameObject m_display_currency_soft_b;
    [SerializeField]
    private GameObject m_display_currency_soft_c;
    [SerializeField]
    private GameObject m_display_currency_premium;
    [SerializeField]
    private GameObject m_display_currency_prestige_a;
    [SerializeField]
    private GameObject m_display_currency_prestige_b;
    [SerializeField]
    private GameObject m_display_currency_prestige_c;
    [SerializeField]
    private GameObject m_display_fortune_wheel;
    [SerializeField]
    private GameObject m_display_income_multiplier_a;
    [SerializeField]
    private GameObject m_display_income_multiplier_b;
    [SerializeField]
    private GameObject m_display_income_multiplier_c;
    [SerializeField]
    private GameObject m_display_gacha_soft_one_five;
    [SerializeField]
    private GameObject m_display_gacha_premium_one_five;
    [SerializeField]
    private GameObject m_display_gacha_premium_three_five;
    [SerializeField]
    private GameObject m_display_prestige_without_reset;
    [SerializeField]
    private GameObject m_display_product_currency_soft;
    [SerializeField]
    private GameObject m_display_profit_boost_refill;
    [SerializeField]
    private GameObject m_display_quest_completion;
    [SerializeField]
    private GameObject m_display_quest_refresh;
    [SerializeField]
    private GameObject m_display_vip_points;
    [SerializeField]
    private GameObject m_display_vip_time;
    [SerializeField]
    private Transform m_flyoff_origin;
    [SerializeField]
    private UILabel m_label_amount;
    [SerializeField]
    private UILabel m_label_timer;
    [SerializeField]
    private UILabel m_label_vip;
    [SerializeField]
    private bool m_convert_to_hours;
    [SerializeField]
    private bool m_show_name;

    private Dictionary<PlayerResourceType, GameObject> m_displays;
    private PlayerResourceChangeData m_player_resource;
    public void populate(RewardPlayerResource reward)
    {
        if (reward == null)
        {
            NGUITools.SetActive(gameObject, false);
            return;
        }

        // The reward's own PlayerResourceType is used; only the amount is taken from its
        // PlayerResourceDelta.
        populate(new PlayerResourceChangeData(reward.PlayerResourceType, reward.PlayerResourceDelta.Amount), false);
    }

    public void populate(PlayerResourceChangeData data, bool has_vip = false)
    {
        m_player_resource = data;
        if (m_player_resource == null)
        {
            NGUITools.SetActive(gameObject, false);
            return;
        }

        build_dictionary();

        PlayerResourceType type = m_player_resource.PlayerResourceType;
        NGUITools.SetActive(gameObject, true);

        NGUITools.SetActive(m_label_vip, has_vip);
        // The amount label and the VIP label are exclusive: the amount shows only when there is no
        // VIP label or has_vip left it inactive.
        NGUITools.SetActive(m_label_amount, m_label_vip == null ? true : !m_label_vip.gameObject.activeSelf);

        // The festival display has no entry in the dictionary, so the loops below leave it alone
        // and this check alone decides whether it shows.
        NGUITools.SetActive(m_display_currency_festival, PlayerResourceManager.is_currency_festival(type));
        // All mapped displays are hidden first and then only the one whose key equals the type is
        // shown; a type with no entry, such as Invalid, leaves every mapped display hidden.
        foreach (KeyValuePair<PlayerResourceType, GameObject> kvp in m_displays)
        {
            NGUITools.SetActive(kvp.Value, false);
        }

        foreach (KeyValuePair<PlayerResourceType, GameObject> kvp in m_displays)
        {
            if (kvp.Key == type)
            {
                NGUITools.SetActive(kvp.Value, true);
            }
        }
        if (m_convert_to_hours && PlayerResourceManager.is_currency_soft(type))
        {
            // Expresses soft currency as hours of maximum income: with 7200 to show and a max
            // income of 1 per second the divisor is 3600 and the label reads "2 hrs"; Max keeps
            // the divisor at least 1 when income is 0.
            double convert_to_hours = System.Math.Round(m_player_resource.Amount / System.Math.Max(1, BuildingManager.get_max_income_per_second(type) * 3600));
            UIHelper.set_value(m_label_amount, string.Format("{0} hr{1}", convert_to_hours.ToString(NumberDisplayFormatConstants.INT_FORMAT), convert_to_hours > 1 ? "s" : string.Empty));
        }
        else
        {
            UIHelper.set_value(m_label_amount, m_show_name ? StringDefinitions.build_string(type, m_player_resource.Amount) : StringDefinitions.double_to_string(m_player_resource.Amount));
        }
        // The VIP label receives the raw amount even when has_vip left it hidden.
        UIHelper.set_value(m_label_vip, m_player_resource.Amount);
        if (type == PlayerResourceType.VIPTime)
        {
            // VIPTime amounts are scaled by SECONDS_PER_HOUR before reaching the timer, so the
            // amount is treated as hours.
            UIHelper.set_timer(m_label_timer, m_player_resource.Amount * MathHelperTycoon.SECONDS_PER_HOUR);
        }
    }
    
    public float show_flyoffs(float delay = 0)
    {
        // VIPTime and token types produce no flyoffs and report 0, as does a widget that has not
        // been populated or was populated with null.
        if (m_player_resource == null || m_player_resource.PlayerResourceType == PlayerResourceType.VIPTime || PlayerResourceManager.is_token(m_player_resource.PlayerResourceType))
        {
            return 0;
        }

        // Returns whatever FlyoffManager reports for this change; the flyoffs start from
        // m_flyoff_origin, or from the widget's own transform when none is assigned.
        return FlyoffManager.show_player_resource_flyoffs(this, m_player_resource.PlayerResourceType, m_player_resource.Amount, delay, m_flyoff_origin ?? transform);
    }

    private void build_dictionary()
    {
        // Built once per widget, so later populate calls reuse the same map and its object
        // references.
        if (m_displays != null)
        {
            return;
        }
        m_displays = new Dictionary<PlayerResourceType, GameObject>()
        {
            { PlayerResourceType.CrateKey, m_display_crate_key },

            { PlayerResourceType.CurrencyGoldEmpire, m_display_currency_gold_empire },
            { PlayerResourceType.CurrencySoftA, m_display_currency_soft_a },
            { PlayerResourceType.CurrencySoftB, m_display_currency_soft_b },
            { PlayerResourceType.CurrencySoftC, m_display_currency_soft_c },
            { PlayerResourceType.CurrencyPremium, m_display_currency_premium },
            { PlayerResourceType.CurrencyPrestigeA, m_display_currency_prestige_a },
            { PlayerResourceType.CurrencyPrestigeB, m_display_currency_prestige_b },
            { PlayerResourceType.CurrencyPrestigeC, m_display_currency_prestige_c },

            { PlayerResourceType.IncomeMultiplierA, m_display_income_multiplier_a },
            { PlayerResourceType.IncomeMultiplierB, m_display_income_multiplier_b },
            { PlayerResourceType.IncomeMultiplierC, m_display_income_multiplier_c },

            { PlayerResourceType.TokenGachaBronze, m_display_gacha_soft_one_five },
            { PlayerResourceType.TokenGachaSilver, m_display_gacha_premium_one_five },
            { PlayerResourceType.TokenGachaGold, m_display_gacha_premium_three_five },
            { PlayerResourceType.TokenFortuneWheel, m_display_fortune_wheel },
            { PlayerResourceType.TokenPrestige, m_display_prestige_without_reset },
            { PlayerResourceType.TokenProductCurrencySoft, m_display_product_currency_soft },
            { PlayerResourceType.TokenProfitBoost, m_display_profit_boost_refill },
            { PlayerResourceType.TokenQuest, m_display_quest_completion },
            { PlayerResourceType.TokenQuestRefresh, m_display_quest_refresh },

            { PlayerResourceType.VIP, m_display_vip_points },
            { PlayerResourceType.VIPTime, m_display_vip_time }
        };
    }
}
