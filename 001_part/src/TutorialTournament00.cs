/*
 * Starts the tournament tutorial chain by highlighting the tournament timer toast on the map.
 * register first resets tutorials 00 through 04 when the player has no tournament rewards and the
 * saved availability time has passed. Then, if 00 is incomplete, it attaches three static handlers
 * that all call unsubscribe_and_show. That method waits for an active tournament on the active
 * lineage, with enrollment open and no pending server wait. It then detaches all three and either
 * skips the chain for an enrolled player or stores a new availability time and shows this
 * tutorial.
 */
using UnityEngine;

public class TutorialTournament00 : TutorialInteractionHighlight
{
	/// <summary>
	/// This save key holds the earliest Main.CurrentTime at which register may reset the chain
	/// again.
	/// </summary>
	private const string SAVE_KEY_TIME_AVAILABLE = "TutorialTournament00::TimeAvailable";

	public static double TimeAvailable
	{
		get
		{
			// When nothing has been saved the value is 0, so the time check then passes for any
			// non-negative current time.
			return SaveSystem.get_double(SAVE_KEY_TIME_AVAILABLE, 0d);
		}
		private set
		{
			SaveSystem.set_double(SAVE_KEY_TIME_AVAILABLE, value);
		}
	}

	public static void register()
	{
		// Resetting lets the chain replay for a player who has never earned a tournament reward,
		// but only once TimeAvailable has been reached.
		if (Statistics.NumTournamentRewards == 0 && Main.CurrentTime >= TimeAvailable)
		{
			TutorialManager.reset<TutorialTournament00>();
			TutorialManager.reset<TutorialTournament01>();
			TutorialManager.reset<TutorialTournament02>();
			TutorialManager.reset<TutorialTournament03>();
			TutorialManager.reset<TutorialTournament04>();
		}
		if (!TutorialManager.is_complete<TutorialTournament00>())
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
		// If any condition fails, the method returns with all three handlers still attached, so
		// the next heartbeat, toast or state change retries.
		if (TournamentManager.FeatureState != FeatureState.Active || TournamentManager.IsWaitingForServer || TutorialManager.is_ui_busy(true, true) || !ScreenManager.is_active<ScreenMap>() || TournamentManager.ActiveLineage != KingdomManager.ActiveLineage || !TournamentManager.is_enroll_available(KingdomManager.ActiveLineage) || !UIManager.Toaster.is_active<ToastTournamentTimer>())
		{
			return;
		}
		TournamentManager.on_tournament_state_changed_event -= on_tournament_state_changed_listener;
		ToastBase.on_show_tweens_finished_event -= on_toast_show_tweens_finished_listener;
		TutorialManager.on_tutorial_heartbeat_event -= on_tutorial_heartbeat_listener;
		// An enrolled player has all five chain tutorials skipped at once, not just this one.
		if (TournamentManager.IsEnrolled)
		{
			TutorialManager.skip<TutorialTournament00>();
			TutorialManager.skip<TutorialTournament01>();
			TutorialManager.skip<TutorialTournament02>();
			TutorialManager.skip<TutorialTournament03>();
			TutorialManager.skip<TutorialTournament04>();
		}
		else
		{
			// For example, a current time of 1000 stores 260200, and register resets nothing until
			// CurrentTime reaches that value.
			TimeAvailable = Main.CurrentTime + 259200d;
			TutorialManager.show<TutorialTournament00>();
		}
	}
}
