/*
 * Notifies the player when a prestige becomes worthwhile in some lineage. IsSchedulable scans the
 * lineages and stores the first qualifying one in m_lineage_type. TickerText and OriginalFireTime
 * read that field, so IsSchedulable must run before them; until it finds a lineage they fall back
 * to null text and DEFAULT_DATE.
 */
using System;

public class GameNotificationAvailablePrestige : GameNotificationBase
{
    /// <summary>
    /// Lineage chosen by the last IsSchedulable call; Invalid means none qualified.
    /// </summary>
    private LineageType m_lineage_type = LineageType.Invalid;

    public GameNotificationAvailablePrestige()
    {
    }

    public override string TickerText
    {
        get
        {
            if(m_lineage_type == LineageType.Invalid)
            {
                return null;
            }

            // Inserts the plural display name of the chosen lineage's prestige currency into the
            // localized text.
            return Localization.Format("NOTIFICATION_AVAILABLE_PRESTIGE", StringDefinitions.DISPLAY_NAMES_PLAYER_RESOURCE_PLURAL[KingdomManager.CURRENCY_PRESTIGE[m_lineage_type]]);
        }
    }

    public override string AlertTypeId
    {
        get { return EnumCache.NOTIFICATION_TYPE[NotificationType]; }
    }

    public override NotificationType NotificationType
    {
        get { return NotificationType.AvailablePrestige; }
    }

    public override bool IsSchedulable
    {
        get
        {
            // Reset first so a lineage found by an earlier call is not kept when nothing qualifies
            // now.
            m_lineage_type = LineageType.Invalid;
            if(!IsAvailable)
            {
                return false;
            }

            // Starts at index 1, skipping the first entry of EnumList.LINEAGE_TYPE; the first
            // lineage that passes every check wins.
            for(int i = 1; i < EnumList.LINEAGE_TYPE.Length; i++)
            {
                LineageType lineage = EnumList.LINEAGE_TYPE[i];

                // Skip lineages that the player hasn't prestiged with before.
                if(Statistics.get_num_prestiges(lineage) == 0)
                {
                    continue;
                }

                // If the player can't get any income, don't bother with notification.
                if(BuildingManager.get_income_per_second_no_timed_bonus(lineage) <= 0)
                {
                    continue;
                }

                // If they haven't prestiged due to excessive currency, don't bother with notification.
                PlayerResourceType prestige_resource = KingdomManager.CURRENCY_PRESTIGE[lineage];
                // 5e+307 is close to the largest double, so a balance this large counts as
                // excessive.
                if(PlayerResourceManager.has_amount(prestige_resource, 5e+307))
                {
                    continue;
                }

                // If a prestige isn't possible, don't bother with notification.
                if(!PlayerManager.is_prestige_available(lineage, 1))
                {
                    continue;
                }

                // If they are a ways off, don't bother with notification.
                double prestige_suggested = PlayerManager.get_suggested_prestige(lineage, 1);
                double soft_needed = PlayerManager.get_required_currency_soft_for_prestige(lineage, prestige_suggested);
                // For example, 3.6e6 soft currency needed at 100/s gives 36000 s, inside the
                // one-year limit, so this lineage is chosen.
                if(soft_needed / BuildingManager.IncomePerSecondNoTimedBonus < MAX_SCHEDULE_TIME)
                {
                    m_lineage_type = lineage;
                    break;
                }
            }

            return m_lineage_type != LineageType.Invalid;
        }
    }

    public override DateTime OriginalFireTime
    {
        get
        {
            if(m_lineage_type == LineageType.Invalid)
            {
                return GameHelperTycoon.DEFAULT_DATE;
            }

            PlayerResourceType prestige_type = KingdomManager.CURRENCY_PRESTIGE[m_lineage_type];

            // Here the suggested amount is the held prestige currency scaled by
            // PRESTIGE_SUGGESTED_AMOUNT; for example, 200 held and 0.5 give 100.
            double prestige_suggested = PlayerResourceManager.get_amount(prestige_type) * ABVariables.PRESTIGE_SUGGESTED_AMOUNT.Value;
            double soft_needed = PlayerManager.get_required_currency_soft_for_prestige(m_lineage_type, prestige_suggested);

            return DateTime.Now.AddSeconds(soft_needed / BuildingManager.IncomePerSecondNoTimedBonus);
        }
    }

    private bool IsAvailable { get { return ABVariables.NOTIFICATIONS_PRESTIGE_AVAILABLE.Value; } }
}
