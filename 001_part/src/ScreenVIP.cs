/*
 * Shows the VIP program screen: the current level, points toward the next level, the VIP or sale
 * countdown, and a scrollable list of level entries. Everything is set in on_show_start, which
 * also clears VIPManager.IsNewLevel. One base timer serves two labels, because fetch_seconds
 * points m_label_timer at the VIP timer while VIP time remains and at the premium-currency sale
 * timer after that. The shop buttons dismiss this screen and open the shop on a specific product
 * variant, and the dismiss button returns to the map screen.
 */
using UnityEngine;
using System.Collections.Generic;

/*==========================================================================================================================================

    # Instances:

        - Main: [Hud -> BottomLeft -> ButtonOverlay -> ButtonVIP]

    # Prefab:

        - Main: [UI/Prefabs/Screens/Tycoon/ScreenVIP.prefab]

    # Description:

        - Display infogram for VIP Program.

==========================================================================================================================================*/

public class ScreenVIP : ScreenScrollable
{
    #region Fields

    [SerializeField] private GameObject m_display_currency_premium_sale;
    [SerializeField] private GameObject m_display_vip_locked;
    [SerializeField] private GameObject m_display_vip_default;
    [SerializeField] private GameObject m_display_vip_max_level;
    [SerializeField] private GameObject m_display_vip_unlocked;

    [SerializeField] private UISprite m_progress_bar;

    [SerializeField] private UILabel m_label_expired;
    [SerializeField] private UILabel m_label_timer_sale;
    [SerializeField] private UILabel m_label_timer_vip;
    [SerializeField] private UILabel m_label_points;
    [SerializeField] private UILabel m_label_level_value;
    [SerializeField] private UILabel[] m_label_level;

    #endregion

    #region Public

    /// <summary>
    /// Each of the three shop buttons dismisses the screen and then opens the shop preselected on a
    /// different product variant.
    /// </summary>
    public void on_adivsors_click()
    {
        dismiss();
        ScreenManager.show<ScreenShop>(ProductShop.ProductVariantShop.AdvisorOne, UIShowSource.ScreenVIPButtonAdvisors);
    }

    public void on_currency_premium_click()
    {
        dismiss();
        ScreenManager.show<ScreenShop>(ProductIAPCurrencyPremium.Variant.One, UIShowSource.ScreenVIPButtonCurrencyPremium);
    }

    public void on_multiplier_click()
    {
        dismiss();
        ScreenManager.show<ScreenShop>(ProductShop.ProductVariantShop.IncomeMultiplierOne, UIShowSource.ScreenVIPButtonMultiplier);
    }

    #endregion

    ////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////

    #region Overrides

    public override void on_dismiss_click()
    {
        // Dismissing returns to the map screen through ScreenManager.go_back_to instead of using
        // the base dismiss behavior.
        ScreenManager.go_back_to<ScreenMap>();
    }

    protected override void on_show_start()
    {
        base.on_show_start();
        // Opening the screen clears the new-level flag.
        VIPManager.IsNewLevel = false;
        NGUITools.SetActive(m_display_currency_premium_sale, CurrencyPremiumSale.IsAvailable);
        // The locked display and the unlocked display depend on Level being 0 or above 0, so
        // exactly one of them is active. The default display is likewise the opposite of the
        // max-level display.
        NGUITools.SetActive(m_display_vip_locked,            VIPManager.Level == 0);
        NGUITools.SetActive(m_display_vip_max_level,         VIPManager.IsMaxLevel);
        NGUITools.SetActive(m_display_vip_default,           !m_display_vip_max_level.activeSelf);
        NGUITools.SetActive(m_display_vip_unlocked,          VIPManager.Level > 0);
        NGUITools.SetActive(m_label_expired,                 VIPManager.SecondsRemaining <= 0);
        NGUITools.SetActive(m_label_timer_vip,               VIPManager.SecondsRemaining > 0);
        UIHelper.set_value(m_label_level_value, VIPManager.Level);
        UIHelper.set_loc(m_label_level, "LABEL_LEVEL", VIPManager.Level.ToString());

        // At max level the points label shows LABEL_MAX and the bar is full. Below max level it
        // shows current VIP points over the points needed for Level + 1, for example 40/100, and
        // the bar uses VIPManager.Progress.
        if (VIPManager.IsMaxLevel)
        {
            UIHelper.set_loc(m_label_points, "LABEL_MAX");
            m_progress_bar.fillAmount = 1;
        }
        else
        {
            UIHelper.set_value(m_label_points, $"{PlayerResourceManager.get_amount(PlayerResourceType.VIP)}/{VIPManager.get_required_points(VIPManager.Level + 1)}");
            m_progress_bar.fillAmount = (float)VIPManager.Progress;
        }

        m_scrollable_base.rebuild(fetch_data());
        start_timer();
    }

    /// <summary>
    /// Builds one entry per level from max(1, Level) up to MaxLevel inclusive. With MaxLevel 10,
    /// level 0 gives levels 1 to 10 (10 entries) and level 4 gives levels 4 to 10 (7 entries).
    /// </summary>
    protected override ISortable[] fetch_data()
    {
        if (!IsShowing) { return new ISortable[0]; }

        int max_level   = VIPManager.MaxLevel;
        var list        = new List<WidgetScrollableVIP.WidgetData>(max_level);

        for (int i = Mathf.Max(1, VIPManager.Level); i <= max_level; i++)
        {
            list.Add(new WidgetScrollableVIP.WidgetData(i));
        }

        return list.ToArray();
    }

    protected override void on_timer_changed()
    {
        base.on_timer_changed();
        // Sale visibility is checked on every tick, so the sale display hides when the sale ends
        // while the screen is open.
        NGUITools.SetActive(m_display_currency_premium_sale, CurrencyPremiumSale.IsAvailable);

        if (VIPManager.SecondsRemaining > 0)
        {
            UIHelper.set_timer(m_label_timer_sale, CurrencyPremiumSale.SecondsRemaining);
        }
    }

    /// <summary>
    /// When the countdown ends, the expired label and timer are toggled again and the timer
    /// restarts. fetch_seconds then switches from the VIP countdown to the sale countdown.
    /// </summary>
    protected override void on_timer_complete()
    {
        base.on_timer_complete();
        NGUITools.SetActive(m_label_expired,   VIPManager.SecondsRemaining <= 0);
        NGUITools.SetActive(m_label_timer_vip, VIPManager.SecondsRemaining > 0);
        start_timer();
    }

    /// <summary>
    /// Reassigns the base timer's label and seconds, so one base timer drives whichever countdown
    /// applies.
    /// </summary>
    protected override void fetch_seconds()
    {
        if (VIPManager.SecondsRemaining > 0)
        {
            m_label_timer = m_label_timer_vip;
            m_seconds = VIPManager.SecondsRemaining;
        }
        else
        {
            m_label_timer = m_label_timer_sale;
            m_seconds = CurrencyPremiumSale.SecondsRemaining;
        }
    }

    #endregion
}
