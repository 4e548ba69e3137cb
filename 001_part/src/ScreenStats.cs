/*
 * Fills a statistics screen for the active lineage with the current income, prestige currency and
 * bonus, totals for franchises and houses, record values for levels and kingdoms, and advisor
 * picks. The screen calls refresh every time it is shown, and refresh writes every label in one
 * pass from the manager and statistics classes. Three private scans over AdvisorManager.Advisors
 * choose the newest, the most used and the least used unlocked advisor. When a scan finds no
 * unlocked advisor it returns null, and refresh shows the localized LABEL_NONE text for that
 * label.
 */
using UnityEngine;

/*==========================================================================================================================================

    # Instances:

        - Home: [Hud -> BottomRight -> ButtonHome -> ScreenHome -> DisplayDefault -> ButtonStats]

    # Prefab:

        - Home: [UI/Prefabs/Screens/Tycoon/ScreenStats.prefab]

    # Description:

        - Display useful statistics about your game.

==========================================================================================================================================*/

public class ScreenStats : ScreenBase
{
    #region Fields

    /// <summary>
    /// These labels are assigned in the inspector, and refresh is the only method that writes them,
    /// so none of them holds state between refreshes.
    /// </summary>
    [SerializeField] private UILabel m_label_income_per_second;
    [SerializeField] private UILabel m_label_num_franchises_current;
    [SerializeField] private UILabel m_label_currency_prestige;
    [SerializeField] private UILabel m_label_currency_prestige_value;
    [SerializeField] private UILabel m_label_currency_prestige_bonus;
    [SerializeField] private UILabel m_label_currency_prestige_bonus_value;
    [SerializeField] private UILabel m_label_income_earned;
    [SerializeField] private UILabel m_label_num_franchises_purchased;
    [SerializeField] private UILabel m_label_income_per_second_max;
    [SerializeField] private UILabel m_label_franchise_level_max;
    [SerializeField] private UILabel m_label_kingdom_max;
    [SerializeField] private UILabel m_label_income_per_second_kingdom;
    [SerializeField] private UILabel m_label_num_houses_purchased;
    [SerializeField] private UILabel m_label_num_advisors;
    [SerializeField] private UILabel m_label_advisor_most_recent;
    [SerializeField] private UILabel m_label_advisor_favorite;
    [SerializeField] private UILabel m_label_advisor_least_favorite;

    #endregion

    #region Unity API

    /// <summary>
    /// Dismisses this screen first and then shows the achievements screen, passing this button as
    /// the show source.
    /// </summary>
    public void on_achievements_click()
    {
        dismiss();
        ScreenManager.show<ScreenAchievements>(UIShowSource.ScreenStatsButtonAchievements);
    }

