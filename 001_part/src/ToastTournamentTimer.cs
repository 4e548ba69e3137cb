/*
 * Shows the tournament phase and a countdown as a toast, and sends a click to the popup or screen
 * that fits the phase, enrollment and lineage. show and each tournament state change call refresh.
 * refresh dismisses the toast when it is no longer relevant or no time is left. Otherwise it
 * switches the displays, starts timer_coroutine if none is running and, while the server is
 * awaited, schedules itself again after 5 seconds. The coroutine lowers m_seconds in half-second
 * steps and then calls refresh, which re-reads the time and either restarts the countdown or
 * dismisses. A state change re-enables the pulse tween, which a click or a claimed concluding
 * reward turns off.
 */
using System.Collections;
using UnityEngine;

public class ToastTournamentTimer : ToastBase
{
	[SerializeField] private GameObject m_display_active;
	[SerializeField] private GameObject m_display_available;
	[SerializeField] private GameObject m_display_enrolled;
	[SerializeField] private GameObject m_display_concluding;
	[SerializeField] private GameObject m_display_default;
	[SerializeField] private GameObject m_display_preview;
	[SerializeField] private GameObject m_display_scoring;
	[SerializeField] private GameObject m_display_waiting_for_server;
	[SerializeField] private GameObject m_display_wrong_lineage;
	[SerializeField] private TweenScale m_tween_pulse;
	[SerializeField] private UILabel m_label_concluding;
	[SerializeField] private UILabel[] m_label_timer;

	private Coroutine m_timer_coroutine;
	private double m_seconds;

	// ================================================================================================================
	// MAIN METHODS -----------------------------------------------------------------------------------------------------

	public override void on_click()
	{
		base.on_click();

		// Clicks do nothing while the server is awaited, and without a connection only the
		// no-internet popup opens.
		if (TournamentManager.IsWaitingForServer)
			return;

		if (!NetworkStateManager.isConnected)
		{
			PopupManager.show<PopupNoInternet>(UIShowSource.ToastTournamentTimer);
			return;
		}

		LineageType lineage = TournamentManager.find_available_lineage();
		if (lineage == LineageType.Invalid || TournamentManager.FeatureState == FeatureState.Invalid)
			return;

		if(TournamentManager.FeatureState == FeatureState.Preview)
		{
			PopupManager.show<PopupTournamentState>(UIShowSource.ToastTournamentTimer);
			return;
		}

		// When the tournament runs on another lineage the player is asked to confirm, and
		// on_switch_lineage_confirm performs the switch.
		if (lineage != KingdomManager.ActiveLineage)
		{
			string name = StringDefinitions.DISPLAY_NAMES_LINEAGE[lineage];

			PopupManager.show<PopupConfirmation>(Localization.Format("TITLE_TOURNAMENT_LAUNCHER", name),
								Localization.Format("DESCRIPTION_TOURNAMENT_WRONG_LINEAGE", name), 
								UIShowSource.ToastTournamentTimer);

			PopupConfirmation.OnConfirm = on_switch_lineage_confirm;
			return;
		}

		// On the active lineage, scoring opens the state popup. Otherwise enrolled players see the
		// leaderboard and the others see the launcher. Only these paths turn off the pulse.
		if (TournamentManager.FeatureState == FeatureState.Scoring)
		{
			PopupManager.show<PopupTournamentState>(UIShowSource.ToastTournamentTimer);
		}
		else
		{
			if (TournamentManager.IsEnrolled)
				ScreenManager.show<ScreenTournamentLeaderboard>(UIShowSource.ToastTournamentTimer);
			else
				ScreenManager.show<ScreenTournamentLauncher>(UIShowSource.ToastTournamentTimer);

		}

		m_tween_pulse.enabled = false;
	}
	
	public override void show()
	{
		base.show();

		// Any old countdown is stopped and its handle cleared, because refresh starts a new one
		// only when the handle is null.
		if (m_timer_coroutine != null)
			StopCoroutine(m_timer_coroutine);

		m_timer_coroutine = null;
		refresh();
	}

