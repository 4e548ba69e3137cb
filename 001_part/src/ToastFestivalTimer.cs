/*
 * Shows the festival countdown with a panel for the preview, active or concluding state, a marker
 * when a festival video is available, and a currency widget whose name shows only below a
 * threshold. refresh drives it: called on show and on festival state changes, it dismisses the
 * toast when it is irrelevant or out of time, and otherwise starts timer_coroutine, which counts
 * down on the labels and calls refresh again at zero.
 */
using UnityEngine;
using UnityEngine.Events;

using System.Collections;
using System.Collections.Generic;

public class ToastFestivalTimer : ToastBase
{
	[SerializeField] GameObject m_display_preview = null;
	[SerializeField] GameObject m_display_active = null;
	[SerializeField] GameObject m_display_concluding = null;
	[SerializeField] GameObject m_display_video_available = null;

	[SerializeField] WidgetPlayerResource m_widget_player_resource = null;
	[SerializeField] int m_threshold_player_resource = 0;

	[SerializeField] UILabel[] m_label_timer = null;

	Coroutine m_timer_coroutine = null;

	double m_seconds = 0d;

	public override void on_click()
	{
		base.on_click();

		     // An invalid state opens the state popup. A concluding festival, or unclaimed rewards
		     // once the launcher screen exists, goes straight to objectives. Anything else opens
		     // the launcher.
		     if (FestivalManager.FeatureState == FeatureState.Invalid)																															PopupManager.show<PopupFestivalState>(UIShowSource.ToastFestivalTimer);
		else if (FestivalManager.FeatureState == FeatureState.Concluding || (FestivalManager.NumUnclaimedRewards > 0 && ScreenManager.is_instantiated<ScreenFestivalLauncher>()))	ScreenManager.show<ScreenFestivalObjectives>(UIShowSource.ToastFestivalTimer);
		else																																									ScreenManager.show<ScreenFestivalLauncher>(UIShowSource.ToastFestivalTimer);
	}

	public override void show()
	{
		base.show();

		// Stops any countdown left from an earlier showing, so refresh starts exactly one new
		// timer.
		if (m_timer_coroutine != null) StopCoroutine(m_timer_coroutine);
		m_timer_coroutine = null;
		refresh();
	}

	public override bool is_relevant()
	{
		if (!base.is_relevant()) return false;

		switch (FestivalManager.FeatureState)
		{
			case FeatureState.Active:		return true;
			case FeatureState.Preview:		return true;
			// Invalid and any other state fall through to false.
			case FeatureState.Concluding:	return (FestivalManager.NumUnclaimedRewards > 0);
		}

		return false;
	}

	public override void add_listeners()
	{
		base.add_listeners();

		FestivalManager.on_festival_state_changed_event += on_festival_state_changed_listener;
		       Main.on_game_unpause_event += on_game_unpause_listener;
		PlayerResource.on_currency_festival_changed_event += on_currency_festival_changed_listener;
	}

	void refresh()
	{
		if (!is_relevant()) { dismiss(true); return; }

		FeatureState festival_state = FestivalManager.FeatureState;

		NGUITools.SetActive(m_display_preview, festival_state == FeatureState.Preview);
		NGUITools.SetActive(  m_display_active, festival_state == FeatureState.Active);
		NGUITools.SetActive(m_display_concluding, festival_state == FeatureState.Concluding);

		NGUITools.SetActive(m_display_video_available, ProductFestivalVideo.IsAnyAvailable);

		PlayerResourceType resource_type = FestivalManager.ActiveCurrencyFestival;
		double resource = (resource_type != PlayerResourceType.Invalid) ? PlayerResourceManager.get_amount(resource_type) : 0d;
		// The name shows while the festival currency amount is below the threshold, using 0 when
		// no currency is active.
		m_widget_player_resource.IsNameShowing = resource < m_threshold_player_resource;

		fetch_seconds();
		                        // Coroutines cannot start on an inactive object, so a timer starts
		                        // only when none is running and the object is active in the
		                        // hierarchy.
		                        if (m_seconds <= 0d) dismiss(true);
		else if (m_timer_coroutine == null && gameObject.activeInHierarchy) m_timer_coroutine = StartCoroutine(timer_coroutine());
	}

	void fetch_seconds()
	{
		m_seconds = FestivalManager.SecondsRemaining;
		// Labels switch colour below 172800 seconds, which is 48 hours.
		UIHelper.set_timer_color(m_label_timer, m_seconds < 172800d);
	}

	IEnumerator timer_coroutine()
	{
		fetch_seconds();

		while (m_seconds > 0d)
		{
			// Counts down locally by 0.5 per WAIT_FOR_TIMER yield. At zero it rereads the real
			// remaining time and keeps going if any is left.
			m_seconds -= 0.5d;
			UIHelper.set_timer(m_label_timer, m_seconds);
			yield return UIManager.WAIT_FOR_TIMER;

			if (m_seconds <= 0d) fetch_seconds();
		}

		yield return UIManager.WAIT_FOR_TIMER;
		m_timer_coroutine = null;
		refresh();
	}

	void on_currency_festival_changed_listener(PlayerResource player_resource, double delta, PlayerResourceSource source)
	{
		// At or above the threshold the listener unsubscribes itself and hides the name for good.
		if (player_resource.Amount < m_threshold_player_resource) return;

		PlayerResource.on_currency_festival_changed_event -= on_currency_festival_changed_listener;
		m_widget_player_resource.IsNameShowing = false;
	}

	void on_festival_state_changed_listener()
	{
		refresh();
	}

	void on_game_unpause_listener()
	{
		// Rereads the remaining time after an unpause so the local count catches up.
		fetch_seconds();
	}

	void OnDisable()
	{
		// Clears the handle so the next refresh while active starts a fresh countdown.
		m_timer_coroutine = null;
	}
}
