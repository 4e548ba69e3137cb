/*
 * Shows a VIP toast in one of three modes: unlocked for a new level 1, level-up for any other new
 * level, and a timer when VIP time has at most an hour left. is_relevant and show choose the mode
 * by the same rule, and each mode has its own on time and off period. The off period is measured
 * from a dismissal time kept in the save system, written on click or when the on time runs out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Toast used to show VIP status.
/// </summary>
public class ToastVIPStatus : ToastBase
{
	private readonly string SAVE_KEY_TIME_DISMISSED = "ToastVIPStatus::TimeDismissed";

	private const float TOAST_LEVEL_UP_TIME_ON = 30f;
	private const float TOAST_LEVEL_UP_TIME_OFF = 300f;

	private const float TOAST_TIMER_TIME_ON = 30f;
	private const float TOAST_TIMER_TIME_OFF = 120f;

	private const float TOAST_UNLOCKED_TIME_ON = 30f;
	private const float TOAST_UNLOCKED_TIME_OFF = 120f;

	public enum Mode
	{
		LevelUp,
		Unlocked,
		Timer
	}

	[SerializeField] private GameObject m_display_level_up;
	[SerializeField] private GameObject m_display_timer;
	[SerializeField] private GameObject m_display_unlocked;
	[SerializeField] private UILabel m_label_timer;

	// ================================================================================================================
	// ACCESSORS --------------------------------------------------------------------------------------------------------

	private double TimeDismissed
	{
		get { return SaveSystem.get_double(SAVE_KEY_TIME_DISMISSED); }
		set { SaveSystem.set_double(SAVE_KEY_TIME_DISMISSED, value); }
	}

	public Mode CurrentMode { get; private set; }

	// ================================================================================================================
	// MAIN METHODS -----------------------------------------------------------------------------------------------------

	public override void on_click()
	{
		base.on_click();

		TimeDismissed = Main.CurrentTime;

		ScreenManager.show<ScreenVIP>(UIShowSource.ToastVIPStatus);
	}

	public override bool is_relevant()
	{
		if (!base.is_relevant())
			return false;

		if (!VIPManager.IsNewLevel)
		{
			// Without a new level the toast covers only the last hour. For example, 5000 seconds
			// left or none left both return false, while 1800 left continues.
			if (VIPManager.SecondsRemaining > 3600d || VIPManager.SecondsRemaining <= 0d)
				return false;
        }

        if (m_remaining_wait > 0f)
			return true;

		double seconds = 31536000d;
		if (VIPManager.IsNewLevel)
		{
			// Level 1 counts as unlocked and uses 120 seconds off. Higher new levels use 300, and
			// timer mode uses 120.
			seconds = (VIPManager.Level == 1) ? TOAST_UNLOCKED_TIME_OFF : TOAST_LEVEL_UP_TIME_OFF;
		}
		else
		{
			seconds = TOAST_TIMER_TIME_OFF;
		}

		return (Main.CurrentTime - TimeDismissed) >= seconds;
    }

	public override void show()
	{
		base.show();

		if (VIPManager.IsNewLevel)
			CurrentMode = (VIPManager.Level) == 1 ? Mode.Unlocked : Mode.LevelUp;
		else
			CurrentMode = Mode.Timer;

		NGUITools.SetActive(m_display_level_up, CurrentMode == Mode.LevelUp);
		NGUITools.SetActive(m_display_timer, CurrentMode == Mode.Timer);
		NGUITools.SetActive(m_display_unlocked, CurrentMode == Mode.Unlocked);
	}

	protected override int fetch_priority()
	{
		return ABVariables.TOAST_PRIORITY_VIP_STATUS.Value;
	}

	protected override void on_show_tweens_finished()
	{
		base.on_show_tweens_finished();

		// Each mode has its own on-time constant, and all three are 30 seconds here.
		switch (CurrentMode)
		{
			case Mode.LevelUp:
				m_remaining_wait = TOAST_LEVEL_UP_TIME_ON;
				break;
			case Mode.Timer:
				m_remaining_wait = TOAST_TIMER_TIME_ON;
				break;
			case Mode.Unlocked:
				m_remaining_wait = TOAST_UNLOCKED_TIME_ON;
				break;
		}

		StartCoroutine(waiting_coroutine());
	}

	protected override IEnumerator on_wait()
	{
		// The label follows the live VIP time each time on_wait runs.
		UIHelper.set_timer(m_label_timer, VIPManager.SecondsRemaining);

		if (m_remaining_wait <= 0f)
			TimeDismissed = Main.CurrentTime;

		yield break;
	}

	private void OnEnable()
	{
		UIHelper.set_timer(m_label_timer, VIPManager.SecondsRemaining);
	}
}
