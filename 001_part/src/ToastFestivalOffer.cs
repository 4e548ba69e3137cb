/*
 * Offers festival crates while the festival is active, alternating a 30 second on-screen period
 * with a 120 second rest. The rest counts from a saved dismissal time, written on click and when
 * the on-screen wait runs out, so it survives restarts.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

public class ToastFestivalOffer : ToastBase
{
	const string SAVE_KEY_TIME_DISMISSED = "ToastFestivalOffer::TimeDismissed";
	const float SECONDS_TOAST_TIME_OFF = 120f;
	const float SECONDS_TOAST_TIME_ON  =  30f;

	double TimeDismissed
	{
		get { return SaveSystem.get_double(SAVE_KEY_TIME_DISMISSED, 0d); }
		set { SaveSystem.set_double(SAVE_KEY_TIME_DISMISSED, value); }
	}

	public override void on_click()
	{
		base.on_click();

		TimeDismissed = Main.CurrentTime;
		PopupManager.show<PopupFestivalCrates>(UIShowSource.ToastFestivalOffer);
	}

	public override bool is_relevant()
	{
		if (!base.is_relevant()) return false;
		if (FestivalManager.FeatureState != FeatureState.Active) return false;
		// While the on-screen wait runs, the rest period is ignored; otherwise, dismissed at time
		// 1000, the toast is relevant again from 1120.
		if (m_remaining_wait > 0f) return true;

		return (Main.CurrentTime - TimeDismissed) >= SECONDS_TOAST_TIME_OFF;
	}

	protected override int fetch_priority()
	{
		return ABVariables.TOAST_PRIORITY_SHOP_OFFER.Value;
	}

	protected override void on_show_tweens_finished()
	{
		base.on_show_tweens_finished();

		m_remaining_wait = SECONDS_TOAST_TIME_ON;
		StartCoroutine(waiting_coroutine());
	}

	protected override IEnumerator on_wait()
	{
		if (m_remaining_wait <= 0f)
		{
			TimeDismissed = Main.CurrentTime;
		}

		yield break;
	}
}
