/*
 * Confirms a prestige for the active lineage, showing the prestige currency gained, the profit
 * bonus and the potential display that fits the player's advisor perk and VIP state. The free path
 * dismisses every popup, goes back to ScreenMap and only then calls perform_prestige(true). The
 * premium path goes straight to claim_with_premium_currency when a prestige token is held, and
 * otherwise asks through PopupConfirmationPremium first. It removes the premium price, calls
 * perform_prestige(false) and opens ScreenPrestige. Both paths do nothing while a prestige is
 * already occurring.
 */
using UnityEngine;

public class PopupPrestigeConfirmation : PopupBase
{
    /* PUBLIC
     *
     *
     *
     *
     * Properties
     * Properties
     * Properties
     */
    public Transform ButtonClaimTransform
    {
        get { return m_button_claim.transform; }
    }

    public Transform DisplayExchangeTransform
    {
        get { return m_display_exchange.transform; }
    }

    /* DATA
     *
     *
     *
     *
     * Private
     */
    [SerializeField] private WidgetPlayerResource m_widget_player_resource;
    [SerializeField] private UIButton m_button_claim;
    [SerializeField] private UIButton m_button_claim_premium;
    [SerializeField] private UILabel m_label_profit_percent_bonus;
    [SerializeField] private UILabel m_label_premium_currency_price;
    [SerializeField] private TweenScale m_tween_button_claim;
    [SerializeField] private TweenScale m_tween_button_claim_premium;
    [SerializeField] private GameObject m_display_exchange;
    [SerializeField] private GameObject m_display_potential;
    [SerializeField] private GameObject m_display_potential_advisor;
    [SerializeField] private GameObject m_display_potential_advisor_vip;
    [SerializeField] private GameObject m_display_potential_vip;
    [SerializeField] private GameObject[] m_display_tournament_active;
    [SerializeField] private UILabel[] m_label_potential_prestige;

    /* UI EVENT
     *
     *
     *
     *
     * Public
     * Public
     * Public
     */
    public virtual void on_claim_and_reset()
    {
        if (PlayerManager.IsPrestigeOccurring)
        {
            return;
        }

        // The nested callbacks order the steps: the popups close, the ScreenMap screen is reached
        // and only then does the prestige run.
        PopupManager.dismiss_all(() =>
        {
            ScreenManager.go_back_to<ScreenMap>(() =>
            {
                PlayerManager.perform_prestige(true);
            });
        });
    }

    public virtual void on_claim_with_premium_currency()
    {
        if (PlayerManager.IsPrestigeOccurring)
        {
            return;
        }

        // Holding at least one prestige token skips both the price check and the confirmation
        // prompt.
        if (PlayerResourceManager.has_amount(PlayerResourceType.TokenPrestige, 1))
        {
            claim_with_premium_currency();
            return;
        }

        // Without enough premium currency the player is sent to PopupNotEnoughCurrencyPremium and
        // no prestige starts.
        if (!PlayerResourceManager.has_amount(PlayerManager.PremiumPrestigePrice))
        {
            PopupManager.show<PopupNotEnoughCurrencyPremium>(PlayerManager.PremiumPrestigePrice,
                                                             UIShowSource.PopupPrestigeConfirmationButtonNoReset);

            return;
        }

        var resource_type = KingdomManager.ActiveCurrencyPrestige;
        var resource_string = StringDefinitions.DISPLAY_NAMES_PLAYER_RESOURCE_PLURAL[resource_type];
        var potential_prestige = PlayerManager.get_potential_currency_prestige();
        // The prompt text combines the price, the plural name of the prestige currency, the
        // potential prestige amount and the resulting income bonus percent.
        var profit_percentage = PlayerManager.get_prestige_income_bonus(KingdomManager.ActiveLineage, potential_prestige);
        
        var description_left = Localization.Format(
            "DESCRIPTION_CONFIRM_PURCHASE_PRESTIGE_00",
            StringDefinitions.build_string(PlayerManager.PremiumPrestigePrice),
            resource_string);
        var description_right = Localization.Format(
            "DESCRIPTION_CONFIRM_PURCHASE_PRESTIGE_01",
            StringDefinitions.build_percent(profit_percentage),
            StringDefinitions.double_to_string(potential_prestige),
            resource_string);
        
        PopupManager.show<PopupConfirmationPremium>(Localization.Get("TITLE_CONFIRM_PREMIUM_PRESTIGE"),
                                                    description_left,
                                                    description_right,
                                                    UIShowSource.PopupPrestigeConfirmationButtonNoReset);

        // OnConfirm is set after the confirmation popup is shown, and claim_with_premium_currency
        // runs when that popup is confirmed.
        PopupConfirmationPremium.OnConfirm = claim_with_premium_currency;
    }

