/*
 * Highlights the tournament timer toast on the map for a player who is already enrolled. It uses
 * the same three triggers as TutorialTournament00 but resets nothing. The state-change, toast-show
 * and heartbeat handlers all call unsubscribe_and_show. That method requires an active feature, no
 * pending server wait, an idle UI, the map screen, the timer toast and enrollment before it
 * detaches all three handlers and shows the tutorial. Opening the tournament state popup, or the
 * launcher or leaderboard screen, dismisses it.
 */
using UnityEngine;

public class TutorialTournament05 : TutorialInteractionHighlight
{
	public static void register()
	{
		if (!TutorialManager.is_complete<TutorialTournament05>())
		{
			TournamentManager.on_tournament_state_changed_event += on_tournament_state_changed_listener;
			ToastBase.on_show_tweens_finished_event += on_toast_show_tweens_finished_listener;
			TutorialManager.on_tutorial_heartbeat_event += on_tutorial_heartbeat_listener;
		}
	}

	protected override void on_dismiss_start()
	{
		base.on_dismiss_start();
		PopupBase.on_popup_show_event -= on_popup_show_listener;
		ScreenBase.on_screen_show_event -= on_screen_show_listener;
	}

	protected override void add_listeners()
	{
		base.add_listeners();
		PopupBase.on_popup_show_event += on_popup_show_listener;
		ScreenBase.on_screen_show_event += on_screen_show_listener;
	}

	protected override Transform fetch_widget_transform(int index)
	{
		ToastTournamentTimer toast = UIManager.Toaster.get<ToastTournamentTimer>();
		UIHelper.restore_buttons(toast);
		return toast.transform;
	}

	private void on_popup_show_listener(PopupBase popup)
	{
		if (popup is PopupTournamentState)
		{
			dismiss();
		}
	}

	private void on_screen_show_listener(ScreenBase screen)
	{
		if (screen is ScreenTournamentLauncher || screen is ScreenTournamentLeaderboard)
		{
			dismiss();
		}
	}

	private static void on_toast_show_tweens_finished_listener(ToastBase toast)
	{
		// Only the timer toast finishing its show tweens triggers a check.
		if (toast is ToastTournamentTimer)
		{
			unsubscribe_and_show();
		}
	}

	private static void on_tournament_state_changed_listener()
	{
		unsubscribe_and_show();
	}

	private static void on_tutorial_heartbeat_listener()
	{
		unsubscribe_and_show();
	}

	private static void unsubscribe_and_show()
	{
		// Unlike 00, this check compares no lineages and ignores enroll availability. It requires
		// enrollment, which in 00 leads to skipping instead. A failed check keeps all three
		// handlers attached.
		if (TournamentManager.FeatureState != FeatureState.Active || TournamentManager.IsWaitingForServer || TutorialManager.is_ui_busy(true, true) || !ScreenManager.is_active<ScreenMap>() || !UIManager.Toaster.is_active<ToastTournamentTimer>() || !TournamentManager.IsEnrolled)
		{
			return;
		}
		TournamentManager.on_tournament_state_changed_event -= on_tournament_state_changed_listener;
		ToastBase.on_show_tweens_finished_event -= on_toast_show_tweens_finished_listener;
		TutorialManager.on_tutorial_heartbeat_event -= on_tutorial_heartbeat_listener;
		TutorialManager.show<TutorialTournament05>();
	}
}