	public override bool is_relevant()
	{
		if (!base.is_relevant())
			return false;

		if (!NetworkStateManager.isConnected)
			return false;

		if (!TournamentManager.IsAvailable)
			return false;

		switch (TournamentManager.FeatureState)
		{
			case FeatureState.Preview:
				return true;
			case FeatureState.Active:
				return true;
			case FeatureState.Scoring:
			case FeatureState.Concluding:
				// Scoring and concluding toasts are only for enrolled players. Once the reward is
				// claimed, they show only while the tournament's lineage is the active one.
				return TournamentManager.IsEnrolled && (!TournamentManager.IsRewardClaimed || KingdomManager.ActiveLineage == TournamentManager.ActiveLineage);
			case FeatureState.Invalid:
				return TournamentManager.IsWaitingForServer;
			default:
				return false;
		}
	}


	public override void add_listeners()
	{
		base.add_listeners();
		Main.on_game_unpause_event += on_game_unpause_listener;
		TournamentManager.on_tournament_state_changed_event += on_tournament_state_changed_listener;
	}

	private void refresh()
	{
		if (!is_relevant())
		{
			dismiss(true);
			return;
		}

		FeatureState feature_state = TournamentManager.FeatureState;
		LineageType lineage = TournamentManager.find_available_lineage();

		// Order matters: the waiting and default displays read activeSelf of objects set just
		// before them. Wrong lineage therefore overrides waiting, and default shows only when
		// neither is on.
		NGUITools.SetActive(m_display_wrong_lineage, lineage != KingdomManager.ActiveLineage);
		NGUITools.SetActive(m_display_waiting_for_server, (!m_display_wrong_lineage.activeSelf && TournamentManager.IsWaitingForServer));
		NGUITools.SetActive(m_display_default, !m_display_wrong_lineage.activeSelf && !m_display_waiting_for_server.activeSelf);
		NGUITools.SetActive(m_display_preview, (feature_state == FeatureState.Preview));
		NGUITools.SetActive(m_display_active, (feature_state == FeatureState.Active));
		NGUITools.SetActive(m_display_available, !TournamentManager.IsEnrolled);
		NGUITools.SetActive(m_display_enrolled, TournamentManager.IsEnrolled);
		NGUITools.SetActive(m_display_scoring, (feature_state == FeatureState.Scoring));
		NGUITools.SetActive(m_display_concluding, (feature_state == FeatureState.Concluding));
		UIHelper.set_loc(m_label_concluding, TournamentManager.IsRewardClaimed ? "LABEL_TOURNAMENT_RESULTS" : "LABEL_CLAIM_PRIZES");

		if (TournamentManager.FeatureState == FeatureState.Concluding && TournamentManager.IsRewardClaimed)
			m_tween_pulse.enabled = false;

		fetch_seconds();
		
		// Zero or negative time dismisses, so a finished countdown ends in either a new countdown
		// or a dismissal through refresh.
		if (m_seconds <= 0d)
		{
			dismiss(true);
			return;
		}

		if (m_timer_coroutine == null && gameObject.activeInHierarchy)
			m_timer_coroutine = StartCoroutine(timer_coroutine());

		// refresh schedules itself again after 5 seconds, so it keeps polling the state while the
		// server is awaited.
		if (TournamentManager.IsWaitingForServer)
			GameHelper.wait_to_call(this, refresh, 5f);
	}

	private void fetch_seconds()
	{
		m_seconds = TournamentManager.SecondsRemaining;
	}

	private IEnumerator timer_coroutine()
	{
		while (m_seconds > 0d)
		{
			m_seconds -= 0.5d;
			UIHelper.set_timer(m_label_timer, m_seconds);

			yield return UIManager.WAIT_FOR_TIMER;
		}

		yield return UIManager.WAIT_FOR_TIMER;

		m_timer_coroutine = null;
		refresh();
	}

	private void on_switch_lineage_confirm()
	{
		LineageType lineage = TournamentManager.find_available_lineage();
		// Nothing happens if no lineage is available, if it is already active, or if the map
		// screen is not found.
		if (lineage == LineageType.Invalid || lineage == KingdomManager.ActiveLineage)
			return;

		ScreenMap screen_map = ScreenManager.get<ScreenMap>();
		if (screen_map == null)
			return;

		screen_map.switch_lineage(lineage, null);
		KingdomManager.set_active_lineage(lineage);
	}

	// SIGNALS --------------------------------------------------------------------------------------------------------

	// When the game unpauses.
	private void on_game_unpause_listener()
	{
		fetch_seconds();
	}

	private void on_tournament_state_changed_listener()
	{
		m_tween_pulse.enabled = true;
		refresh();
	}

	private void OnDisable()
	{
		// Unity stops coroutines on disable. Without clearing the handle, refresh would see a
		// non-null handle and never start a new countdown.
		m_timer_coroutine = null;
	}
}
