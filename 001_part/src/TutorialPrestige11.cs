/*
 * Final step. It waits for a prestige completion flagged as a reset, then tries to show itself on
 * a map screen show, a prestige screen dismissal or a TutorialPrestige10 dismissal. Nothing may be
 * active and the map must be showing the Dust Valley kingdom. It then focuses a franchise socket
 * there and highlights it with the combined prestige and perk income multiplier. Players with more
 * than one Earth prestige skip it and TutorialPrestige12.
 */
using System;
using UnityEngine;

public class TutorialPrestige11 : TutorialInteractionHighlight
{
    [SerializeField] private GameObject m_display_multiplier;
    [SerializeField] private UILabel m_label_profit_multiplier;

    /// <summary>
    /// Set only by on_player_prestige_complete_listener. Every show attempt does nothing until a
    /// completed prestige has reported is_reset as true.
    /// </summary>
    private static bool s_is_pending = false;

    public static void register()
    {
        if (TutorialManager.is_complete<TutorialPrestige11>()) { return; }

        PlayerManager.on_player_prestige_complete_event += on_player_prestige_complete_listener;
        ScreenBase.on_screen_show_event += on_screen_show_listener;
        ScreenBase.on_screen_dismiss_event += on_screen_dimiss_listener;
        TutorialBase.on_tutorial_dismiss_event += on_tutorial_dimiss_listener;
    }

    public void on_socket_click()
    {
        // Calls the for-sale click on the first focused building info when one exists. Either way
        // the tutorial then dismisses.
        if (TutorialManager.FocusBuildingInfo.is_index_valid(0))
        { TutorialManager.FocusBuildingInfo[0].on_for_sale_click(); }

        dismiss();
    }

    protected override void on_show_start()
    {
        base.on_show_start();

        if (TutorialManager.FocusMapSocket.is_index_valid(0))
        { TutorialManager.FocusMapSocket[0].toggle_widgets(true); }

        // The income bonus is multiplied by the perk income total, with the perk total floored at
        // 1 so a small value cannot shrink the shown multiplier. For example, a bonus of 2.0 with
        // a perk total of 0.5 shows 2.0, and with a perk total of 1.5 shows 3.0.
        double profit_multiplier =
            PlayerManager.get_prestige_income_bonus(LineageType.Earth) *
            Math.Max(1.0d, PerkManager.get_total_value(PerkType.Income, LineageType.Earth));
        string profit_multiplier_string = StringDefinitions.build_percent(profit_multiplier);

        UIHelper.set_loc(m_label_profit_multiplier, "PHRASE_PROFIT_MULTIPLIER", profit_multiplier_string);

        NGUITools.SetActive(m_display_multiplier, true);
    }

    protected override Transform fetch_widget_transform(int index)
    {
        // The highlight target comes from the socket focused in unsubscribe_and_show, fetched by
        // index through TutorialManager.
        return TutorialManager.fetch_socket_transform(index);
    }

    private static void on_player_prestige_complete_listener(
        bool is_reset,
        PlayerResourceDelta currency_prestige_delta)
    {
        // Overwritten on every prestige completion, so a later completion with is_reset false
        // clears the pending state again.
        s_is_pending = is_reset;
    }

    private static void on_screen_show_listener(ScreenBase screen)
    {
        if (screen as ScreenMap != null) { unsubscribe_and_show(); }
    }

    private static void on_screen_dimiss_listener(ScreenBase screen)
    {
        if (screen as ScreenPrestige != null) { unsubscribe_and_show(); }
    }

    private static void on_tutorial_dimiss_listener(TutorialBase tutorial)
    {
        if (tutorial as TutorialPrestige10 != null) { unsubscribe_and_show(); }
    }

    private static void unsubscribe_and_show()
    {
        // The three triggers share this method, and the checks below make it run only once the
        // reset prestige, a free tutorial slot and the Dust Valley map view all line up.
        if (!s_is_pending) { return; }

        if (TutorialManager.is_any_active()) { return; }

        ScreenMap screen_map = ScreenManager.get<ScreenMap>();
        if (screen_map == null) { return; }
        // The socket is in Dust Valley, so wait until that kingdom is in view.
        if (screen_map.VisibleKingdomType != KingdomType.DustValley) { return; }

        // All four subscriptions are removed before focusing, so even if no socket is found below,
        // no later event retries this step.
        PlayerManager.on_player_prestige_complete_event -= on_player_prestige_complete_listener;
        ScreenBase.on_screen_show_event -= on_screen_show_listener;
        ScreenBase.on_screen_dismiss_event -= on_screen_dimiss_listener;
        TutorialBase.on_tutorial_dismiss_event -= on_tutorial_dimiss_listener;

        // Clears the previous focus so FocusMapSocket only holds the result of the focus_on_socket
        // call below.
        TutorialManager.clear_focus();

        TutorialManager.focus_on_socket<TutorialPrestige11>(
            BuildingType.Franchise,
            KingdomType.DustValley,
            FranchiseType.Invalid,
            false);
        // If no socket was focused, nothing is shown or skipped.
        if (!TutorialManager.FocusMapSocket.is_index_valid(0)) { return; }

        if (Statistics.get_num_prestiges(LineageType.Earth) > 1)
        {
            // Custom support for sub-lineages: skip this tutorial.
            TutorialManager.skip<TutorialPrestige11>();
            TutorialManager.skip<TutorialPrestige12>();
        }
        else
        {
            TutorialManager.show<TutorialPrestige11>();
        }
    }
}
