/*
 * Promotes the timed tap multiplier offer as a toast once the player has tapped houses often
 * enough. The house tap listener counts taps, and the count is reset when the toast is clicked and
 * when the app resumes into a new session. is_relevant requires the feature flag, level 5, a Midas
 * tier below the maximum, at least 25 counted taps and an available offer. After that it needs
 * either a running on time or 300 seconds since the last saved dismissal. Once shown, the toast
 * stays for 120 seconds, and on_wait saves the dismissal time when that runs out.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Toast showing the genie with information + CTA for the temporary tap multiplier product.
/// </summary>
public class ToastTapMultiplier : ToastBase
{
	// SAVE KEYS
	private readonly string SAVE_KEY_TIME_DISMISSED = "ToastTapMultiplier::TimeDismissed";
	
	private const float SECONDS_TOAST_TIME_ON = 120f;
	private const float SECONDS_TOAST_TIME_OFF = 300f;
	private const int NUM_HOUSE_TAPS = 25;

	/// <summary>
	/// Kept only in memory, not in the save system.
	/// </summary>
	private int m_num_house_taps;

	// ================================================================================================================
	// ACCESSORS --------------------------------------------------------------------------------------------------------

	private double TimeDismissed
	{
		get { return SaveSystem.get_double(SAVE_KEY_TIME_DISMISSED); }
		set { SaveSystem.set_double(SAVE_KEY_TIME_DISMISSED, value); }
	}

	// ================================================================================================================
	// MAIN METHODS -----------------------------------------------------------------------------------------------------

	public override void on_click()
	{
		base.on_click();

		m_num_house_taps = 0;

		PopupManager.show<PopupTapMultiplier>(UIShowSource.ToastTapMultiplier);
	}

	public override bool is_relevant()
	{
		if (!base.is_relevant())
			return false;

		if (!ABVariables.SHOP_TEMPORARY_MULTIPLIERS_ENABLED.Value)
			return false;

		if (PlayerManager.Level < 5)
			return false;

		if (TapManager.MidasTierCurrent >= TapManager.MidasTierMax)
			return false;

		// The tap and offer checks come before the on-time check, so a toast that is showing
		// becomes irrelevant if the offer disappears or the count is reset.
		if (m_num_house_taps < NUM_HOUSE_TAPS)
			return false;

		if (ProductManager.ProductTimedTapMultiplierOffer == null)
			return false;

		if (m_remaining_wait > 0f)
			return true;

		return Main.CurrentTime - TimeDismissed >= SECONDS_TOAST_TIME_OFF;
	}

	public override void add_listeners()
	{
		base.add_listeners();

		BuildingHouse.on_house_tap_event += on_house_tap_listener;
		SessionManager.OnApplicationResumeEvent += on_application_resume_listener;
	}

	protected override int fetch_priority()
	{
		return ABVariables.TOAST_PRIORITY_MIDAS_TAP.Value;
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
			TimeDismissed = Main.CurrentTime;

		yield break;
	}
	
	// ================================================================================================================
	// SIGNALS ----------------------------------------------------------------------------------------------------------

	// When the player taps on a house.
	private void on_house_tap_listener(BuildingHouse.TapInfo tap_info)
	{
		m_num_house_taps++;
	}

	// When the app resumes.
	private void on_application_resume_listener(bool is_new_session_on_return)
	{
		if (is_new_session_on_return)
			m_num_house_taps = 0;
	}
}
