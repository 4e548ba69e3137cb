/*
 * Notifies the player when enough soft currency will have accrued to buy the next unpurchased
 * franchise. Scheduling needs the ABVariables flag, an unpurchased franchise, positive income and
 * an estimated wait under MAX_SCHEDULE_TIME. The fire time divides the missing currency by income
 * per second without timed bonuses.
 */
using System;
using UnityEngine;

public class GameNotificationAvailableFranchise : GameNotificationBase
{
    public GameNotificationAvailableFranchise()
    {
    }

    public override string AlertTypeId
    {
        get { return EnumCache.NOTIFICATION_TYPE[NotificationType.AvailableFranchise]; }
    }

    public override NotificationType NotificationType
    {
        get { return NotificationType.AvailableFranchise; }
    }

    public override bool IsSchedulable
    {
        get
        {
            if(!ABVariables.NOTIFICATIONS_FRANCHISE_AVAILABLE.Value)
            {
                return false;
            }

            BuildingBase franchise = BuildingManager.get_unpurchased_building(BuildingType.Franchise);
            if(franchise == null)
            {
                return false;
            }

            // Do not send notifications if we are near the next Franchise, it's cheaper to wait.
            if(franchise.get_upgrade_info().IsValid || BuildingManager.IncomePerSecondNoTimedBonus <= 0)
            {
                return false;
            }

            // Missing currency divided by income gives the seconds to wait. For example, cost
            // 1000, held 400 and income 2/s give 300 s, well under the one-year cap.
            double cost_needed = franchise.get_upgrade_info().Cost.Amount - PlayerResourceManager.get_amount(franchise.CurrencySoftType);
            return cost_needed / BuildingManager.IncomePerSecondNoTimedBonus < MAX_SCHEDULE_TIME;
        }
    }

    public override DateTime OriginalFireTime
    {
        get
        {
            BuildingBase franchise = BuildingManager.get_unpurchased_building(BuildingType.Franchise);
            if(franchise == null)
            {
                // With no franchise left to buy, GameHelperTycoon.DEFAULT_DATE is returned instead
                // of a computed time.
                return GameHelperTycoon.DEFAULT_DATE;
            }

            double cost_needed = franchise.get_upgrade_info().Cost.Amount - PlayerResourceManager.get_amount(franchise.CurrencySoftType);
            return DateTime.Now.AddSeconds(cost_needed / BuildingManager.IncomePerSecondNoTimedBonus);
        }
    }
}
