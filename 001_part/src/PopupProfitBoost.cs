/*
 * Profit boost popup for the active lineage. refresh reads ProfitBoostManager,
 * PlayerResourceManager and A/B variables to choose the visible displays, tier art, buttons and
 * labels, then restarts the timer. A boost starts in one of two ways: on_purchase_click charges
 * the activation price, or on_incent_complete runs after a video. Both set m_is_flyoff_delay, and
 * the next refresh that sees it positive runs ux_coroutine. Two countdowns run side by side: the
 * base m_seconds until the daily reset, and m_seconds_profit_boost for the running boost.
 */
using UnityEngine;

public class PopupProfitBoost : PopupBase
{
	#region Fields
	/// <summary>
	/// Save key for the flag that hides the upgrades notice once the upgrades popup has been
	/// opened.
	/// </summary>
	const string SAVE_KEY_UPGRADES_NOTICE_SUPRESSED = "PopupProfitBoost::NoticeSupressed";

	[SerializeField] WidgetPlayerResource m_widget_player_resource;
	[SerializeField] WidgetStarRarity     m_widget_star_rarity;

	[SerializeField] Transform m_flyoff_origin;

	[SerializeField] UIButton m_button_purchase;
	[SerializeField] UIButton m_button_video;

	[SerializeField] UILabel m_label_active;
	[SerializeField] UILabel m_label_actived;
	[SerializeField] UILabel m_label_activate_price;
	[SerializeField] UILabel m_label_duration;
	[SerializeField] UILabel m_label_inactive;
	[SerializeField] UILabel m_label_is_available;
	[SerializeField] UILabel m_label_timer_profit_boost;
	[SerializeField] UILabel m_label_title;

	[SerializeField] GameObject m_display_active;
	[SerializeField] GameObject m_display_actived;
	[SerializeField] GameObject m_display_inactive;
	[SerializeField] GameObject m_display_upgrades;
	[SerializeField] GameObject m_display_upgrades_notice;

	[SerializeField] GameObject[] m_display_none;
	[SerializeField] GameObject[] m_display_bronze;
	[SerializeField] GameObject[] m_display_silver;
	[SerializeField] GameObject[] m_display_gold;
	[SerializeField] GameObject[] m_display_platinum;

	[SerializeField] UILabel[] m_label_multiplier;

	/// <summary>
	/// Only a positive value makes refresh start ux_coroutine. -1 means no flyoff is pending and is
	/// set on dismiss; ux_coroutine sets 0 after waiting so a later refresh does not replay it.
	/// </summary>
	float m_is_flyoff_delay = -1f;

	/// <summary>
	/// Per-lineage record of whether the upgrade redirect has already fired on this instance;
	/// ux_coroutine creates it lazily and dismissing does not clear it.
	/// </summary>
	System.Collections.Generic.Dictionary<LineageType, bool> m_is_redirected;

	Coroutine  m_coroutine_ux;
	/// <summary>
	/// Remaining boost time, read in fetch_seconds and then counted down locally in
	/// on_timer_changed.
	/// </summary>
	double     m_seconds_profit_boost;
	#endregion

	#region Properties
	public static bool IsPending { get; set; }

	/// <summary>
	/// Whichever activate button is visible, checking purchase first; null when neither is active.
	/// </summary>
	public Transform ButtonActivateTransform
	{
		get
		{
			if (m_button_purchase.is_active())
				return m_button_purchase.transform;

			else if (m_button_video.is_active())
				return m_button_video.transform;

			return null;
		}
	}

	/// <summary>
	/// Stored through SaveSystem under the save key, so once on_upgrades_click sets it, refresh
	/// keeps the upgrades notice hidden.
	/// </summary>
	public bool IsUpgradesNoticeSuppressed
	{
		get { return SaveSystem.get_bool(SAVE_KEY_UPGRADES_NOTICE_SUPRESSED); }
		private set { SaveSystem.set_bool(SAVE_KEY_UPGRADES_NOTICE_SUPRESSED, value); }
	}
	#endregion

