/*
 * Drives the HUD's top bar. It shows the currency widgets, the income-per-second label, the
 * premium-currency sale badge with its countdown, a badge for timed multipliers, and a banner that
 * rotates through whichever MenuBannerInfoController entries currently apply. Most listeners
 * hooked in add_listeners funnel into refresh, which does nothing while the HUD is hidden and
 * otherwise restarts update_widget_coroutine. That coroutine pulls a currency widget to the
 * foreground while a popup or screen asks for that currency. OnEnable starts a loop that rewrites
 * the income label only when the value changes, and on_show_start retypes the soft-currency widget
 * to the active lineage before refreshing and starting the banner rotation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;
using System.Diagnostics;

public class HUDTop : UIBase
{
	public Transform ButtonMenuTransform { get { return m_button_menu != null ? m_button_menu.transform : null; } }

	public MenuBannerInfoType CurrentMenuBannerInfoType { get { return m_current_menu_info != null ? m_current_menu_info.InfoType : MenuBannerInfoType.Invalid; } }

	/// <summary>
	/// Seconds each banner stays up before the rotation moves on. The inner loop of
	/// show_menu_info_coroutine takes 0.5 off this per WAIT_FOR_TIMER, so 15 gives 30 waits.
	/// </summary>
	[SerializeField] float m_duration_menu_info = 15f;
	[SerializeField]
	UIButton
		m_button_menu;
	[SerializeField]
	GameObject
		m_display_currency_premium,
		m_display_currency_premium_sale,
		m_display_menu,
		m_display_tournament,
		m_display_timed_multipliers_active,
		m_display_video_event;
	[SerializeField]
	UILabel
		m_label_income_per_second,
		m_label_menu_timer;
	[SerializeField]
	WidgetPlayerResource
		m_widget_generic;
	[SerializeField]
	UITweener
		m_tween_currency_soft_background;
	[SerializeField]
	AspectRatioDefinition[]
		m_aspect_ratios;
	[SerializeField]
	MenuBannerInfoController[]
		m_menu_banner_info_controllers;
	[SerializeField]
	UITweener[]
		m_tween_menu_banner_info_transition,
		m_tweens_currency_premium_sale_pulse,
		m_tweens_currency_premium_sale_warning;

	/// <summary>
	/// Filled in Awake with every WidgetPlayerResource under this object, inactive ones and
	/// m_widget_generic included.
	/// </summary>
	WidgetPlayerResource[]
		m_widgets;
	Coroutine
		m_coroutine_income,
		m_coroutine_menu_info,
		m_coroutine_timed_multipliers_active,
		m_coroutine_widgets;
	MenuBannerInfoController
		m_current_menu_info,
		m_default_menu_info;
	int
		m_double_precision,
		m_dirty_count;
	bool
		m_has_clicked_currency_premium,
		m_has_viewed_menu_info,
		m_is_currency_premium_warning;
	int
		m_menu_info_index;
	/// <summary>
	/// Setting the previous income to -1 makes the next pass of income_per_second_coroutine redraw
	/// the label, as long as the income itself is not -1.
	/// </summary>
	double
		m_previous_income_per_second,
		m_time_currency_premium_pulsed;

	public void on_menu_click()
	{
		ScreenManager.show<ScreenMenu>(UIShowSource.HUDTopButtonMenu);
	}

	/// <summary>
	/// Once TutorialFranchise06 is complete the click does nothing. Before that, it floats a hint
	/// over the menu button.
	/// </summary>
	public void on_menu_unavailable_click()
	{
		if (TutorialManager.is_complete<TutorialFranchise06>())
		{
			return;
		}

		FlyoffManager.show_flyoff<FlyoffTextDown>(new Choreography.Options
		{
			ChoreographyOrigin = m_button_menu.transform,
			Text = Localization.Get("LABEL_UPGRADE_BUSINESSES_FIRST")
		});
	}

	/// <summary>
	/// Ignored while the shop or VIP screen is already active. The flag set here stops
	/// on_timer_changed from playing further sale pulses, and nothing in this class clears it.
	/// </summary>
	public void on_add_currency_premium_click()
	{
		if (ScreenManager.is_active<ScreenShop>() || ScreenManager.is_active<ScreenVIP>())
		{
			return;
		}

		m_has_clicked_currency_premium = true;
		ScreenManager.show<ScreenShop>("CurrencyPremiumVariant", UIShowSource.HUDTopButtonCurrencyPremium);
	}

	public void on_add_currency_soft_click()
	{
		if (ScreenManager.is_active<ScreenShop>() || ScreenManager.is_active<ScreenVIP>())
		{
			return;
		}

		ScreenManager.show<ScreenShop>("CurrencySoftOne", UIShowSource.HUDTopButtonCurrencySoft);
	}

	/// <summary>
	/// Only widgets active in the hierarchy are paused, with -1 passed as the duration.
	/// unpause_all_widgets applies the same filter.
	/// </summary>
	public void pause_all_widgets()
	{
		if (GameHelperTycoon.is_null_empty(m_widgets))
		{
			return;
		}

		for (int i = 0; i < m_widgets.Length; ++i)
		{
			WidgetPlayerResource widget_player_resource = m_widgets.value_or_default(i);

			if (widget_player_resource == null)
			{
				continue;
			}

			if (widget_player_resource.gameObject.activeInHierarchy)
			{
				widget_player_resource.pause(-1f);
			}
		}
	}

	public void play_currency_soft_background_tween()
	{
		UIHelper.play(m_tween_currency_soft_background, true, true);
	}

	public void unpause_all_widgets()
	{
		if (GameHelperTycoon.is_null_empty(m_widgets))
		{
			return;
		}

		for (int i = 0; i < m_widgets.Length; ++i)
		{
			WidgetPlayerResource widget_player_resource = m_widgets.value_or_default(i);

			if (widget_player_resource == null)
			{
				continue;
			}

			if (widget_player_resource.gameObject.activeInHierarchy)
			{
				widget_player_resource.unpause();
			}
		}
	}

	/// <summary>
	/// Widgets are tested in array order. The first active, non-generic widget wins if its type
	/// equals the request, or if both the request and the widget are soft currencies. So an earlier
	/// widget showing another soft currency is returned ahead of a later exact match. When nothing
	/// matches, the generic widget is retyped to the request and returned.
	/// </summary>
	public WidgetPlayerResource get_widget(PlayerResourceType player_resource_type)
	{
		if (GameHelperTycoon.is_null_empty(m_widgets))
		{
			return null;
		}

		bool is_soft_currency = PlayerResourceManager.is_currency_soft(player_resource_type);

		for (int i = 0; i < m_widgets.Length; ++i)
		{
			WidgetPlayerResource widget_player_resource = m_widgets.value_or_default(i);

			if (widget_player_resource == null || widget_player_resource == m_widget_generic)
			{
				continue;
			}

			if (!widget_player_resource.gameObject.activeInHierarchy)
			{
				continue;
			}

			if (widget_player_resource.PlayerResourceType == player_resource_type)
			{
				return widget_player_resource;
			}

			if (is_soft_currency && PlayerResourceManager.is_currency_soft(widget_player_resource.PlayerResourceType))
			{
				return widget_player_resource;
			}
		}

		m_widget_generic.change_player_resource_type(player_resource_type);

		return m_widget_generic;
	}

	[Conditional("UNITY_EDITOR")]
	public void editor_validate()
	{
		Array.ForEach(m_aspect_ratios, x =>
		{
			
		});
	}

	/// <summary>
	/// Whatever widget get_widget returns for CurrencySoftA, possibly the generic one, is retyped
	/// to the active lineage's soft currency. This happens before refresh, so later lookups by that
	/// type find it.
	/// </summary>
	protected override void on_show_start()
	{
		base.on_show_start();

		UIHelper.refresh_anchors(m_aspect_ratios);

		WidgetPlayerResource widget_player_resource1 = get_widget(PlayerResourceType.CurrencySoftA);
		widget_player_resource1.change_player_resource_type(KingdomManager.CURRENCY_SOFT[KingdomManager.ActiveLineage]);

		refresh();
		show_menu_info();
	}

	/// <summary>
	/// The base timer counts the sale's remaining seconds; on_timer_changed and on_timer_complete
	/// react to it.
	/// </summary>
	protected override void fetch_seconds()
	{
		m_seconds = CurrencyPremiumSale.SecondsRemaining;
	}

	/// <summary>
	/// Once the warning has started, ticks do nothing until hide_currency_sale clears the flag.
	/// Below the warning threshold the warning tween starts once. Otherwise, the pulse replays
	/// whenever the pulse interval has passed and the player has not clicked the premium button.
	/// For example, with an interval of 30 and a pulse at time 100, the next pulse comes after 130.
	/// </summary>
	protected override void on_timer_changed()
	{
		base.on_timer_changed();

		if (m_is_currency_premium_warning)
		{
			return;
		}

		if (!CurrencyPremiumSale.IsAvailable)
		{
			hide_currency_sale();

			return;
		}

		if (CurrencyPremiumSale.SecondsRemaining < ABVariables.CURRENCY_PREMIUM_SALE_WARNING_TIME.Value)
		{
			m_is_currency_premium_warning = true;
			UIHelper.play(m_tweens_currency_premium_sale_warning, true, true);
		}
		else if (!m_has_clicked_currency_premium && Main.CurrentTime - m_time_currency_premium_pulsed > ABVariables.CURRENCY_PREMIUM_SALE_PULSE_TIME.Value)
		{
			m_time_currency_premium_pulsed = Main.CurrentTime;
			UIHelper.play(m_tweens_currency_premium_sale_pulse, true, true);
		}
	}

	protected override void on_timer_complete()
	{
		base.on_timer_complete();

		refresh();
	}

	/// <summary>
	/// Every event hooked here can change what the bar shows. Most route to refresh, which ignores
	/// calls while hidden.
	/// </summary>
	protected override void add_listeners()
	{
		base.add_listeners();

		CurrencyPremiumSale.on_currency_premium_sale_start_event += on_currency_premium_sale_start_listener;

		PlayerManager.on_player_prestige_start_event += on_player_prestige_start_listener;

		PopupBase.on_popup_show_event += on_popup_show_listener;
		PopupBase.on_popup_dismiss_event += on_popup_dismiss_listener;

		ProductBase.on_product_purchased_event += on_product_purchased_listener;

		ScreenBase.on_screen_show_event += on_screen_show_listener;
		ScreenBase.on_screen_dismiss_event += on_screen_dismiss_listener;

		TimedEffectShop.on_timed_effect_shop_expired_event += on_timed_effect_shop_expired_listener;

		TutorialBase.on_tutorial_dismiss_event += on_tutorial_dismiss_listener;

		UIManager.on_banner_add_toggle_event += on_banner_add_toggle_listener;

		VideoEventManager.on_video_event_state_changed_event += on_video_event_state_changed_listener;
	}

	/// <summary>
	/// Stops the rotation, hides every banner and shows the default one. This needs Awake to have
	/// found a controller of type Default.
	/// </summary>
	public void dismiss_menu_info()
	{
		GameHelperTycoon.stop_coroutine(this, ref m_coroutine_menu_info);

		for (int i = 0; i < m_menu_banner_info_controllers.Length; ++i)
		{
			m_menu_banner_info_controllers[i].set_active(false);
		}

		m_default_menu_info.set_active(true);
	}

	/// <summary>
	/// Resets the badge and both tweens and clears the warning flag, so a later sale starts in the
	/// pulse state again. Zeroing m_seconds clears the base timer's count.
	/// </summary>
	void hide_currency_sale()
	{
		NGUITools.SetActive(m_display_currency_premium_sale, false);
		UIHelper.reset(m_tweens_currency_premium_sale_pulse);
		UIHelper.reset(m_tweens_currency_premium_sale_warning);
		m_is_currency_premium_warning = false;
		m_seconds = 0;
	}

	/// <summary>
	/// The menu and premium displays appear only after TutorialFranchise06 is complete. The
	/// multiplier badge follows the combined tap and income coefficients. For example, 1.0 plus 1.5
	/// gives 2.5, which is above 2, so the badge turns on.
	/// </summary>
	public void refresh()
	{
		if (!IsShowing)
		{
			return;
		}

		refresh_currency_premium_sale();
		refresh_video_event();

		bool tutorial_business_on_buy_businesses_complete = TutorialManager.is_complete<TutorialFranchise06>();

		NGUITools.SetActive(m_display_menu, tutorial_business_on_buy_businesses_complete);
		NGUITools.SetActive(m_display_currency_premium, tutorial_business_on_buy_businesses_complete);

		double tap_timed_effect_coefficient = TapManager.get_tap_timed_effect_coefficient(KingdomManager.ActiveLineage);
		double income_timed_effect_coefficient = BuildingManager.get_timed_effect_coefficient(KingdomManager.ActiveIncomeMultipler);

		// Each branch is guarded by the badge's current state, so repeated refreshes act only when
		// the sum crosses 2 and do not restart the coroutine.
		if (GameHelperTycoon.is_active(m_display_timed_multipliers_active) && tap_timed_effect_coefficient + income_timed_effect_coefficient <= 2)
		{
			NGUITools.SetActive(m_display_timed_multipliers_active, false); // Important to disable BEFORE stopping coroutine.
			StopCoroutine(m_coroutine_timed_multipliers_active);
		}
		else if (!GameHelperTycoon.is_active(m_display_timed_multipliers_active) && tap_timed_effect_coefficient + income_timed_effect_coefficient > 2)
		{
			NGUITools.SetActive(m_display_timed_multipliers_active, true);
			GameHelperTycoon.start_coroutine(this, update_timed_multipler_coroutine(), ref m_coroutine_timed_multipliers_active);
		}

		GameHelperTycoon.start_coroutine(this, update_widget_coroutine(), ref m_coroutine_widgets);
	}

	/// <summary>
	/// check_requirements is called before IsAvailable is read. While the shop or VIP screen is
	/// active the badge stays hidden, but the timer still starts.
	/// </summary>
	void refresh_currency_premium_sale()
	{
		CurrencyPremiumSale.check_requirements();

		if (!CurrencyPremiumSale.IsAvailable)
		{
			hide_currency_sale();

			return;
		}

		NGUITools.SetActive(m_display_currency_premium_sale, !ScreenManager.is_active<ScreenShop>() && !ScreenManager.is_active<ScreenVIP>());

		start_timer();
	}

	/// <summary>
	/// For a prestige video event the badge follows prestige being active in the current lineage.
	/// For any other event it follows the feature state being Active.
	/// </summary>
	void refresh_video_event()
	{
		if (VideoEventManager.is_prestige(VideoEventManager.ActiveVideoEvent))
		{
			NGUITools.SetActive(m_display_video_event, VideoEventManager.is_prestige_active(KingdomManager.ActiveLineage));
		}
		else
		{
			NGUITools.SetActive(m_display_video_event, VideoEventManager.FeatureState == FeatureState.Active);
		}
	}

	/// <summary>
	/// When the viewed flag is set, only the default banner shows and no rotation starts.
	/// </summary>
	void show_menu_info()
	{
		if (!IsShowing)
		{
			return;
		}

		if (m_has_viewed_menu_info)
		{
			dismiss_menu_info();

			return;
		}

		GameHelperTycoon.start_coroutine(this, show_menu_info_coroutine(), ref m_coroutine_menu_info);
	}

	/// <summary>
	/// Each cycle hides every controller, gathers the relevant ones, and takes the one after the
	/// current banner in that list. The transition tween plays only when the banner actually
	/// changes. With no relevant controller, the default banner shows and the current banner is
	/// cleared. The countdown label is then refreshed on each wait until m_duration_menu_info runs
	/// out.
	/// </summary>
	public IEnumerator show_menu_info_coroutine()
	{
		dismiss_menu_info();

		while (true)
		{
			if (m_menu_info_index >= m_menu_banner_info_controllers.Length)
			{
				m_menu_info_index = 0;
			}

			List<MenuBannerInfoController> relevant_controllers = new List<MenuBannerInfoController>();
			MenuBannerInfoController controller = null;

			for (int i = 0; i < m_menu_banner_info_controllers.Length; ++i)
			{
				controller = m_menu_banner_info_controllers[i];
				controller.set_active(false);

				if (controller.IsRelevant)
				{
					relevant_controllers.Add(controller);
				}
			}

			if (relevant_controllers.Count != 0)
			{
				// The previous banner is passed in so the rotation advances past it within the
				// current relevant list.
				MenuBannerInfoController next_controller = GameHelperTycoon.get_next_wrapped(relevant_controllers, m_current_menu_info);

				if (next_controller != null && m_current_menu_info != next_controller)
				{
					NGUITools.play_tweens(m_tween_menu_banner_info_transition, true, true);
				}

				m_current_menu_info = next_controller;
				m_current_menu_info.set_active(true);
				UIHelper.set_timer(m_label_menu_timer, m_current_menu_info.fetch_time());
			}
			else
			{
				m_current_menu_info = null;

				m_default_menu_info.set_active(true);
			}

			float time_remaining = m_duration_menu_info;

			while (time_remaining > 0)
			{
				if (m_current_menu_info != null)
				{
					var time = m_current_menu_info.fetch_time();
					UIHelper.set_timer(m_label_menu_timer, time);
				}

				time_remaining -= 0.5f;

				yield return UIManager.WAIT_FOR_TIMER;
			}
		}
	}

	/// <summary>
	/// While a prestige is occurring the stored value is reset on each pass, so the label redraws
	/// as soon as the prestige ends. Otherwise the label changes only when building plus tap income
	/// differs from the last pass.
	/// </summary>
	IEnumerator income_per_second_coroutine()
	{
		m_previous_income_per_second = -1;

		while (true)
		{
			if (PlayerManager.IsPrestigeOccurring)
			{
				m_previous_income_per_second = -1;
				yield return UIManager.WAIT_FOR_UI_REFRESH;
				continue;
			}

			double income_per_second = BuildingManager.IncomePerSecond + TapManager.IncomePerSecond;

			if (income_per_second != m_previous_income_per_second && m_label_income_per_second != null)
			{
				UIHelper.set_loc(m_label_income_per_second, "LABEL_INCOME_PER_SECOND", StringDefinitions.build_string(KingdomManager.ActiveCurrencySoft, income_per_second, 0, m_double_precision, false));
			}

			m_previous_income_per_second = income_per_second;

			yield return UIManager.WAIT_FOR_UI_REFRESH;
		}
	}

	/// <summary>
	/// The coefficients are read before the yield and tested after it. So even a sum already at 2
	/// or less waits one UI refresh before the badge hides and the coroutine clears its own handle.
	/// </summary>
	IEnumerator update_timed_multipler_coroutine()
	{
		double tap = 0;
		double income = 0;

		do
		{
			tap = TapManager.get_tap_timed_effect_coefficient(KingdomManager.ActiveLineage);
			income = BuildingManager.get_timed_effect_coefficient(KingdomManager.ActiveIncomeMultipler);

			yield return UIManager.WAIT_FOR_UI_REFRESH;
		} while (tap + income > 2);

		NGUITools.SetActive(m_display_timed_multipliers_active, false);
		GameHelperTycoon.stop_coroutine(this, ref m_coroutine_timed_multipliers_active);
	}

	IEnumerator update_widget_coroutine()
	{
		m_dirty_count = 2; // Lets run this twice to fix discrepancies caused by large values.

		if (!IsShowing)
		{
			yield break;
		}

		WidgetPlayerResource widget_player_resource_premium = get_widget(PlayerResourceType.CurrencyPremium);
		WidgetPlayerResource widget_player_resource_soft = get_widget(KingdomManager.CURRENCY_SOFT[KingdomManager.ActiveLineage]);

		yield return null;

		UIHelper.refresh_anchors(m_aspect_ratios);

		// With m_dirty_count at 2, the body runs twice: --2 gives 1 and loops, --1 gives 0 and
		// stops. If either widget is missing the loop breaks, but the tournament badge and anchors
		// below still update.
		do
		{
			yield return null;

			if (widget_player_resource_premium == null || widget_player_resource_soft == null)
			{
				break;
			}

			if (PopupManager.is_currency_premium_requested() || ScreenManager.is_currency_premium_requested())
			{
				widget_player_resource_premium.pull_to_foreground(false);
			}
			else
			{
				widget_player_resource_premium.restore_parent();
			}

			if (PopupManager.is_currency_soft_requested() || ScreenManager.is_currency_soft_requested())
			{
				widget_player_resource_soft.pull_to_foreground(false);
			}
			else
			{
				widget_player_resource_soft.restore_parent();
			}
		} while (--m_dirty_count > 0);

		// The tournament badge shows only when the feature is active, the player is enrolled, and
		// the tournament's lineage is the active one.
		NGUITools.SetActive(m_display_tournament, TournamentManager.FeatureState == FeatureState.Active && TournamentManager.IsEnrolled && TournamentManager.ActiveLineage == KingdomManager.ActiveLineage);

		UIHelper.refresh_anchors(m_aspect_ratios);
		GameHelperTycoon.stop_coroutine(this, ref m_coroutine_widgets);
	}

	void on_banner_add_toggle_listener()
	{
		UIHelper.refresh_anchors(m_aspect_ratios);
	}

	void on_currency_premium_sale_start_listener()
	{
		refresh_currency_premium_sale();
	}

	protected override void on_game_unpause_listener()
	{
		base.on_game_unpause_listener();

		refresh();
	}

	/// <summary>
	/// Uses the same precision rule as Awake, and forces the income label to redraw with the new
	/// precision on the next pass.
	/// </summary>
	void on_number_format_change()
	{
		m_previous_income_per_second = -1;
		m_double_precision = UIManager.NumberFormat == NumberFormat.Scientific ? 5 : 2;
	}

	/// <summary>
	/// Shows zero income as soon as a prestige starts; income_per_second_coroutine leaves the label
	/// alone while the prestige runs.
	/// </summary>
	void on_player_prestige_start_listener(bool obj)
	{
		UIHelper.set_loc(m_label_income_per_second, "LABEL_INCOME_PER_SECOND", StringDefinitions.build_string(KingdomManager.ActiveCurrencySoft, 0, 0, m_double_precision, false));
	}

	void on_popup_show_listener(PopupBase popup)
	{
		refresh();
	}

	void on_popup_dismiss_listener(PopupBase popup)
	{
		refresh();
	}

	/// <summary>
	/// Only in-app purchase products trigger an anchor refresh.
	/// </summary>
	void on_product_purchased_listener(ProductBase product, ProductSource source)
	{
		if (product is ProductIAP)
		{
			UIHelper.refresh_anchors(m_aspect_ratios);
		}
	}

	void on_screen_show_listener(ScreenBase screen)
	{
		refresh();
	}

	void on_screen_dismiss_listener(ScreenBase screen)
	{
		refresh();
	}

	void on_timed_effect_shop_expired_listener(ProductShop product)
	{
		refresh();
	}

	void on_tutorial_dismiss_listener(TutorialBase tutorial)
	{
		if (tutorial is TutorialFranchise06)
		{
			refresh();
		}
	}

	void on_video_event_state_changed_listener()
	{
		refresh_video_event();
	}

	/// <summary>
	/// Refresh runs first and is ignored if the HUD is not showing yet. The income loop is then
	/// restarted, so repeated enables leave a single instance running.
	/// </summary>
	void OnEnable()
	{
		refresh();

		if (m_coroutine_income != null)
		{
			StopCoroutine(m_coroutine_income);
		}

		m_coroutine_income = StartCoroutine(income_per_second_coroutine());
	}

	/// <summary>
	/// Passing true includes inactive widgets, so widgets enabled later can still be found by
	/// get_widget. m_default_menu_info is the first controller of type Default, or null if there is
	/// none.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		m_widgets = GetComponentsInChildren<WidgetPlayerResource>(true);
		m_double_precision = UIManager.NumberFormat == NumberFormat.Scientific ? 5 : 2;
		m_default_menu_info = m_menu_banner_info_controllers.FirstOrDefault(x => { return x.InfoType == MenuBannerInfoType.Default; });
	}
}

/// <summary>
/// One inspector-configured banner. Its type decides both whether it applies now and which
/// countdown it shows.
/// </summary>
[Serializable]
public class MenuBannerInfoController
{
	public MenuBannerInfoType InfoType { get { return m_info_type; } }

	/// <summary>
	/// Default and GachaEvent return false, so the rotation never picks them. The default banner
	/// appears only through dismiss_menu_info or when no banner is relevant.
	/// </summary>
	public bool IsRelevant
	{
		get
		{
			switch (m_info_type)
			{
				case MenuBannerInfoType.Default: return false;
				case MenuBannerInfoType.FortuneWheelVideo: return VideoEventManager.is_video_available(VideoEventType.FortuneWheel);
				case MenuBannerInfoType.GoldEmpireVideo: return VideoEventManager.is_video_available(VideoEventType.GoldEmpire);
				case MenuBannerInfoType.PrestigeCurrencyVideo: return VideoEventManager.is_prestige_video_available(KingdomManager.ActiveLineage);
				case MenuBannerInfoType.TapjoyDailyBonus: return IncentivizeManager.IsTapjoyDailyBonusAvailable;
				case MenuBannerInfoType.GachaSales: return AdvisorGachaSale.IsAvailable;
				case MenuBannerInfoType.FestivalAdvisors: return FestivalManager.FeatureState == FeatureState.Active;
				case MenuBannerInfoType.GachaEvent: return false;
				default: return false;
			}
		}
	}

	[SerializeField]
	WidgetIcon2D
		m_widget_icon;

	[SerializeField]
	GameObject[]
		m_display;

	[SerializeField]
	MenuBannerInfoType
		m_info_type = MenuBannerInfoType.Invalid;

	/// <summary>
	/// Returns 0 for a banner that is not relevant. The three video types share VideoEventManager's
	/// remaining seconds, and the daily bonus counts down to midnight.
	/// </summary>
	public double fetch_time()
	{
		if (!IsRelevant)
		{
			return 0;
		}

		switch (m_info_type)
		{
			case MenuBannerInfoType.FortuneWheelVideo:
			case MenuBannerInfoType.GoldEmpireVideo:
			case MenuBannerInfoType.PrestigeCurrencyVideo: return VideoEventManager.SecondsRemaining;
			case MenuBannerInfoType.TapjoyDailyBonus: return Main.SecondsUntilMidnight;
			case MenuBannerInfoType.GachaSales: return AdvisorGachaSale.SecondsRemaining;
			case MenuBannerInfoType.FestivalAdvisors: return FestivalManager.SecondsRemaining;
			case MenuBannerInfoType.GachaEvent: return 0;
			default: return 0;
		}
	}

	/// <summary>
	/// On every show or hide, the daily bonus icon is reset to the sprite for the bonus's current
	/// resource type.
	/// </summary>
	public void set_active(bool active)
	{
		NGUITools.SetActive(m_display, active);

		if (m_info_type == MenuBannerInfoType.TapjoyDailyBonus && m_widget_icon != null)
		{
			m_widget_icon.change_sprite(WidgetPlayerResource.PLAYER_RESOURCE_SPRITE[IncentivizeManager.TapjoyDailyBonus.PlayerResourceType], null);
		}
	}
}
