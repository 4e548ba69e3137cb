/*
 * Opens the festival objectives screen on click, and is relevant only while the festival is active
 * or concluding with at least one unclaimed reward.
 */
using UnityEngine;
using UnityEngine.Events;


public class ToastFestivalReward : ToastBase
{
	public override void on_click()
	{
		base.on_click();

		ScreenManager.show<ScreenFestivalObjectives>(UIShowSource.ToastFestivalReward);
	}

	public override bool is_relevant()
	{
		if (!base.is_relevant()) return false;

		FeatureState festival_state = FestivalManager.FeatureState;
		return ((festival_state == FeatureState.Active || festival_state == FeatureState.Concluding) &&
				FestivalManager.NumUnclaimedRewards > 0);
	}
}