	#region Methods
	public static bool show_if_pending(UIShowSource source)
	{
		if (!IsPending)
			return false;

		PopupManager.show<PopupProfitBoost>(source);
		IsPending = false;
		return true;
	}

	public void on_purchase_click()
	{
		PlayerResourceDelta playerResourceDelta = ProfitBoostManager.get_activation_price();
		// The currency of the activation price decides the source: a premium currency price counts
		// as CurrencyPremium, any other as TokenProfitBoost.
		var source = (playerResourceDelta.PlayerResourceType == PlayerResourceType.CurrencyPremium) ? ProfitBoostSource.CurrencyPremium : ProfitBoostSource.TokenProfitBoost;

		// If payment fails, the not-enough-currency popup opens and no boost is activated.
		if (!PlayerResourceManager.remove_amount(playerResourceDelta, PlayerResourceSource.ProfitBoost))
		{
			PopupManager.show<PopupNotEnoughCurrencyPremium>(playerResourceDelta, UIShowSource.PopupProfitBoostButtonActivate);
			return;
		}

		PopupNotificationsReminder.IsPending = true;

		ProfitBoostManager.activate_boost(KingdomManager.ActiveLineage, source);

		m_is_flyoff_delay = 0.1f;

		refresh();
	}

	public void on_upgrades_click()
	{
		IsUpgradesNoticeSuppressed = true;

		PopupManager.show<PopupProfitBoostUpgrades>(UIShowSource.PopupProfitBoostButtonUpgrades);
	}
	#endregion

	#region Overrides
	/// <summary>
	/// Zero or negative points activate nothing and return false. Otherwise the boost starts from
	/// the Video source, IsPending asks for a reopen through show_if_pending, and the longer 1.25
	/// flyoff delay waits for the next refresh.
	/// </summary>
	public override bool on_incent_complete(int points = 0)
	{
		if (points <= 0)
			return false;

		IsPending = true;

		PopupNotificationsReminder.IsPending = true;

		ProfitBoostManager.activate_boost(KingdomManager.ActiveLineage, ProfitBoostSource.Video);

		m_is_flyoff_delay = 1.25f;

		return true;
	}

	protected override void on_show_start()
	{
		base.on_show_start();

		// Opened from this source, the popup starts the video flow and dismisses instead of
		// displaying; any reward then arrives through on_incent_complete.
		if (ShowSource == UIShowSource.PopupNotEnoughCurrencySoftButtonProfitBoostBonus)
		{
			on_watch_video_click();

			dismiss();
		}
		else
			refresh();
	}

	protected override void on_dismiss_start()
	{
		base.on_dismiss_start();

		// Clearing both cancels a pending reopen and a flyoff that has not yet played.
		IsPending          = false;
		m_is_flyoff_delay  = -1f;
	}

	protected override void fetch_seconds()
	{
		// The daily reset countdown is clamped at zero once the reset time has passed.
		m_seconds               = System.Math.Max(0.0, ProfitBoostManager.TimeDailyReset - Main.CurrentTime);
		m_seconds_profit_boost  = ProfitBoostManager.get_seconds_remaining(KingdomManager.ActiveLineage);
	}

	protected override void on_timer_changed()
	{
		base.on_timer_changed();

		// Counts down 0.5 per call instead of querying the manager, and stops once at or below
		// zero; for example 0.3 becomes -0.2 and then stays.
		if (m_seconds_profit_boost > 0.0)m_seconds_profit_boost -= 0.5;

		UIHelper.set_timer(m_label_timer_profit_boost, m_seconds_profit_boost);

		// The daily reset timer shows only when no boost is running and no additions remain for
		// the lineage.
		m_label_timer.NGUITools_SetActive(m_seconds_profit_boost <= 0.0 && ProfitBoostManager.get_num_additions_remaining(KingdomManager.ActiveLineage) == 0);

		m_label_timer_profit_boost.NGUITools_SetActive(m_seconds_profit_boost > 0.0);
	}

	protected override void on_timer_complete()
	{
		base.on_timer_complete();

		refresh();
	}
	#endregion