    /* OVERRIDES
     *
     *
     *
     *
     * PopupBase
     * PopupBase
     * PopupBase
     */
    public override bool navigate_backwards()
    {
        if (base.navigate_backwards())
        {
            // A back navigation accepted by the base class is handled as a dismiss click.
            on_dismiss_click();
            return true;
        }

        return false;
    }

    protected override void on_show_start()
    {
        base.on_show_start();

        var lineage_type = KingdomManager.ActiveLineage;
        // The potential prestige for the active lineage feeds both the gain label and the profit
        // bonus label.
        var prestige = PlayerManager.get_potential_currency_prestige(lineage_type);
        var resource_type = KingdomManager.ActiveCurrencyPrestige;
        UIHelper.set_value(m_label_potential_prestige, string.Format("+ {0}", StringDefinitions.build_string(resource_type, prestige)));
        UIHelper.set_loc(m_label_profit_percent_bonus, "PHRASE_PROFITS_DELTA", StringDefinitions.build_percent(PlayerManager.get_prestige_income_bonus(lineage_type, prestige)));

        var has_vip = (VIPManager.CoefficientCurrencyPrestige > 0);
        var has_advisor = AdvisorManager.is_perk_active(PerkType.PrestigePotency, lineage_type);
        // Holding any prestige token labels the premium button as free and shows the player
        // resource widget.
        var is_free = PlayerResourceManager.get_amount(PlayerResourceType.TokenPrestige) > 0;
        UIHelper.set_value(m_label_premium_currency_price, is_free ? Localization.Get("LABEL_FREE") : StringDefinitions.double_to_string(PlayerManager.PremiumPrestigePrice.Amount, 2));
        NGUITools.SetActive(m_widget_player_resource, is_free);

        // All four potential displays are hidden and then exactly one is shown, because the four
        // branches below cover every advisor and VIP combination.
        NGUITools.SetActive(m_display_potential_advisor, false);
        NGUITools.SetActive(m_display_potential_advisor_vip, false);
        NGUITools.SetActive(m_display_potential, false);
        NGUITools.SetActive(m_display_potential_vip, false);

        if (has_advisor && !has_vip)
        {
            NGUITools.SetActive(m_display_potential_advisor, true);
        }
        else if (has_advisor && has_vip)
        {
            NGUITools.SetActive(m_display_potential_advisor_vip, true);
        }
        else if (!has_advisor && !has_vip)
        {
            NGUITools.SetActive(m_display_potential, true);
        }
        else if (!has_advisor && has_vip)
        {
            NGUITools.SetActive(m_display_potential_vip, true);
        }

        // When opened from the tournament prestige confirmation, the premium claim button is made
        // unavailable and the tournament displays are shown.
        var show_button_claim = ShowSource != UIShowSource.PopupTournamentPrestigeConfirm;
        m_button_claim_premium.IsAvailable = show_button_claim;
        NGUITools.SetActive(m_display_tournament_active, !show_button_claim);
        // The premium button pulses once the player has prestiged Earth at least once, outside the
        // tournament source; otherwise the regular claim button pulses.
        var has_prestiged = show_button_claim && Statistics.get_num_prestiges(LineageType.Earth) > 0;
        m_tween_button_claim_premium.enabled = has_prestiged;
        m_tween_button_claim.enabled = !has_prestiged;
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
    private void claim_with_premium_currency()
    {
        // The prestige is performed only if the price could be removed; otherwise the player is
        // sent to the not-enough-currency popup and this popup stays open.
        if (PlayerResourceManager.remove_amount(PlayerManager.PremiumPrestigePrice, PlayerResourceSource.Prestige))
        {
            PlayerManager.perform_prestige(false);
        }
        else
        {
            PopupManager.show<PopupNotEnoughCurrencyPremium>(PlayerManager.PremiumPrestigePrice,
                                                             UIShowSource.PopupPrestigeConfirmationButtonNoReset);

            return;
        }

        // The popup closes only after a successful removal, and then the prestige screen opens.
        dismiss();
        ScreenManager.show<ScreenPrestige>(UIShowSource.PopupPrestigeConfirmationButtonNoReset);
    }
}
