/*
 * Notifies the player when the next house can be bought with accrued soft currency. IsSchedulable
 * looks up the affordable house of the active lineage and stops if the flag is off or none exists.
 * It also stops if that house matches the kingdom being transitioned away from, if income is not
 * positive, or if the wait reaches a year.
 */
using System;
using UnityEngine;

public class GameNotificationAvailableHouse : GameNotificationBase
{
    public GameNotificationAvailableHouse()
    {
    }

    public override string AlertTypeId
    {
        get { return EnumCache.NOTIFICATION_TYPE[NotificationType.AvailableHouse]; }
    }

    public override NotificationType NotificationType
    {
        get { return NotificationType.AvailableHouse; }
    }

    public override bool IsSchedulable
    {
        get
        {
            if(!ABVariables.NOTIFICATIONS_HOUSE_AVAILABLE.Value)
            {
                return false;
            }

            BuildingHouse available_house = BuildingManager.get_affordable_house(KingdomManager.ActiveLineage, 0);
            if(available_house == null)
            {
                return false;
            }

            //don't send notifications about purchasing the current house, it's confusing to the users
            if(available_house.KingdomType == KingdomManager.get_transition_away(KingdomManager.ActiveLineage))
            {
                return false;
            }

            // Do not send notifications if we cannot reasonably buy the next house in x time.
            
            if(BuildingManager.IncomePerSecondNoTimedBonus <= 0)
            {
                return false;
            }

            double cost_needed = available_house.get_upgrade_info().Cost.Amount - PlayerResourceManager.get_amount(available_house.CurrencySoftType);
            // For example, cost 5000, held 2000 and income 10/s give 300 s, so scheduling
            // proceeds; a wait of 31536000 s or more does not.
            return cost_needed / BuildingManager.IncomePerSecondNoTimedBonus < MAX_SCHEDULE_TIME;
        }
    }

    public override DateTime OriginalFireTime
    {
        get
        {
            // The fire time looks up the house through get_unpurchased_building and falls back to
            // GameHelperTycoon.DEFAULT_DATE when there is none.
            BuildingBase house = BuildingManager.get_unpurchased_building(BuildingType.House);
            if(house == null)
            {
                return GameHelperTycoon.DEFAULT_DATE;
            }

            double cost_needed = house.get_upgrade_info().Cost.Amount - PlayerResourceManager.get_amount(house.CurrencySoftType);
            return DateTime.Now.AddSeconds(cost_needed / BuildingManager.IncomePerSecondNoTimedBonus);
        }
    }
}
