/*
 * Grants enough gold empire currency for the first gilded upgrades of the first franchise in the
 * active lineage's first kingdom, and shows the grant with flyoffs. unsubscribe_and_show runs when
 * the gold empire screen opens or TutorialGoldEmpire01 is dismissed. It works out the price into
 * s_upgrade_price, which on_show_start reads for the label and the grant. If the player has
 * already spent this currency, it skips the whole chain instead.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialGoldEmpire02 : TutorialBase
{
    /// <summary>
    /// Margin added on top of the summed gilded costs.
    /// </summary>
    const double EXTRA_CURRENCY_GOLD_EMPIRE = 100;

    [SerializeField]
    private UIButton m_button_continue;

    [SerializeField]
    private UILabel m_label_currency;

    [SerializeField]
    private Transform m_flyoff_origin;

    public static void register()
    {
        if (TutorialManager.is_complete<TutorialGoldEmpire02>())
        {
            return;
        }

        ScreenBase.on_screen_show_event += on_screen_show_listener;
        TutorialBase.on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
    }

    protected override void on_show_start()
    {
        base.on_show_start();

        m_button_continue.IsAvailable = false;

        UIHelper.set_loc(m_label_currency, "TUTORIAL_GOLD_EMPIRE_02", s_upgrade_price);

        // Marks this step skipped as soon as it shows, before the grant and flyoffs run.
        TutorialManager.skip<TutorialGoldEmpire02>();
        PlayerResourceManager.add_amount(PlayerResourceType.CurrencyGoldEmpire, s_upgrade_price, PlayerResourceSource.Tutorial);

        float duration = FlyoffManager.show_player_resource_flyoffs(this, PlayerResourceType.CurrencyGoldEmpire, s_upgrade_price, 1.0f, m_flyoff_origin, false);
        // Keeps the continue button disabled until the flyoffs have had time to finish.
        GameHelper.wait_to_call(this, on_flyoffs_complete, duration, false);
    }

    void on_flyoffs_complete()
    {
        m_button_continue.IsAvailable = true;
    }

    static void on_screen_show_listener(ScreenBase screen)
    {
        if (screen is ScreenGoldEmpire)
        {
            unsubscribe_and_show();
        }
    }

    static void on_tutorial_dismiss_listener(TutorialBase tutorial)
    {
        if (tutorial is TutorialGoldEmpire01)
        {
            unsubscribe_and_show();
        }
    }

    static void unsubscribe_and_show()
    {
        // Doesn't interrupt another active tutorial; the listeners stay, so a later screen show or
        // dismissal retries.
        if (TutorialManager.is_any_active())
        {
            return;
        }

        List<BuildingFranchise> franchises = BuildingManager.get_franchises(KingdomManager.KINGDOMS[KingdomManager.ActiveLineage].first());
        if (franchises.Count == 0)
        {
            return;
        }

        BuildingFranchise franchise = franchises[0];
        // Needs the franchise bought at least once and at least two gold empire tiers, because
        // tier index 1 is read below.
        if (Statistics.get_num_purchases(franchise.FranchiseType) == 0 || franchise.Definition.TiersGoldEmpire.Length < 2)
        {
            return;
        }

        // Spending the currency means the player already used the feature, so all five gold empire
        // steps are marked skipped.
        if (Statistics.get_num_spent(PlayerResourceType.CurrencyGoldEmpire) > 0)
        {
            TutorialManager.skip<TutorialGoldEmpire00>();
            TutorialManager.skip<TutorialGoldEmpire01>();
            TutorialManager.skip<TutorialGoldEmpire02>();
            TutorialManager.skip<TutorialGoldEmpire03>();
            TutorialManager.skip<TutorialGoldEmpire04>();

            return;
        }

        s_upgrade_price = EXTRA_CURRENCY_GOLD_EMPIRE;
        // Sums gilded costs from the tier-1 level down to just above the current gilded level:
        // tier level 10 and gilded level 7 add the costs for 10, 9 and 8 to the 100. At or above
        // the tier level, only 100 remains.
        for (int i = franchise.Definition.TiersGoldEmpire[1].Level; i > franchise.GildedLevel; --i)
        {
            s_upgrade_price += franchise.Definition.get_gilded_upgrade_cost(i);
        }

        // A player who already holds that much needs no grant, so the step isn't shown.
        if (PlayerResourceManager.has_amount(PlayerResourceType.CurrencyGoldEmpire, s_upgrade_price))
        {
            return;
        }

        ScreenBase.on_screen_show_event -= on_screen_show_listener;
        TutorialBase.on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;

        // This step can start from the screen show without the earlier two having run, so they are
        // marked skipped.
        TutorialManager.skip<TutorialGoldEmpire00>();
        TutorialManager.skip<TutorialGoldEmpire01>();

        TutorialManager.show<TutorialGoldEmpire02>();
    }

    /// <summary>
    /// Shared between the static check and the shown instance; it is set just before show.
    /// </summary>
    static double s_upgrade_price = 0;
}