	#region Methods
	/// <summary>
	/// Every display is hidden first and only the needed ones are then turned on, so the order of
	/// the SetActive calls matters.
	/// </summary>
	void refresh()
	{
		if (m_coroutine_ux != null)
			StopCoroutine(m_coroutine_ux);

		var lineage_type = KingdomManager.ActiveLineage;

		var profit_boost_bonus_state  = ProfitBoostManager.get_bonus_state(lineage_type);
		var is_profit_boost_active    = ProfitBoostManager.get_seconds_remaining(lineage_type) > 0.0;
		var is_show_tier              = profit_boost_bonus_state == ProfitBoostBonus.State.Active || profit_boost_bonus_state == ProfitBoostBonus.State.Available;
		// Activation is free only when the player holds a profit boost token and the lineage still
		// has tokens remaining.
		var is_profit_boost_free      = PlayerResourceManager.get_amount(PlayerResourceType.TokenProfitBoost) > 0.0 && ProfitBoostManager.get_num_tokens_remaining(lineage_type) > 0;
		var is_additions_remaining    = ProfitBoostManager.get_num_additions_remaining(lineage_type) > 0;

		// The video button shows only when activation costs something and the video A/B flag is
		// on; the purchase button shows whenever the video button does not.
		m_button_video.NGUITools_SetActive(!is_profit_boost_free && ABVariables.PROFIT_BOOST_IS_VIDEO_ENABLED.Value);
		m_button_purchase.NGUITools_SetActive(!m_button_video.is_active());
		m_label_timer.NGUITools_SetActive(false);

		m_display_active.NGUITools_SetActive(is_profit_boost_active);
		m_display_actived.NGUITools_SetActive(false);
		m_display_inactive.NGUITools_SetActive(!is_profit_boost_active);
		m_display_upgrades.NGUITools_SetActive(PlayerManager.Level >= ABVariables.PROFIT_BOOST_UPGRADE_REQUIRED_LEVEL.Value);
		m_display_upgrades_notice.NGUITools_SetActive(!IsUpgradesNoticeSuppressed);
		m_display_none.NGUITools_SetActive(false);
		m_display_bronze.NGUITools_SetActive(false);
		m_display_silver.NGUITools_SetActive(false);
		m_display_gold.NGUITools_SetActive(false);
		m_display_platinum.NGUITools_SetActive(false);
		m_label_timer_profit_boost.NGUITools_SetActive(false);
		m_widget_player_resource.NGUITools_SetActive(is_profit_boost_free);

		// Tier art needs an Active or Available state and an existing bonus. For example,
		// Available with a Gold bonus gives Gold; any other state gives None, which also keys the
		// title and the activated phrase.
		var tier_type = is_show_tier && ProfitBoostManager.ProfitBoostBonus != null ? ProfitBoostManager.ProfitBoostBonus.TierType : TierType.None;

		switch (tier_type)
		{
			case TierType.None    : m_display_none.NGUITools_SetActive(true);                break;
			case TierType.Bronze  : m_display_bronze.NGUITools_SetActive(is_show_tier);      break;
			case TierType.Silver  : m_display_silver.NGUITools_SetActive(is_show_tier);      break;
			case TierType.Gold    : m_display_gold.NGUITools_SetActive(is_show_tier);        break;
			case TierType.Platinum: m_display_platinum.NGUITools_SetActive(is_show_tier);    break;
		}

		m_button_purchase.IsAvailable  = is_profit_boost_free || ProfitBoostManager.get_num_purchases_remaining(lineage_type) > 0;
		m_button_video.IsAvailable     = ProfitBoostManager.get_num_videos_remaining(lineage_type) > 0;

		// A running boost with no additions left locks both buttons and shows the activated
		// display.
		if (is_profit_boost_active && !is_additions_remaining)
		{
			m_button_purchase.IsAvailable = m_button_video.IsAvailable = false;
			m_display_actived.NGUITools_SetActive(true);
		}

		if (m_button_purchase.is_active() && !m_button_purchase.IsAvailable || m_button_video.is_active() && !m_button_video.IsAvailable)
			m_label_timer_profit_boost.NGUITools_SetActive(true);

		// With no boost running and no additions left, the daily reset timer and the availability
		// label are shown.
		var is_token_profit_boost_unavailable = !is_profit_boost_active && !is_additions_remaining;

		m_label_timer.NGUITools_SetActive(is_token_profit_boost_unavailable);
		m_label_is_available.NGUITools_SetActive(is_token_profit_boost_unavailable);

		var duration   = ProfitBoostManager.get_duration(lineage_type);
		var multiplier = StringDefinitions.double_to_string(ProfitBoostManager.get_multiplier(lineage_type, true), 2, true);

		UIHelper.set_value(m_label_title,          StringDefinitions.TITLE_PROFIT_BOOST_BONUS[tier_type]);
        UIHelper.set_loc(m_label_active,           "DESCRIPTION_PROFIT_BOOST_DURATION_ACTIVE", multiplier, StringDefinitions.DISPLAY_NAMES_LINEAGE[lineage_type]);
        UIHelper.set_value(m_label_activate_price, is_profit_boost_free ? Localization.Get("LABEL_FREE") : StringDefinitions.double_to_string(ProfitBoostManager.get_activation_price().Amount, 2, true));
		UIHelper.set_loc(m_label_duration,         "DESCRIPTION_PROFIT_BOOST_DURATION", StringDefinitions.build_timer(duration));
		UIHelper.set_loc(m_label_inactive,         "LABEL_PROFIT_MULTIPLIER", multiplier);
		UIHelper.set_loc(m_label_actived,          "PHRASE_ACTIVED", StringDefinitions.DISPLAY_NAMES_PROFIT_BOOST_BONUS[tier_type]);
		UIHelper.set_loc(m_label_multiplier,       "LABEL_PROFIT_MULTIPLIER", multiplier);

		if (m_widget_star_rarity != null)m_widget_star_rarity.populate(tier_type);

		// Only a fresh activation leaves m_is_flyoff_delay positive; start_timer runs in every
		// case.
		if (m_is_flyoff_delay > 0f)
			m_coroutine_ux = StartCoroutine(ux_coroutine());

		start_timer();
	}

