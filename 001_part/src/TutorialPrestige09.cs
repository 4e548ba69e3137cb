/*
 * Shown once ScreenPrestige reports that its prestige effects are complete, provided
 * TutorialPrestige04 is complete. It highlights the first perk widget and displays the current
 * Earth prestige income bonus. Any change to prestige currency dismisses it and returns to the
 * map. A player who has already spent CurrencyPrestigeA gets this step and TutorialPrestige10
 * skipped.
 */
using UnityEngine;

public class TutorialPrestige09 : TutorialInteractionHighlight
{
    [SerializeField] private GameObject m_display_multiplier;
    [SerializeField] private UILabel m_label_profit_multiplier;

    public static void register()
    {
        if (TutorialManager.is_complete<TutorialPrestige09>()) { return; }

        ScreenPrestige.on_prestige_effects_complete_event += on_prestige_effects_complete_listener;
    }

    protected override void on_show_start()
    {
        base.on_show_start();

        double profit_multiplier = PlayerManager.get_prestige_income_bonus(LineageType.Earth);
        // The Earth prestige income bonus is formatted with build_percent and placed into the
        // localized PHRASE_PROFIT_MULTIPLIER text.
        string profit_multiplier_string = StringDefinitions.build_percent(profit_multiplier);

        UIHelper.set_loc(m_label_profit_multiplier, "PHRASE_PROFIT_MULTIPLIER", profit_multiplier_string);

        NGUITools.SetActive(m_display_multiplier, true);
    }

    protected override void on_dismiss_start()
    {
        base.on_dismiss_start();

        // Matches add_listeners, so a later prestige currency change does not call dismiss and
        // go_back_to again.
        PlayerResource.on_currency_prestige_changed_event -= on_currency_prestige_changed_listener;
    }

    protected override void add_listeners()
    {
        base.add_listeners();

        PlayerResource.on_currency_prestige_changed_event += on_currency_prestige_changed_listener;
    }

    protected override Transform fetch_widget_transform(int index)
    {
        ScreenPrestige screen_prestige = ScreenManager.get<ScreenPrestige>();
        if (screen_prestige == null) { return null; }

        // The first entry of the sorted perk list is the target. The result is checked for null
        // below, to cover a screen with no perks.
        WidgetScrollablePerk widget_scrollable_perk =
            screen_prestige.get_sorted_component_list<WidgetScrollablePerk>()
            .first();
        if (widget_scrollable_perk == null) { return null; }

        UIHelper.restore_buttons(widget_scrollable_perk);

        return widget_scrollable_perk.transform;
    }

    private void on_currency_prestige_changed_listener(
        PlayerResource player_resource,
        double delta,
        PlayerResourceSource source)
    {
        // Any prestige currency change, such as paying for a perk, ends the step and navigates
        // back to ScreenMap.
        dismiss();

        ScreenManager.go_back_to<ScreenMap>();
    }

    private static void on_prestige_effects_complete_listener()
    {
        unsubscribe_and_show();
    }

    private static void unsubscribe_and_show()
    {
        ScreenPrestige screen_prestige = ScreenManager.get<ScreenPrestige>();
        // Without a ScreenPrestige, this returns and stays subscribed for the next
        // effects-complete event.
        if (screen_prestige == null) { return; }

        // Keeps the order: this step never starts before step 04 reports complete.
        if (!TutorialManager.is_complete<TutorialPrestige04>()) { return; }

        ScreenPrestige.on_prestige_effects_complete_event -= on_prestige_effects_complete_listener;

        // Having already spent prestige currency means the perk purchase is known, so both perk
        // steps are skipped.
        if (Statistics.get_num_spent(PlayerResourceType.CurrencyPrestigeA) > 0.0d)
        {
            TutorialManager.skip<TutorialPrestige09>();
            TutorialManager.skip<TutorialPrestige10>();
        }
        else
        {
            TutorialManager.show<TutorialPrestige09>();
        }
    }
}
