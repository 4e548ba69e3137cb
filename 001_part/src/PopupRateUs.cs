/*
 * Rate-us prompt whose buttons dismiss and then open the store page, a feedback screen or address,
 * or offer wall support. Decline, feedback and rate each raise a static event, and both labels
 * take localization keys from A/B variables.
 */
using System;
using UnityEngine;

public class PopupRateUs : PopupBase
{
	#region Fields
	[SerializeField] UILabel  m_label_feedback;
	[SerializeField] UILabel  m_label_rate_us;
	[SerializeField] string   m_feedback_email;
	#endregion

	#region Methods
	public void on_decline_click()
	{
		dismiss();

		if (on_decline_click_event != null)
			on_decline_click_event();
	}

	public void on_feedback_click()
	{
		// Without the feedback screen, m_feedback_email is opened as a URL; the feedback event
		// fires either way.
		if (ScreenSendFeedback.IsAvailable)
		{
			dismiss();
			ScreenManager.show<ScreenSendFeedback>(UIShowSource.PopupRateUsButtonFeedback);
		}
		else
			UIManager.open_url(m_feedback_email);

		if (on_feedback_click_event != null)
			on_feedback_click_event();
	}

	public void on_offer_wall_support_click()
	{
		dismiss();
		UIManager.open_url(ABVariables.OFFER_WALL_SUPPORT_URL.Value);
	}

	public void on_rate_us_click()
	{
		dismiss();

		if (on_rate_click_event != null)
			on_rate_click_event();

		UIManager.open_url(Main.WebAddressMarket);
	}

	/// <summary>
	/// Static, so handlers are shared by all instances and outlive any single popup.
	/// </summary>
	public static event Action on_decline_click_event;
	public static event Action on_feedback_click_event;
	public static event Action on_rate_click_event;
	#endregion

	#region Overrides
	protected override void on_show_start()
	{
		base.on_show_start();

		UIHelper.set_loc(m_label_feedback, ABVariables.RATE_US_FEEDBACK_LOCALIZATION_KEY.Value);
		UIHelper.set_loc(m_label_rate_us,  ABVariables.RATE_US_RATE_LOCALIZATION_KEY.Value);
	}
	#endregion
}