	/// <summary>
	/// Input stays disabled while the flyoff plays and while the possible redirect to the upgrades
	/// popup happens.
	/// </summary>
	System.Collections.IEnumerator ux_coroutine()
	{
		disable_input(this);

		var lineage_type = KingdomManager.ActiveLineage;
		var options      = new Choreography.Options { ChoreographyOrigin = m_flyoff_origin, ShowDelay = m_is_flyoff_delay };

		options.Text          = StringDefinitions.build_timer(ProfitBoostManager.get_duration(lineage_type));
		options.BezierOptions = new BezierPath.Options { IsEndMoving = true };

		FlyoffManager.show_flyoff<FlyoffTextUpPlayerResource>(options);

		yield return new WaitForSeconds(m_is_flyoff_delay);

		m_is_flyoff_delay = 0f;

		if (m_is_redirected.is_null_or_empty())
		{
			m_is_redirected = new System.Collections.Generic.Dictionary<LineageType, bool>(4);

			// Padded with false for each lineage so the indexer below finds a key for the active
			// one.
			m_is_redirected.pad_missing_enums(false);
		}

		// The redirect needs the A/B flag, the required player level, and no earlier redirect for
		// this lineage; it waits a further 0.3 before opening the upgrades popup.
		if (ABVariables.PROFIT_BOOST_UPGRADE_REDIRECT.Value && PlayerManager.Level >= ABVariables.PROFIT_BOOST_UPGRADE_REQUIRED_LEVEL.Value && !m_is_redirected[lineage_type])
		{
			yield return new WaitForSeconds(0.3f);

			m_is_redirected[lineage_type] = true;

			PopupManager.show<PopupProfitBoostUpgrades>(UIShowSource.PopupProfitBoostButtonActivate);
		}

		enable_input(this);
	}
	#endregion
}
