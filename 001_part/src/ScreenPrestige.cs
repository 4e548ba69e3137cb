/*
 * Shows the prestige screen for the active lineage, where the player starts a prestige and spends
 * prestige currency on prestige perks listed in a scrollable view. on_show_start captures the
 * lineage, localizes labels with the lineage's prestige currency name, rebuilds the list and
 * starts a once-per-second refresh loop that recalculates the profit bonus and potential prestige
 * displays. Two coroutines play effects: one after a prestige completes and one after a perk
 * purchase. Each disables input, may run a first-prestige Earth tutorial and raises a static
 * completion event. While either coroutine handle is non-null, the click handlers and the refresh
 * loop do nothing, so the handles act as a shared busy flag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ScreenPrestige : ScreenScrollable {

	/// <summary>
	/// Passed to is_prestige_premature in on_prestige_click to choose between the warning popup and
	/// the confirmation popup.
	/// </summary>
	private const double PREMATURE_COEFFICIENT = 0.5;

	/// <summary>
	/// Raised at the end of prestige_effects_coroutine, after any tutorial delays and before input
	/// is enabled again.
	/// </summary>
	public static event System.Action on_prestige_effects_complete_event;
	/// <summary>
	/// Raised at the end of purchase_effects_coroutine, after the effect tweens and any tutorial.
	/// </summary>
	public static event System.Action on_purchase_effects_complete_event;

	public Transform ButtonClaimTransform { get { return m_button_claim.transform; } }
	public Transform ButtonDismissTransform { get { return m_button_dismiss.transform; } }
	public WidgetPlayerResource WidgetCurrencyPrestige { get { return m_widget_currency_prestige; } }

	/// <summary>
	/// How many inactive perks whose requirement is not met fetch_data still lists. With 2 and
	/// perks A (met), B, C, D (unmet), E (met), the list is A, B, C; D raises the count to 3, which
	/// ends the loop, so E is dropped as well.
	/// </summary>
	[SerializeField] private int m_unaffordable_prestige_tiers;

	/// <summary>
	/// Seconds each tutorial waits before showing its second label.
	/// </summary>
	[SerializeField] private float m_tutorial_delay_a = 0f;
	/// <summary>
	/// Seconds each tutorial waits after the second label before raising its completion event.
	/// </summary>
	[SerializeField] private float m_tutorial_delay_b = 0f;

	[SerializeField] private TweenController m_tween_controller_tutorial = null;

	[SerializeField] private Transform m_widget_anchor_prestige = null;

	[SerializeField] private WidgetPlayerResource m_widget_currency_prestige = null;
	[SerializeField] private WidgetPlayerResource m_widget_token_prestige = null;

	[SerializeField] private UIButton m_button_claim = null;
	[SerializeField] private UIButton m_button_dismiss = null;
	[SerializeField] private UIButton m_button_perks_active = null;
	[SerializeField] private UIButton m_button_perks_inactive = null;
	[SerializeField] private UIButton m_button_purchase_all = null;

	[SerializeField] private UILabel m_label_claim = null;
	[SerializeField] private UILabel m_label_current_header = null;
	[SerializeField] private UILabel m_label_prestige_info = null;
	[SerializeField] private UILabel m_label_profit_bonus_header = null;
	[SerializeField] private UILabel m_label_profit_bonus_per_currency_prestige = null;
	[SerializeField] private UILabel m_label_title = null;
	[SerializeField] private UILabel m_label_tutorial_profits_a = null;
	[SerializeField] private UILabel m_label_tutorial_profits_b = null;
	[SerializeField] private UILabel m_label_video_event = null;

	[SerializeField] private GameObject m_display_video_event = null;
	[SerializeField] private GameObject m_display_video_event_max = null;

	[SerializeField] private GameObject[] m_display_potential = null;
	[SerializeField] private GameObject[] m_display_potential_advisor = null;
	[SerializeField] private GameObject[] m_display_potential_advisor_vip = null;
	[SerializeField] private GameObject[] m_display_potential_vip = null;

	/// <summary>
	/// Index 0 is switched on every refresh; index 1 is switched on only when prestige is available
	/// and otherwise stays hidden.
	/// </summary>
	[SerializeField] private GameObject[] m_display_profit_bonus = null;
	[SerializeField] private GameObject[] m_display_profit_bonus_advisor = null;

	[SerializeField] private GameObject[] m_display_purchase_effect = null;

	[SerializeField] private GameObject[] m_display_unlock = null;

	[SerializeField] private UIAnchor[] m_anchors = null;

	[SerializeField] private UILabel[] m_label_potential_header = null;
	[SerializeField] private UILabel[] m_label_profit_bonus_current = null;
	[SerializeField] private UILabel[] m_label_profit_bonus_delta = null;
	[SerializeField] private UILabel[] m_label_prestige_delta = null;
	[SerializeField] private UILabel[] m_label_unlock_currency_soft = null;

	[SerializeField] private UITweener[] m_tweens_purchase_effect = null;

	/// <summary>
	/// Stays Invalid until on_show_start; while Invalid, refresh returns early and fetch_data
	/// returns an empty array.
	/// </summary>
	private LineageType m_lineage_type = LineageType.Invalid;
	
	/// <summary>
	/// Set from show arguments or the prestige-complete listener. Non-null means flyoffs are still
	/// to be played; prestige_effects_coroutine clears it when it finishes.
	/// </summary>
	private PlayerResourceDelta m_pending_currency_prestige = null;

	/// <summary>
	/// Non-null while the matching coroutine runs; the click guards and refresh_coroutine test
	/// these to block other work.
	/// </summary>
	private Coroutine m_coroutine_prestige_effects = null;
	private Coroutine m_coroutine_purchase_effects = null;

	/// <summary>
	/// Chooses whether fetch_data lists active or inactive perks; reset to false on every show.
	/// </summary>
	private bool m_show_active_perks = false;

	/// <summary>
	/// Reached only from a button that refresh_buttons shows on developer devices.
	/// </summary>
	public void on_perks_active_click() {
		if (m_coroutine_prestige_effects != null || m_coroutine_purchase_effects != null) {
			return;
		}

		m_show_active_perks = true;
		m_scrollable_base.update_data(fetch_data());

		refresh_buttons();
	}

	/// <summary>
	/// has_amount is checked first so a shortfall shows an error popup; remove_amount can still
	/// fail, and then the method returns without a message.
	/// </summary>
	public void on_perk_click(PerkPrestige perk) {
		if (perk == null || perk.IsActive) {
			return;
		}

		PlayerResourceDelta cost_delta = perk.get_cost(true);
		if (!PlayerResourceManager.has_amount(cost_delta)) {
			PopupManager.show<PopupGenericMessage>(
				Localization.Get("TITLE_ERROR"),
				Localization.Get("ERROR_NOT_ENOUGH_CURRENCY")
			);
			return;
		}

		// Attempt to purchase
		if (!PlayerResourceManager.remove_amount(cost_delta, PlayerResourceSource.Perk)) {
			return;
		}

		perk.activate();

		// Refresh items
		refresh();
		// The list is refetched because the bought perk is now active and leaves the inactive
		// view.
		m_scrollable_base.update_data(fetch_data());

		// A purchase made while the effect is still playing does not start a second copy.
		if (m_coroutine_purchase_effects == null) {
			m_coroutine_purchase_effects = StartCoroutine(purchase_effects_coroutine());
		}
	}

	public void on_perks_inactive_click() {
		if (m_coroutine_prestige_effects != null || m_coroutine_purchase_effects != null) {
			return;
		}

		m_show_active_perks = false;
		m_scrollable_base.update_data(fetch_data());

		refresh_buttons();
	}

	public void on_prestige_click() {
		if (m_coroutine_prestige_effects != null || m_coroutine_purchase_effects != null) {
			return;
		}

		if (!PlayerManager.is_prestige_available(m_lineage_type, 0)) {
			return;
		}

		// The screen is dismissed before the popup opens.
		dismiss();

		if (PlayerManager.is_prestige_premature(KingdomManager.ActiveLineage, PREMATURE_COEFFICIENT)) {
			PopupManager.show<PopupPrestigeWarning>(UIShowSource.ScreenPrestigeButtonPrestige);
		} else {
			PopupManager.show<PopupPrestigeConfirmation>(UIShowSource.ScreenPrestigeButtonPrestige);
		}
	}

	public void on_prestige_unavailable_click() {
		if (m_coroutine_prestige_effects != null || m_coroutine_purchase_effects != null) {
			return;
		}

		// The figure shown is the soft currency required for the minimum prestige plus the soft
		// currency already earned since the last prestige.
		double min_cur_prestige = PlayerManager.get_min_currency_prestige(LineageType.Invalid);
		double req_cur_prestige = PlayerManager.get_required_currency_soft_for_prestige(KingdomManager.ActiveLineage, min_cur_prestige);
		req_cur_prestige += PlayerResourceManager.get_amount_since_prestige(KingdomManager.ActiveCurrencySoft);

		string percent_text = StringDefinitions.build_string(KingdomManager.ActiveCurrencySoft, req_cur_prestige, 0, 2, true);
		string description_text = Localization.Format("DESCRIPTION_LOCKED_CURRENCY_SOFT", percent_text);
		
		show_widget_unavailable_info(m_widget_anchor_prestige, description_text);
	}

	/// <summary>
	/// Buys perks in fetch_data order and has no busy guard or purchase effect. The first perk that
	/// cannot be paid ends the loop, and the list is refreshed once at the end.
	/// </summary>
	public void on_purchase_all_click() {
		ISortable[] sortables = fetch_data();
		foreach(ISortable entry in sortables) {
			PerkPrestige perk = entry as PerkPrestige;
			if (perk == null || perk.IsActive) {
				return;
			}

			// Attempt to remove earth shards
			PlayerResourceDelta cost_delta = perk.get_cost(true);
			if (!PlayerResourceManager.remove_amount(cost_delta, PlayerResourceSource.Perk)) {
				break;
			}

			perk.activate();
		}

		m_scrollable_base.update_data(fetch_data());
	}

	/// <summary>
	/// Forwards to the base handler only when this lineage's prestige video event is active and its
	/// current video is available.
	/// </summary>
	public override void on_watch_video_click() {
		VideoEventType video = VideoEventManager.ActiveVideoEvent;

		if (!VideoEventManager.is_prestige_active(m_lineage_type) || !VideoEventManager.is_video_available(video)) {
			return;
		}

		base.on_watch_video_click();
	}

	public override void show(params object[] args) {
		if (args.Length > 0) {
			// Stored before base.show runs; show_currency_prestige_flyoffs, called from
			// on_show_start, plays flyoffs only when this is non-null.
			m_pending_currency_prestige = GameHelperTycoon.get<PlayerResourceDelta>(args);
		}

		base.show(args);
	}

	/// <summary>
	/// Returns false for zero or negative points and when incent_video_successful gives no reward;
	/// otherwise the reward goes to the popup manager and the video labels are redrawn.
	/// </summary>
	public override bool on_incent_complete(int points = 0) {
		if (points <= 0) {
			return false;
		}
		
		RewardPlayerResource reward = VideoEventManager.incent_video_successful();
		if (reward == null) {
			return false;
		}

		PopupManager.handle_reward(reward, false, UIShowSource.ScreenPrestigeButtonWatch);
		refresh_video_event();

		return true;
	}

	public override void refresh() {
		base.refresh();

		if (m_lineage_type == LineageType.Invalid) {
			return;
		}

		// Every variant display is hidden first, so the branches below only need to switch on the
		// one that applies.
		NGUITools.SetActive(m_display_potential_advisor, false);
		NGUITools.SetActive(m_display_potential_advisor_vip, false);
		NGUITools.SetActive(m_display_potential, false);
		NGUITools.SetActive(m_display_potential_vip, false);
		NGUITools.SetActive(m_display_profit_bonus_advisor, false);
		NGUITools.SetActive(m_display_profit_bonus, false);
		NGUITools.SetActive(m_display_unlock, false);
		NGUITools.SetActive(m_widget_token_prestige, false);

		// The VIP variant is used whenever the VIP prestige coefficient is positive.
		bool is_vip = VIPManager.CoefficientCurrencyPrestige > 0;

		bool is_advisor = AdvisorManager.is_perk_active(PerkType.PrestigePotency, m_lineage_type);
		bool is_advisor_efficiency = AdvisorManager.is_perk_active(PerkType.CurrencyPrestigePotency, m_lineage_type);

		double potential_cur_prestige = PlayerManager.get_potential_currency_prestige(
			m_lineage_type, true, true, true, true
		);
		// The income bonus from prestige currency the player already owns; the call with 1.0 below
		// gives the bonus per single unit.
		double bonus_value = PlayerManager.get_prestige_income_bonus(m_lineage_type);

		// Set profit bonus multiplier singular and plural values
		UIHelper.set_percent(m_label_profit_bonus_current, bonus_value, 0);
		UIHelper.set_percent(
			m_label_profit_bonus_per_currency_prestige,
			PlayerManager.get_prestige_income_bonus(m_lineage_type, 1.0),
			0
		);

		// Advisor for profit bonus
		NGUITools.SetActive(m_display_profit_bonus_advisor[0], is_advisor_efficiency);
		NGUITools.SetActive(m_display_profit_bonus[0], !is_advisor_efficiency);

		// If unavailable
		if (!PlayerManager.is_prestige_available(m_lineage_type, 0)) {
			NGUITools.SetActive(m_display_unlock, true);

			// Calculate the prestige requirement
			const double delta_cur_prestige = 0;
			double min_cur_prestige = PlayerManager.get_min_currency_prestige(m_lineage_type);
			double req_cur_prestige = PlayerManager.get_required_currency_soft_for_prestige(m_lineage_type, min_cur_prestige);
			double delta_profit_bonus = 0;

			// Prestige currency delta label
			UIHelper.set_percent(m_label_profit_bonus_delta, delta_profit_bonus, 0);
			UIHelper.set_value(m_label_prestige_delta, delta_cur_prestige, 2, true);

			// Calculate the soft currency requirement
			UIHelper.set_value(
				m_label_unlock_currency_soft,
				KingdomManager.ActiveCurrencySoft,
				req_cur_prestige,
				0,
				4
			);

			m_button_claim.IsAvailable = false;

		// If unlocked
		} else {
			// A potential at or above 1e308 shows no bonus delta and keeps the claim button
			// disabled; 1e308 is close to the largest double. For example, a potential of 0
			// disables claiming and a potential of 5 enables it.
			double delta_profit_bonus = (potential_cur_prestige < 1e308) ?
				PlayerManager.get_prestige_income_bonus(m_lineage_type, potential_cur_prestige) :
				0;

			UIHelper.set_percent(m_label_profit_bonus_delta, delta_profit_bonus, 1);
			UIHelper.set_value(m_label_prestige_delta, potential_cur_prestige, 1, true);

			m_button_claim.IsAvailable = (potential_cur_prestige > 0 && potential_cur_prestige < 1e308);

			// The token widget appears only when claiming is possible and the player holds at
			// least one TokenPrestige.
			bool can_claim_token = (m_button_claim.IsAvailable && PlayerResourceManager.has_amount(PlayerResourceType.TokenPrestige, 1));

			// Show / hide information about claiming currency prestige vs token prestige
			if (is_advisor && !is_vip) {
				NGUITools.SetActive(m_display_potential_advisor, true);
			} else if (is_advisor && is_vip) {
				NGUITools.SetActive(m_display_potential_advisor_vip, true);
			} else if (!is_advisor && !is_vip) {
				NGUITools.SetActive(m_display_potential, true);
			} else if (!is_advisor && is_vip) {
				NGUITools.SetActive(m_display_potential_vip, true);
			}

			NGUITools.SetActive(m_display_profit_bonus_advisor[1], is_advisor_efficiency);
			NGUITools.SetActive(m_display_profit_bonus[1], !is_advisor_efficiency);

			// Show / hide token prestige widget
			NGUITools.SetActive(m_widget_token_prestige, can_claim_token);
		}
	}

	protected override void on_show_start() {
		base.on_show_start();

		m_show_active_perks = false;
		// The lineage is captured before fetch_data and the labels run, because both depend on it.
		m_lineage_type = KingdomManager.ActiveLineage;

		PlayerResourceType cur_type = KingdomManager.ActiveCurrencyPrestige;
		string cur_name = StringDefinitions.DISPLAY_NAMES_PLAYER_RESOURCE_PLURAL[cur_type];

		// Hook up widgets
		m_widget_currency_prestige.change_player_resource_type(cur_type);

		// Set localization
		UIHelper.set_loc(m_label_claim, "LABEL_ACTIVATE_CURRENCY_PRESTIGE", cur_name);
		UIHelper.set_loc(m_label_current_header, "PHRASE_CURRENTLY_OWNED", cur_name);
		UIHelper.set_loc(m_label_potential_header, "PHRASE_ACTIVATE_PRESTIGE_CURRENCY", cur_name);
		UIHelper.set_loc(m_label_prestige_info, "DESCRIPTION_PRESTIGE", cur_name);
		UIHelper.set_loc(m_label_profit_bonus_header, "PHRASE_PROFIT_BONUS_PER_PRESTIGE_CURRENCY", StringDefinitions.DISPLAY_NAMES_PLAYER_RESOURCE[cur_type]);
		UIHelper.set_value(m_label_title, cur_name);

		// Refresh contents
		m_scrollable_base.rebuild(fetch_data());

		refresh_buttons();
		refresh_video_event();

		// The purchase handle and the effect display are cleared on every show so that a stale
		// handle cannot keep the click guards blocked.
		m_coroutine_purchase_effects = null;
		NGUITools.SetActive(m_display_purchase_effect, false);
		NGUITools.SetActive(m_tween_controller_tutorial, false);
		
		show_currency_prestige_flyoffs();
		// A new refresh loop is started on each show.
		StartCoroutine(refresh_coroutine());
	}

	protected override void add_listeners() {
		base.add_listeners();
		// Prestige completion queues flyoffs, and video event changes redraw the video panel.
		PlayerManager.on_player_prestige_complete_event += on_player_prestige_complete_listener;
		VideoEventManager.on_video_event_state_changed_event += on_video_event_state_changed_listener;
	}
	
	/// <summary>
	/// The active view lists only active perks. The inactive view lists inactive perks in
	/// PerkManager order until more than m_unaffordable_prestige_tiers of them have an unmet
	/// requirement.
	/// </summary>
	protected override ISortable[] fetch_data() {
		if (m_lineage_type == LineageType.Invalid) {
			return new ISortable[0];
		}

		List<PerkPrestige> prestige_perks = PerkManager.get_perks(m_lineage_type);
		List<PerkPrestige> rebuild_perks = new List<PerkPrestige>(prestige_perks.Count);

		int num_unaffordable_prestige = 0;
		for (int i = 0; i < prestige_perks.Count; i++) {
			PerkPrestige perk = prestige_perks[i];

			// Case when viewing active perks
			if (m_show_active_perks) {
				if (perk.IsActive) {
					rebuild_perks.Add(perk);
				}

				continue;
			}

			// Case when viewing inactive perks
			if (perk.IsActive) {
				continue;
			}

			PlayerResourceDelta requirement = perk.get_requirement(true);
			if (!PlayerResourceManager.has_amount(requirement)) {
				num_unaffordable_prestige++;
				if (num_unaffordable_prestige > m_unaffordable_prestige_tiers) {
					// Exclude all subsequent currency prestiges if they are locked. They're this way for a reason
					break;
				}
			}

			rebuild_perks.Add(perk);	
		}

		return rebuild_perks.ToArray();
	}

	protected override void fetch_seconds() {
		// The screen's countdown follows the remaining seconds of the video event.
		m_seconds = VideoEventManager.SecondsRemaining;
	}

	/// <summary>
	/// After any popup closes while a prestige delta is pending, the list is rebuilt and the
	/// flyoffs are started.
	/// </summary>
	protected override void on_popup_dismiss_listener(PopupBase popup) {
		base.on_popup_dismiss_listener(popup);

		if (m_pending_currency_prestige == null) {
			return;
		}

		// Refresh create / destroy items in scrollable mask
		m_scrollable_base.rebuild(fetch_data());
		show_currency_prestige_flyoffs();
	}

	private void refresh_buttons() {
		// Both perk toggles and the buy-all button appear only on developer devices, and only one
		// toggle is visible at a time.
		NGUITools.SetActive(m_button_perks_active, DebugManager.IsDeveloperDevice && !m_show_active_perks);
		NGUITools.SetActive(m_button_perks_inactive, DebugManager.IsDeveloperDevice && m_show_active_perks);
		NGUITools.SetActive(m_button_purchase_all, DebugManager.IsDeveloperDevice);
	}

	private void show_currency_prestige_flyoffs() {
		// Plays nothing while the screen is hidden or nothing is pending, and does not restart a
		// running effect.
		if (!IsShowing || m_pending_currency_prestige == null) {
			return;
		}

		if (m_coroutine_prestige_effects == null) {
			m_coroutine_prestige_effects = StartCoroutine(prestige_effects_coroutine());
		}
	}

	/// <summary>
	/// Calls refresh once a second, skipping any tick on which an effects coroutine is running.
	/// </summary>
	private IEnumerator refresh_coroutine() {
		while (true) {
			// Don't refresh when coroutines are running
			if (m_coroutine_prestige_effects == null && m_coroutine_purchase_effects == null) {
				refresh();
			}

			yield return GameHelper.WAIT_FOR_SECOND;
		}
	}

	private IEnumerator prestige_effects_coroutine() {
		disable_input(this);
		m_button_claim.IsAvailable = false;
		// The currency widget is paused so it does not update while the flyoffs are in the air.
		m_widget_currency_prestige.pause();

		// Show server-informed claimed resources (because of the delay in Tapjoy completion callback)
		float delay = FlyoffManager.show_player_resource_flyoffs(this, m_pending_currency_prestige, 1, m_button_claim.transform);
		// Waits for the delay that show_player_resource_flyoffs returns.
		yield return new WaitForSeconds(delay);

		// Bonus to be income from claimed resource
		double bonus_current = PlayerManager.get_prestige_income_bonus(m_lineage_type);

		// If the income bonus is positive (i.e. a percentage), the lineage is Earth, and this is the first prestige
		if (bonus_current > 0.01 && m_lineage_type == LineageType.Earth && Statistics.get_num_prestiges(LineageType.Earth) == 1) {
			NGUITools.SetActive(m_tween_controller_tutorial, true);

			string percent_text = StringDefinitions.build_percent(bonus_current, 0);
			UIHelper.set_loc(m_label_tutorial_profits_a, "PHRASE_PROFIT_MULTIPLIER_BONUS", percent_text);
			UIHelper.set_loc(m_label_tutorial_profits_b, "PHRASE_PROFIT_MULTIPLIER", "0%");

			yield return new WaitForSeconds(m_tutorial_delay_a);
			UIHelper.set_loc(m_label_tutorial_profits_b, "PHRASE_PROFIT_MULTIPLIER", percent_text);

			yield return new WaitForSeconds(m_tutorial_delay_b);
		}
		
		if (on_prestige_effects_complete_event != null) {
			on_prestige_effects_complete_event();
		}

		// Both fields are cleared before input is enabled again, so the click guards and the
		// refresh loop resume.
		m_pending_currency_prestige = null;
		m_coroutine_prestige_effects = null;

		enable_input(this);
	}
	
	private IEnumerator purchase_effects_coroutine() {
		disable_input(this);
		m_button_claim.IsAvailable = false;

		// Shows the "+x%" above the "Current Profit Bonus" on the top right
		NGUITools.SetActive(m_display_purchase_effect, true);
		// Waits for the duration of the tween returned by UIHelper.play before hiding the effect.
		UITweener final_tween = UIHelper.play(m_tweens_purchase_effect);
		yield return new WaitForSeconds(UIHelper.get_duration(final_tween));
		NGUITools.SetActive(m_display_purchase_effect, false);

		// One-time tutorial for the first part of the game
		if (m_lineage_type == LineageType.Earth && Statistics.get_num_prestiges(LineageType.Earth) == 1 &&
			PerkManager.get_num_perks(LineageType.Earth, true) == 1) {

			// Switching the controller off and then on runs its enable logic again, even if it was
			// already active.
			NGUITools.SetActive(m_tween_controller_tutorial, false);
			NGUITools.SetActive(m_tween_controller_tutorial, true);

			// Show the income bonus of the purchased perk first...
			double bonus_current = PerkManager.get_total_value(PerkType.Income, LineageType.Earth);
			UIHelper.set_loc(
				m_label_tutorial_profits_a,
				"PHRASE_PROFIT_MULTIPLIER_BONUS",
				string.Format("{0}x", StringDefinitions.double_to_string(bonus_current, 2, true))
			);

			// Until you "click" and then it shows the multiplied bonus
			yield return new WaitForSeconds(m_tutorial_delay_a);

			// The perk's total income value is scaled by the prestige income bonus; for example, a
			// value of 2 with a bonus of 1.5 gives 3, which is passed to build_percent.
			bonus_current *= PlayerManager.get_prestige_income_bonus(m_lineage_type);
			string percent_text = StringDefinitions.build_percent(bonus_current, 0);
			UIHelper.set_loc(m_label_tutorial_profits_b, "PHRASE_PROFIT_MULTIPLIER", percent_text);

			yield return new WaitForSeconds(m_tutorial_delay_b);
		}

		if (on_purchase_effects_complete_event != null) {
			on_purchase_effects_complete_event();
		}

		m_coroutine_purchase_effects = null;

		enable_input(this);
	}

	/// <summary>
	/// Ignored while the screen is hidden; otherwise the new delta replaces any pending one.
	/// </summary>
	private void on_player_prestige_complete_listener(bool is_reset, PlayerResourceDelta currency_prestige_delta) {
		if (IsShowing) {
			// Set the prestige currency count that will be used (after 1s delay)
			m_pending_currency_prestige = currency_prestige_delta;

			show_currency_prestige_flyoffs();
		}
	}

	/// <summary>
	/// Shows this lineage's prestige video event and how many of its videos remain.
	/// </summary>
	private void refresh_video_event() {
		NGUITools.SetActive(m_display_video_event, VideoEventManager.is_prestige_active(m_lineage_type));
		// The max marker appears when no videos remain. The label shows the remaining videos
		// against remaining plus watched; for example, 2 remaining and 3 watched gives 2 and 5.
		NGUITools.SetActive(m_display_video_event_max, VideoEventManager.NumVideosRemaining == 0);
		UIHelper.set_loc(m_label_video_event, "PHRASE_VIDEOS_REMAINING",
			VideoEventManager.NumVideosRemaining, VideoEventManager.NumVideosRemaining + VideoEventManager.NumVideosWatched);
	}

	/// <summary>
	/// Redraws the video panel only while the screen is showing.
	/// </summary>
	private void on_video_event_state_changed_listener() {
		if (IsShowing) {
			refresh_video_event();
		}
	}
}