    public override void refresh()
    {
        base.refresh();
        // The lineage is read once here. Every per-lineage lookup below uses it, so all labels in
        // one refresh describe the same lineage.
        LineageType     lineage_type        = KingdomManager.ActiveLineage;
        PlayerResourceType  currency_soft       = KingdomManager.CURRENCY_SOFT[lineage_type];
        PlayerResourceType  currency_prestige   = KingdomManager.CURRENCY_PRESTIGE[lineage_type];
        UIHelper.set_value(m_label_income_per_second, currency_soft, BuildingManager.IncomePerSecond);

        UIHelper.set_value(m_label_num_franchises_current, BuildingManager.get_purchased_count(lineage_type, BuildingType.Franchise));
        // Both prestige phrases receive the plural display name of the lineage's prestige currency
        // as their format argument.
        UIHelper.set_loc(m_label_currency_prestige, "PHRASE_CURRENT_PRESTIGE_CURRENCY", StringDefinitions.DISPLAY_NAMES_PLAYER_RESOURCE_PLURAL[currency_prestige]);
        UIHelper.set_value(m_label_currency_prestige_value, currency_prestige, PlayerResourceManager.get_amount(currency_prestige));
        UIHelper.set_loc(m_label_currency_prestige_bonus, "PHRASE_CURRENT_PRESTIGE_CURRENCY_BONUS", StringDefinitions.DISPLAY_NAMES_PLAYER_RESOURCE_PLURAL[currency_prestige]);
        UIHelper.set_percent(m_label_currency_prestige_bonus_value, PlayerManager.get_prestige_income_bonus(lineage_type));
        UIHelper.set_value(m_label_income_earned, currency_soft, Statistics.get_num_acquired(currency_soft));

        // Franchises

        UIHelper.set_value(m_label_num_franchises_purchased, Statistics.get_num_purchases(lineage_type, BuildingType.Franchise));
        UIHelper.set_value(m_label_income_per_second_max, currency_soft, BuildingManager.MaxIncomePerSecond);

        // Invalid means no franchise level has been recorded for this lineage. In that case the
        // label shows LABEL_NONE. Otherwise it shows the level, then a semicolon, then the
        // franchise's display name, for example "12; " followed by that name.
        FranchiseType franchise_type_max_level = Statistics.get_max_level_franchise_type(lineage_type);

        if (franchise_type_max_level == FranchiseType.Invalid)
        {
            UIHelper.set_loc(m_label_franchise_level_max, "LABEL_NONE");
        }
        else
        {
            UIHelper.set_value(m_label_franchise_level_max,
                $"{Statistics.get_max_level_franchise(lineage_type)}; {StringDefinitions.DISPLAY_NAMES_FRANCHISE[franchise_type_max_level]}");
        }

        UIHelper.set_value(m_label_kingdom_max, StringDefinitions.DISPLAY_NAMES_KINGDOM[KingdomManager.get_max_kingdom_unlocked(lineage_type)]);

        // Finds the kingdom that holds the recorded income record. The amount shown is that
        // kingdom's income per second as BuildingManager reports it now, formatted in the soft
        // currency and followed by the kingdom's name.
        KingdomType kingdom_type_max_income_per_second = Statistics.get_max_income_per_second_kingdom_type(lineage_type);
        double      kingdom_max_income_per_second      = BuildingManager.get_income_per_second(kingdom_type_max_income_per_second);
        string      kingdom_max_income_per_second_str  = StringDefinitions.build_string(currency_soft, kingdom_max_income_per_second);

        UIHelper.set_value(m_label_income_per_second_kingdom,
            $"{kingdom_max_income_per_second_str}; {StringDefinitions.DISPLAY_NAMES_KINGDOM[kingdom_type_max_income_per_second]}");

        // Houses

        UIHelper.set_value(m_label_num_houses_purchased, Statistics.get_num_purchases(lineage_type, BuildingType.House));

        // Advisors

        UIHelper.set_value(m_label_num_advisors, AdvisorManager.NumAdvisorsUnlocked);

        // Each of the three lookups returns null when no advisor is unlocked, and the label then
        // falls back to the localized LABEL_NONE text.
        AdvisorBase advisor_newest = get_newest_advisor();
        UIHelper.set_value(m_label_advisor_most_recent, advisor_newest != null ? advisor_newest.DisplayName : Localization.Get("LABEL_NONE"));

        AdvisorBase advisor_favorite = get_favorite_advisor();
        UIHelper.set_value(m_label_advisor_favorite, advisor_favorite != null ? advisor_favorite.DisplayName : Localization.Get("LABEL_NONE"));

        AdvisorBase advisor_least_favorite = get_least_favorite_advisor();
        // The least favorite is hidden when it is the same object as the favorite, so one unlocked
        // advisor is not listed as both. With only advisor A unlocked, both scans return A, so
        // this label shows LABEL_NONE.
        UIHelper.set_value(m_label_advisor_least_favorite, (advisor_least_favorite != null && advisor_least_favorite != advisor_favorite) ? advisor_least_favorite.DisplayName : Localization.Get("LABEL_NONE"));
    }

    #endregion

    #region Handlers

    /// <summary>
    /// The base show logic runs first, and then every label is rebuilt, so the screen never shows
    /// values left over from an earlier opening.
    /// </summary>
    protected override void on_show_start()
    {
        base.on_show_start();
        refresh();
    }

    #endregion

    ////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////

    #region Private

    private AdvisorBase get_favorite_advisor()
    {
        // Linear scan that skips locked advisors and keeps the one with the highest
        // SecondsActivated. Because the comparison is strict, a tie keeps whichever advisor comes
        // earlier in the list.
        AdvisorBase result  = null;
        var         list    = AdvisorManager.Advisors;
        int         count   = list.Count;

        for (int i = 0; i < count; i++)
        {
            AdvisorBase check = list[i];
            if (!check.IsUnlocked)
            {
                continue;
            }

            if (result == null)
            {
                result = check;
            }
            else if (check.SecondsActivated > result.SecondsActivated)
            {
                result = check;
            }
        }

        return result;
    }

    /// <summary>
    /// Keeps the unlocked advisor with the lowest SecondsActivated and breaks ties by the smaller
    /// TimeUnlocked. Example: A and B both have 100 seconds and B was unlocked earlier, so the
    /// result is B. In that same case get_favorite_advisor returns A, the first in list order.
    /// </summary>
    private AdvisorBase get_least_favorite_advisor()
    {
        AdvisorBase result  = null;
        var         list    = AdvisorManager.Advisors;
        int         count   = list.Count;

        for (int i = 0; i < count; i++)
        {
            AdvisorBase check = list[i];
            if (!check.IsUnlocked)
            {
                continue;
            }

            if (result == null)
            {
                result = check;
            }
            else if (check.SecondsActivated < result.SecondsActivated)
            {
                result = check;
            }
            else if (check.SecondsActivated == result.SecondsActivated && check.TimeUnlocked < result.TimeUnlocked)
            {
                result = check;
            }
        }

        return result;
    }

    /// <summary>
    /// Keeps the unlocked advisor with the largest TimeUnlocked. Because the comparison is strict,
    /// equal times keep the advisor that comes earlier in the list.
    /// </summary>
    private AdvisorBase get_newest_advisor()
    {
        AdvisorBase result  = null;
        var         list    = AdvisorManager.Advisors;
        int         count   = list.Count;

        for (int i = 0; i < count; i++)
        {
            AdvisorBase check = list[i];
            if (!check.IsUnlocked)
            {
                continue;
            }

            if (result == null)
            {
                result = check;
            }
            else if (check.TimeUnlocked > result.TimeUnlocked)
            {
                result = check;
            }
        }

        return result;
    }

    #endregion
}
