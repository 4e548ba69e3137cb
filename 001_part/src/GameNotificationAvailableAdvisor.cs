/*
 * Schedules a reminder for when the advisor gacha spin is next ready, gated by an ABVariables flag
 * and by having at least one advisor unlocked. The fire time is the shortest positive spin wait
 * among the soft currencies, capped at seven days.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameNotificationAvailableAdvisor : GameNotificationBase
{
    public GameNotificationAvailableAdvisor()
    {
    }

    public override string AlertTypeId
    {
        get { return EnumCache.NOTIFICATION_TYPE[NotificationType.AvailableAdvisor]; }
    }

    public override NotificationType NotificationType
    {
        get { return NotificationType.AvailableAdvisor; }
    }

    public override bool IsSchedulable
    {
        get
        {
			if(!ABVariables.NOTIFICATIONS_NEXT_ADVISOR_AVAILABLE.Value)
			{
				return false;
			}

            return AdvisorManager.NumAdvisorsUnlocked > 0;
        }
    }

    public override DateTime OriginalFireTime
    {
        get
        {
            // Starts at the 7-day cap (604800 s), and any currency with a shorter positive wait
            // lowers it. For example, waits of 3600 and 7200 s make the notification fire in 3600
            // s.
            double gacha_wait_seconds = 7*24*60*60; // 7 days

            foreach(KeyValuePair<LineageType, PlayerResourceType> currency_pair in KingdomManager.CURRENCY_SOFT)
            {
                if(currency_pair.Value == PlayerResourceType.Invalid)
                {
                    continue;
                }

                double time_until_spin = ProductAdvisorGachaSpin.get_seconds_remaining(currency_pair.Value);
                if(time_until_spin <= 0)
                {
                    continue;
                }

                gacha_wait_seconds = Math.Min(gacha_wait_seconds, time_until_spin);
            }

            return DateTime.Now.AddSeconds(gacha_wait_seconds);
        }
    }
}
