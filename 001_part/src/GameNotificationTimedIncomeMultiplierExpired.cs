/*
 * Schedules a notification for when a temporary shop income multiplier runs out. It is offered
 * only while the shop multiplier flag is on and some resource has a pending timed effect.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameNotificationTimedIncomeMultiplierExpired:
	GameNotificationBase
{

	public				GameNotificationTimedIncomeMultiplierExpired() {}

	public	override	string			AlertTypeId					{	get	{	return EnumCache.NOTIFICATION_TYPE[NotificationType.TimedIncomeMultiplierExpiring];	}	}
	public	override	NotificationType	NotificationType			{	get	{	return NotificationType.TimedIncomeMultiplierExpiring;										}	}
	public	override	bool				IsSchedulable				{	get	{	return ABVariables.SHOP_TEMPORARY_MULTIPLIERS_ENABLED.Value && TargetTimedEffect != null;	}	}
	/// <summary>
	/// Fires that effect's SecondsRemaining after the current wall-clock time; for example, 90
	/// seconds left fires 90 seconds from DateTime.Now.
	/// </summary>
	public	override	DateTime			OriginalFireTime			{	get	{	return DateTime.Now.AddSeconds(          TargetTimedEffect.SecondsRemaining);			}	}
	public	override	string				TickerText
	{
		get
		{
			TimedEffect effect = TargetTimedEffect;
			// When no effect is found, -1 is formatted in place of the multiplier.
			return Localization.Format(m_ticker_key, new object[] { effect != null ? (double)effect.Multiplier : (double)-1 });
		}
	}

	private	TimedEffect	TargetTimedEffect
	{
		get
		{
			if(!ABVariables.SHOP_TEMPORARY_MULTIPLIERS_ENABLED.Value)
				return null;

			double	current_time	=	Main.CurrentTime;
			// Walks the lineage-to-resource table in its enumeration order, skips entries mapped
			// to Invalid, and returns the first resource's next timed effect.
			foreach (KeyValuePair<LineageType, PlayerResourceType> pair in KingdomManager.INCOME_MULTIPLIER)
			{
				if(pair.Value == PlayerResourceType.Invalid)
					continue;

				TimedEffect	effect	=	BuildingManager.get_next_timed_effect(pair.Value, current_time);
				if(effect != null)
					return	effect;	
			}
			return null;	
		}
	}
}
