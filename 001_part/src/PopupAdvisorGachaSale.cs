/*
 * Popup announcing an advisor gacha sale, with its largest discount and a countdown that dismisses
 * the popup when it ends. Other code sets the static IsPending flag, and show_if_pending clears it
 * after it shows the popup. The gacha button opens the gacha popup and raises a static event.
 */
using System;
using UnityEngine;

public class PopupAdvisorGachaSale : PopupBase
{
	// Fields (With flags)
	[SerializeField]
	private UILabel m_label_percent_off;

	// Events
	public static event Action on_gacha_click_event;

	// Properties
	public static bool IsPending
	{
		get;
		set;
	}

	// Methods
	public static bool show_if_pending(UIShowSource source)
	{
		// Returns false without showing anything when no sale is pending.
		if (!PopupAdvisorGachaSale.IsPending)
		{
			return false;
		}
		PopupManager.show<PopupAdvisorGachaSale>(new object[]
		{
			source
		});
		PopupAdvisorGachaSale.IsPending = false;
		return true;
	}

	public void on_gacha_click()
	{
		this.dismiss();
		PopupManager.show<PopupAdvisorGacha>(new object[]
		{
			UIShowSource.PopupAdvisorGachaSaleButton
		});
		if (null != PopupAdvisorGachaSale.on_gacha_click_event)
		{
			PopupAdvisorGachaSale.on_gacha_click_event();
		}
	}

	protected override void on_show_start()
	{
		base.on_show_start();
		double max_percent_off = AdvisorGachaSale.get_max_percent_off();
		UIHelper.set_loc(this.m_label_percent_off, "LABEL_PERCENT_OFF", new object[]
		{
			Math.Ceiling(max_percent_off * 100.0).ToString("N0")
		});
		this.start_timer();
	}

	protected override void fetch_seconds()
	{
		this.m_seconds = AdvisorGachaSale.SecondsRemaining;
	}

	/// <summary>
	/// The popup closes once the sale timer reaches zero.
	/// </summary>
	protected override void on_timer_complete()
	{
		base.on_timer_complete();
		this.dismiss();
	}
}
