/*
 * Shows the soft currency earned while offline for the active lineage and lets the player collect
 * it or, in the Incent variant, double it with an incentive reward. Amounts and offline seconds
 * live in static per-lineage dictionaries, and show_if_pending opens the popup when the active
 * lineage's amount exceeds 1. On show, assign_variant picks the variant and refresh redraws
 * labels, colors and display groups, while input_coroutine can block input for a short time early
 * in a session. Collecting or declining zeroes the active lineage's entries through clear, so the
 * popup stops counting as pending.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PopupOfflineIncome : PopupBase
{
    /// <summary>
    /// Session age in seconds below which input_coroutine shows the loading display; it is also the
    /// loop's maximum number of one-second waits.
    /// </summary>
    private const double BUFFER = 30;
    /// <summary>
    /// Unscaled seconds after which the wait loop may end early, but only once Main.IsGamePlayable
    /// is true.
    /// </summary>
    private const double TIMEOUT = 5;



    /* OVERRIDES
     *
     *
     *
     *
     * PopupBase
     * PopupBase
     * PopupBase
     */
    protected override void Awake()
    {
        base.Awake();

        // ActiveVariant is static and outlives popup instances, so it is reset here to let the
        // first assign_variant make a fresh choice.
        ActiveVariant = Variant.Invalid;
    }

    /* DATA
     *
     *
     *
     *
     * Static
     * Static
     * Static
     */
    public static event System.Action on_decline_click_event;

    /* DATA
     *
     *
     *
     *
     * Private
     */
    private static Dictionary<LineageType, double> s_currency_soft = null;
    private static Dictionary<LineageType, double> s_seconds_offline = null;
    /// <summary>
    /// Stays true across popup instances after the reward doubled the amount, so a reshown popup
    /// keeps the success layout until clear runs.
    /// </summary>
    private static bool s_is_incent_successful = false;

    /* DATA
     *
     *
     *
     *
     * Private
     */
    [SerializeField] private WidgetFestivalDisplay m_widget_festival_display;
    [SerializeField] private GameObject m_display_content_background;
    [SerializeField] private GameObject m_display_loading;
    [SerializeField] private GameObject[] m_display_default;
    [SerializeField] private GameObject[] m_display_incent_offer;
    [SerializeField] private GameObject[] m_display_incent_success;
    [SerializeField] private GameObject[] m_display_vip;
    [SerializeField] private UILabel[] m_label_income_lineage;
    [SerializeField] private UILabel[] m_label_time;
    [SerializeField] private Color m_color_income_default = Color.white;
    [SerializeField] private Color m_color_incent_success = Color.white;
    [SerializeField] private Color m_color_vip_income_default = Color.white;
    [SerializeField] private Color m_color_vip_incent_success = Color.white;

    public static Variant ActiveVariant { get; private set; }

    public static Dictionary<LineageType, double> CurrencySoft
    {
        get
        {
            // Created on first access and passed to pad_missing_enums with 0, so the lookups by
            // KingdomManager.ActiveLineage in IsPending, refresh and clear use this padded
            // dictionary.
            if (s_currency_soft == null)
            {
                s_currency_soft = new Dictionary<LineageType, double>(4);
                GameHelperTycoon.pad_missing_enums(s_currency_soft, 0, false);
            }

            return s_currency_soft;
        }
    }

    public static bool IsPending
    {
        // The amount must be strictly above 1: an amount of exactly 1, or 0 after clear, is not
        // pending.
        get { return CurrencySoft[KingdomManager.ActiveLineage] > 1; }
    }

    public static Dictionary<LineageType, double> SecondsOffline
    {
        get
        {
            if (s_seconds_offline == null)
            {
                s_seconds_offline = new Dictionary<LineageType, double>(4);
                GameHelperTycoon.pad_missing_enums(s_seconds_offline, 0, false);
            }

            return s_seconds_offline;
        }
    }

    /* PUBLIC
     *
     *
     *
     *
     * Static
     * Static
     * Static
     */
    public enum Variant
    {
        Invalid = -1,
        Default = 0,
        Incent = 2
    }

    public static bool is_variant_available(Variant variant)
    {
        switch (variant)
        {
            // Both real variants report available, so a fresh choice in assign_variant sets
            // Default and then always replaces it with Incent.
            case Variant.Default: return true;
            case Variant.Incent: return true;

            default: return false;
        }
    }

    public static bool show_if_pending(UIShowSource source)
    {
        if (!IsPending)
        {
            return false;
        }

        // While the advisor gacha spin screen is active nothing is shown and the amount stays
        // pending for a later call.
        if (ScreenManager.is_active<ScreenAdvisorGachaSpin>())
        {
            return false;
        }

        PopupManager.show<PopupOfflineIncome>(SecondsOffline, source);
        return true;
    }

    /* PUBLIC
     *
     *
     *
     *
     * UI Event
     * UI Event
     * UI Event
     */
    public void on_collect_click()
    {
        ActiveVariant = Variant.Invalid;
        s_is_incent_successful = false;
        // clear zeroes the active lineage's amount and seconds, which makes IsPending false from
        // here on.
        clear();
        dismiss();
    }

    public void on_decline_click()
    {
        ActiveVariant = Variant.Invalid;
        clear();
        dismiss();

        // Only declining, including the back navigation, raises on_decline_click_event; collecting
        // does not.
        if (on_decline_click_event != null)
        {
            on_decline_click_event();
        }
    }

    public override bool navigate_backwards()
    {
        // A back navigation counts as a decline only when the base class accepts it.
        if (base.navigate_backwards())
        {
            on_decline_click();
            return true;
        }

        return false;
    }

    public override bool on_incent_complete(int points = 0)
    {
        // Rewards are handled only in the Incent variant; a points value of zero or less is
        // acknowledged with true but grants nothing.
        if (ActiveVariant != Variant.Incent)
        {
            return false;
        }

        if (points <= 0)
        {
            return true;
        }

        var lineage = KingdomManager.ActiveLineage;
        // The current amount is granted right away and the stored amount is then doubled for
        // display; e.g. 500 pending adds 500 now and the label then shows 1000.
        PlayerResourceManager.add_amount(KingdomManager.ActiveCurrencySoft, CurrencySoft[lineage], PlayerResourceSource.VideoOfflineIncome);
        CurrencySoft[lineage] *= 2;
        s_is_incent_successful = true;
        refresh();

        return true;
    }

    /* PRIVATE
     *
     *
     *
     *
     * Event Listener
     * Event Listener
     * Event Listener
     */
    protected override void on_show_start()
    {
        base.on_show_start();
        // The variant is chosen before the coroutine starts, because the coroutine checks
        // ActiveVariant after each wait.
        assign_variant();

        StartCoroutine(input_coroutine());
    }

    protected override void add_listeners()
    {
        base.add_listeners();

        FestivalManager.on_festival_state_changed_event += on_festival_state_changed_listener;
        SessionManager.OnApplicationPauseEvent += on_application_pause_listener;
    }

    /* PRIVATE
     *
     *
     *
     *
     * Misc
     * Misc
     * Misc
     */
    private void assign_variant()
    {
        // After a successful reward the popup reopens in Incent so populate_incent shows the
        // success layout.
        if (s_is_incent_successful)
        {
            ActiveVariant = Variant.Incent;
            refresh();
            return;
        }

        // A variant kept from an earlier show is reused unchanged.
        if (ActiveVariant != Variant.Invalid)
        {
            refresh();
            return;
        }

        ActiveVariant = Variant.Default;

        if (is_variant_available(Variant.Incent))
        {
            ActiveVariant = Variant.Incent;
        }

        refresh();
    }

    private void clear()
    {
        s_is_incent_successful = false;

        var lineage = KingdomManager.ActiveLineage;
        CurrencySoft[lineage] = 0;
        SecondsOffline[lineage] = 0;
    }

    private void populate_default()
    {
        NGUITools.SetActive(m_display_content_background, false);
        NGUITools.SetActive(m_display_default, true);
    }

    private void populate_incent()
    {
        // Before success the offer is shown over the content background; after success the
        // background and offer hide and the default and success groups show.
        NGUITools.SetActive(m_display_content_background, !s_is_incent_successful);
        NGUITools.SetActive(m_display_default, s_is_incent_successful);
        NGUITools.SetActive(m_display_incent_offer, !s_is_incent_successful);
        NGUITools.SetActive(m_display_incent_success, s_is_incent_successful);
    }

    private void refresh()
    {
        var c = Color.white;

        // The VIP color pair applies whenever the VIP offline-income coefficient is positive, and
        // the success flag picks within each pair.
        if (VIPManager.CoefficientOfflineIncome > 0)
        {
            c = s_is_incent_successful ? m_color_vip_incent_success : m_color_vip_income_default;
        }
        else
        {
            c = s_is_incent_successful ? m_color_incent_success : m_color_income_default;
        }

        var lineage = KingdomManager.ActiveLineage;
        UIHelper.set_timer(m_label_time, SecondsOffline[lineage]);
        UIHelper.set_value(m_label_income_lineage, StringDefinitions.build_string(KingdomManager.CURRENCY_SOFT[lineage], CurrencySoft[lineage]), c);

        // Every group is hidden first so only the active variant's populate method turns its
        // groups on; with Invalid only the VIP group can remain visible.
        NGUITools.SetActive(m_display_content_background, false);
        NGUITools.SetActive(m_display_default, false);
        NGUITools.SetActive(m_display_incent_offer, false);
        NGUITools.SetActive(m_display_incent_success, false);
        NGUITools.SetActive(m_display_vip, VIPManager.CoefficientOfflineIncome > 0);

        switch (ActiveVariant)
        {
            case Variant.Default: populate_default(); break;
            case Variant.Incent: populate_incent(); break;
        }
    }

    private void on_festival_state_changed_listener()
    {
        if (m_widget_festival_display != null)
        {
            m_widget_festival_display.show();
        }
    }

    private IEnumerator input_coroutine()
    {
        disable_input(this);
        var time_start = Time.unscaledTime;
        // With a session younger than 30 seconds and no success yet the loop runs up to 30
        // one-second waits; otherwise count is 0 and input is re-enabled immediately.
        var count = (Main.SecondsCurrentSession < BUFFER && !s_is_incent_successful) ? BUFFER : 0;
        NGUITools.SetActive(m_display_loading, true);

        for (int i = 0; i < count; ++i)
        {
            yield return GameHelper.WAIT_FOR_SECOND;

            // Each second the variant is re-chosen unless it is already Incent.
            if (ActiveVariant != Variant.Incent)
            {
                ActiveVariant = Variant.Invalid;
                assign_variant();
            }

            var unscaled_time = Time.unscaledTime;

            // The loop ends once the game is playable and more than 5 unscaled seconds passed, or
            // after the first second in the editor; if the game never becomes playable it runs all
            // 30 waits.
            if (Main.IsGamePlayable && ((unscaled_time - time_start) > TIMEOUT || Application.isEditor))
            {
                break;
            }
        }

        NGUITools.SetActive(m_display_loading, false);
        enable_input(this);
    }

    private void on_application_pause_listener(bool is_new_session_on_return)
    {
        // The popup is dismissed without clear, so the amounts stay pending for the next show.
        dismiss();
    }
}
