/*
 * Festival hub screen whose buttons open festival popups or hand over to other screens. The crate
 * popups leave it open, while the advisor, fortune wheel, reward crate and objectives buttons
 * dismiss it first. On show it sets the fortune wheel button from the wheel's availability and
 * shows the sale and video badges. It re-reads the badges on unpause or a purchase while showing,
 * and it dismisses itself on any festival state change.
 */
using UnityEngine;

public class ScreenFestivalLauncher : ScreenBase
{
	[SerializeField] private UIButton m_button_fortune_wheel;
	[SerializeField] private GameObject m_display_sale;
	[SerializeField] private GameObject m_display_video_available;
	[SerializeField] private Transform m_transform_grid_buttons;
	[SerializeField] private Transform m_transform_button_objectives;
	[SerializeField] private Transform m_widget_anchor_fortune_wheel;
	[SerializeField] private WidgetPlayerResource m_widget_currency_festival;

	///////////////////////////////////////////////////////////////////////////////
	// PROPERTIES
	///////////////////////////////////////////////////////////////////////////////

	public Transform GridButtonsTransform
	{
		get
		{
			return m_transform_grid_buttons;
		}
	}
	
	public Transform ButtonObjectivesTransform
	{
		get
		{
			return m_transform_button_objectives;
		}
	}

	public WidgetPlayerResource WidgetCurrencyFestival
	{
		get
		{
			return m_widget_currency_festival;
		}
	}

	///////////////////////////////////////////////////////////////////////////////
	// PUBLIC METHODS
	///////////////////////////////////////////////////////////////////////////////

	public void on_advisors_click()
	{
		dismiss();
		PopupManager.show<PopupAdvisorGacha>(UIShowSource.ScreenFestivalLauncherButtonAdvisorGacha);
	}
	
	/// <summary>
	/// The currency, crate and product buttons open the same popup and differ only in the show
	/// source they pass.
	/// </summary>
	public void on_currency_festival_click()
	{
		PopupManager.show<PopupFestivalCrates>(UIShowSource.ScreenFestivalLauncherButtonCurrencyFestival);
	}

	public void on_festival_crates_click()
	{
		PopupManager.show<PopupFestivalCrates>(UIShowSource.ScreenFestivalLauncherButtonFestivalCrates);
	}

	public void on_fortune_wheel_click()
	{
		dismiss();
		ScreenManager.show<ScreenFortuneWheel>(UIShowSource.ScreenMenuButtonFortuneWheel);
	}
	
	public void on_fortune_wheel_unavailable_click()
	{
		// Shows the manager's unavailable text, anchored at the fortune wheel slot.
		show_widget_unavailable_info(m_widget_anchor_fortune_wheel, FortuneWheelManager.DescriptionUnavailable);
	}
	
	public void on_product_iap_click()
	{
		PopupManager.show<PopupFestivalCrates>(UIShowSource.ScreenFestivalLauncherButtonProduct);
	}

	public void on_reward_crates_click()
	{
		dismiss();
		ScreenManager.show<ScreenRewardCrates>(UIShowSource.ScreenFestivalLauncherButtonRewardCrates);
	}
	
	public void on_festival_objectives_click()
	{
		dismiss();
		ScreenManager.show<ScreenFestivalObjectives>(UIShowSource.ScreenFestivalLauncherButtonObjectives);
	}

	///////////////////////////////////////////////////////////////////////////////
	// PROTECTED METHODS
	///////////////////////////////////////////////////////////////////////////////

	protected override void on_show_start()
	{
		base.on_show_start();
		// Availability sets both the button's state and whether it is visible at all.
		m_button_fortune_wheel.IsAvailable = FortuneWheelManager.IsAvailable;
		NGUITools.SetActive(m_button_fortune_wheel, FortuneWheelManager.IsAvailable);
		NGUITools.SetActive(m_display_sale, ProductFestivalCrate.IsCratesOnSale);
		NGUITools.SetActive(m_display_video_available, ProductFestivalVideo.IsAnyAvailable);
		start_timer();
	}

	protected override void fetch_seconds()
	{
		m_seconds = FestivalManager.SecondsRemaining;
		// 172800 seconds is 48 hours, so the timer color flag is true once less than that remains,
		// as with 100000 seconds left.
		UIHelper.set_timer_color(m_label_timer, (m_seconds < 172800d));
	}

	protected override void add_listeners()
	{
		base.add_listeners();
		FestivalManager.on_festival_state_changed_event += on_festival_state_changed_listener;
		ProductBase.on_product_purchased_event += on_product_purchased_listener;
	}
	
	protected override void on_game_unpause_listener()
	{
		base.on_game_unpause_listener();
		// Sale and video state are read again after a pause, but only while the screen is showing.
		if (IsShowing)
		{
			NGUITools.SetActive(m_display_sale, ProductFestivalCrate.IsCratesOnSale);
			NGUITools.SetActive(m_display_video_available, ProductFestivalVideo.IsAnyAvailable);
		}
	}

	///////////////////////////////////////////////////////////////////////////////
	// EVENT LISTENERS
	///////////////////////////////////////////////////////////////////////////////

	private void on_festival_state_changed_listener()
	{
		dismiss();
	}
	
	private void on_product_purchased_listener(ProductBase product, ProductSource source)
	{
		if (IsShowing)
		{
			NGUITools.SetActive(m_display_sale, ProductFestivalCrate.IsCratesOnSale);
			NGUITools.SetActive(m_display_video_available, ProductFestivalVideo.IsAnyAvailable);
		}
	}
}
