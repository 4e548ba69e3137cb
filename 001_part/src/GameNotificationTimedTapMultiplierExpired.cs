/*
 * Schedules a notification for when a temporary tap multiplier runs out. It uses the first lineage
 * that has a pending timed tap effect, and only while the shop multiplier flag is on.
 */
using System;
using UnityEngine;

public class GameNotificationTimedTapMultiplierExpired:
	GameNotificationBase
{

	public				GameNotificationTimedTapMultiplierExpired() {}

	public	override	string				AlertTypeId					{	get	{	return EnumCache.NOTIFICATION_TYPE[NotificationType.TimedTapMultiplierExpiring];	}	}
	public	override	NotificationType	NotificationType			{	get	{	return NotificationType.TimedTapMultiplierExpiring;										}	}
	public	override	bool				IsSchedulable				{	get	{	return ABVariables.SHOP_TEMPORARY_MULTIPLIERS_ENABLED.Value && TargetTimedEffect != null;	}	}
	public	override	DateTime			OriginalFireTime			{	get	{	return DateTime.Now.AddSeconds(          TargetTimedEffect.SecondsRemaining);				}	}
	public	override	string				TickerText
	{
		get
		{
			TimedEffect	effect		=	TargetTimedEffect;
			// When no effect is found, -1 is passed to the ticker format in place of a multiplier.
			return Localization.Format(m_ticker_key, new object[] { effect != null ? (double)effect.Multiplier : (double)-1 });
		}
	}

	private	TimedEffect	TargetTimedEffect
	{
		get
		{
			if(!ABVariables.SHOP_TEMPORARY_MULTIPLIERS_ENABLED.Value)
				return null;

			double		current_time	=	Main.CurrentTime;
			// The loop starts at index 1, so the first entry of LINEAGE_TYPE is never queried; the
			// first non-null effect wins.
			for(int i = 1; i < EnumList.LINEAGE_TYPE.Length; i++)
			{
				TimedEffect	effect		=	TapManager.get_next_timed_tap_effect(EnumList.LINEAGE_TYPE[i], current_time);
				if(effect != null)
					return	effect;
			}
			return null;
		}
	}
}
