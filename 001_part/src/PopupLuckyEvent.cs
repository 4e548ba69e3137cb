/*
 * Presents the pending lucky event and lets the player accept it, double it with premium currency,
 * or double it by watching an incentive video. show_if_pending opens the popup only when the
 * static flag is set and the manager still reports a valid pending type. on_show_start captures
 * the manager's pending event, and refresh rebuilds every panel and label from it. Accepting
 * subscribes to resource changes just for the duration of the grant, so rewards from the lucky
 * event produce flyoffs. A completed video either refreshes the open popup or sets IsPending so
 * the popup can be reopened later.
 */
using System;
using UnityEngine;

public class PopupLuckyEvent : PopupBase {
	/// <summary>
	/// Raised before the base video handling runs, so subscribers see the click before the video
	/// flow starts.
	/// </summary>
	public static event Action on_watch_click_event;

	[SerializeField]
	private WidgetPlayerResourceDelta m_widget_token;
	[SerializeField]
	private GameObject m_display_dismiss_hidden;
	[SerializeField]
	private GameObject m_display_dismiss_visible;
	[SerializeField]
	private GameObject[] m_display_advisor;
	[SerializeField]
	private GameObject[] m_display_bonus_ux;
	[SerializeField]
	private GameObject[] m_display_currency_premium;
	[SerializeField]
	private GameObject[] m_display_default;
	[SerializeField]
	private GameObject[] m_display_incent_offer;
	[SerializeField]
	private GameObject[] m_display_success;
	[SerializeField]
	private GameObject[] m_display_vip;
	[SerializeField]
	private UIButton[] m_button_accept;
	[SerializeField]
	private UILabel[] m_label_accept;
	[SerializeField]
	private UILabel[] m_label_doubling_price;
	[SerializeField]
	private UILabel[] m_label_duration;
	[SerializeField]
	private UILabel[] m_label_event_value;
	[SerializeField]
	private UILabel[] m_label_flavor;
	[SerializeField]
	private UILabel[] m_label_header;
	private LuckyEvent m_lucky_event;

	/// <summary>
	/// Set when an incentive video completes while the popup is hidden; show_if_pending consumes
	/// and clears it.
	/// </summary>
	public static bool IsPending { get; set; }

	/// <summary>
	/// Several layout variants each have their own accept button; this returns the first one active
	/// in the hierarchy, or null if none is active.
	/// </summary>
	public Transform ButtonAcceptTransform {
		get {
			for (int i = 0; i < m_button_accept.Length; i++) {
				if (m_button_accept[i].gameObject.activeInHierarchy) {
					return m_button_accept[i].transform;
				}
			}

			return null;
		}
	}

	public static bool show_if_pending(UIShowSource source) {
		if (!IsPending) {
			return false;
		}

		// The flag is cleared before the type check, so a request whose pending type is Invalid is
		// dropped rather than kept for a later retry.
		IsPending = false;
		if (LuckyEventManager.PendingLuckyEventType == LuckyEventType.Invalid) {
			return false;
		}

		PopupManager.show<PopupLuckyEvent>(source);
		return true;
	}

	public void on_accept_click() {
		SoundManager.play_sound(SoundType.EventLuckyCollect);
		// Removing the handler before adding it keeps the subscription single. The handler stays
		// attached only while accept_lucky_event runs synchronously, so flyoffs appear only for
		// resources granted by that call.
		PlayerResource.on_player_resource_changed_event -= on_player_resource_changed_listener;
		PlayerResource.on_player_resource_changed_event += on_player_resource_changed_listener;

		LuckyEventManager.accept_lucky_event();
		PlayerResource.on_player_resource_changed_event -= on_player_resource_changed_listener;
		dismiss();
	}

	public void on_currency_premium_click() {
		// If the player cannot pay, the shortfall popup opens and this method is registered as its
		// callback, so the doubling is retried afterwards.
		if (!PlayerResourceManager.has_amount(LuckyEventManager.DoublingPrice)) {
			PopupManager.show<PopupNotEnoughCurrencyPremium>(LuckyEventManager.DoublingPrice, UIShowSource.PopupLuckyEventButtonCurrencyPremium);
			PopupNotEnoughCurrencyPremium.Callback = on_currency_premium_click;
			return;
		}

		LuckyEventManager.double_lucky_event();
		refresh();
	}

	public override void on_watch_video_click() {
		if (on_watch_click_event != null) {
			on_watch_click_event();
		}

		base.on_watch_video_click();
	}

	/// <summary>
	/// Zero or negative points count as a failed video and grant nothing. On success the doubling
	/// is recorded, and the popup either refreshes in place or is flagged to be shown later.
	/// </summary>
	public override bool on_incent_complete(int points = 0) {
		if (points <= 0) {
			return false;
		}

		LuckyEventManager.incent_video_successful();
		if (IsShowing) {
			refresh();
		} else {
			IsPending = true;
		}

		return true;
	}

	public override bool navigate_backwards() {
		validate_disable_input_requests();
		// Back navigation is refused while any input-disable request remains after validation.
		// Otherwise it behaves like accept, so backing out still collects the event.
		if (m_disable_input_requests.Count > 0) {
			return false;
		}

		on_accept_click();
		return true;
	}

	protected override void on_show_start() {
		base.on_show_start();
		m_lucky_event = LuckyEventManager.PendingLuckyEvent;
		// A null event closes the popup at once, because refresh dereferences m_lucky_event.
		if (m_lucky_event == null) {
			dismiss();
		} else {
			refresh();
		}
	}

	private void refresh() {
		var lucky_event_type = m_lucky_event.LuckyEventType;
		// The advisor panel appears if the potency perk is active, or if a perk tied to this event
		// type is active, such as the duration perk for the timed types.
		var advisor_displayed =
			AdvisorManager.is_perk_active(PerkType.LuckyEventPotency, KingdomManager.ActiveLineage);

		if (lucky_event_type == LuckyEventType.MaturationIncome ||
		    lucky_event_type == LuckyEventType.TapIncome ||
		    lucky_event_type == LuckyEventType.TapCrit) {
			advisor_displayed |=
				AdvisorManager.is_perk_active(PerkType.LuckyEventDuration, KingdomManager.ActiveLineage);
		}

		if (lucky_event_type == LuckyEventType.CurrencySoft) {
			advisor_displayed |=
				AdvisorManager.is_perk_active(PerkType.LuckyEventCurrencySoft, KingdomManager.ActiveLineage);
		}

		if (lucky_event_type == LuckyEventType.MaturationIncome) {
			advisor_displayed |= AdvisorManager.is_perk_active(PerkType.LuckyEventIncome, KingdomManager.ActiveLineage);
		}

		if (lucky_event_type == LuckyEventType.TapCrit) {
			advisor_displayed |= AdvisorManager.is_perk_active(PerkType.LuckyEventTapCrit, KingdomManager.ActiveLineage);
		}

		// This changes the event object itself. Video doubling falls back to None when no video is
		// available, so the offer selection below skips the video panel.
		if (m_lucky_event.DoublingType == LuckyEventDoubling.IncentVideo && !LuckyEventManager.IsIncentAvailable) {
			m_lucky_event.DoublingType = LuckyEventDoubling.None;
		}

		NGUITools.SetActive(m_display_dismiss_hidden, ABVariables.LUCKY_EVENTS_POPUP_HIDE_DISMISS.Value);
		// This reads activeSelf after the previous line set it, so the two dismiss displays always
		// show opposite states; swapping the lines would break that.
		NGUITools.SetActive(m_display_dismiss_visible, !m_display_dismiss_hidden.activeSelf);
		NGUITools.SetActive(m_display_advisor, advisor_displayed);
		// Every variant is reset before one is chosen. Without this, a refresh after doubling
		// would leave the offer panel visible next to the success panel.
		NGUITools.SetActive(m_display_bonus_ux, false);
		NGUITools.SetActive(m_display_currency_premium, false);
		NGUITools.SetActive(m_display_default, false);
		NGUITools.SetActive(m_display_incent_offer, false);
		NGUITools.SetActive(m_display_success, false);
		NGUITools.SetActive(m_display_vip, false);
		NGUITools.SetActive(m_widget_token, false);
		m_lucky_event.refresh();

		// At most one variant is shown, in this priority order: the doubled success panel, the
		// video offer, the premium offer, the bonus token UX (only with its AB flag, a cache
		// trigger and a token event), then the default.
		if (m_lucky_event.IsDoubled) {
			NGUITools.SetActive(m_display_success, true);
		} else if (m_lucky_event.DoublingType == LuckyEventDoubling.IncentVideo) {
			NGUITools.SetActive(m_display_incent_offer, true);
		} else if (m_lucky_event.DoublingType == LuckyEventDoubling.CurrencyPremium) {
			NGUITools.SetActive(m_display_currency_premium, true);
		} else if (ABVariables.RETENTION_DECISION_TREE_BONUS_UX.Value &&
		           LuckyEventManager.IsTriggeredFromCache && m_lucky_event.IsToken) {
			m_widget_token.populate(m_lucky_event.PlayerResourceDelta);
			NGUITools.SetActive(m_display_bonus_ux, true);
		} else {
			NGUITools.SetActive(m_display_default, true);
		}

		UIHelper.set_value(m_label_doubling_price, LuckyEventManager.DoublingPrice.Amount);
		UIHelper.set_value(m_label_flavor,
		                   StringDefinitions.LUCKY_EVENT_FLAVOR_TEXT[lucky_event_type].get_random_entry());
		UIHelper.set_loc(m_label_header, "TITLE_LUCKY_EVENT",
		                 Localization.Get(ABVariables.LUCKY_EVENTS_LOCALIZATION_KEY.Value));

		// Currency events show the amount with the active lineage's soft currency or premium
		// currency. Token events show only the token's display name. Every other type shows Value
		// as a multiplier.
		switch (lucky_event_type) {
			case LuckyEventType.CurrencySoft:
				var player_resource_type = KingdomManager.CURRENCY_SOFT[KingdomManager.ActiveLineage];
				UIHelper.set_value(m_label_event_value, player_resource_type, m_lucky_event.Value);
				break;
			case LuckyEventType.CurrencyPremium:
				UIHelper.set_value(m_label_event_value, PlayerResourceType.CurrencyPremium, m_lucky_event.Value);
				break;
			case LuckyEventType.TokenPrestige:
				UIHelper.set_value(m_label_event_value,
				                   StringDefinitions.DISPLAY_NAMES_PLAYER_RESOURCE[PlayerResourceType.TokenPrestige]);
				break;
			case LuckyEventType.TokenGachaBronze:
				UIHelper.set_value(m_label_event_value,
				                   StringDefinitions.DISPLAY_NAMES_PLAYER_RESOURCE[PlayerResourceType.TokenGachaBronze]);
				break;
			case LuckyEventType.TokenGachaSilver:
				UIHelper.set_value(m_label_event_value,
				                   StringDefinitions.DISPLAY_NAMES_PLAYER_RESOURCE[PlayerResourceType.TokenGachaSilver]);
				break;
			case LuckyEventType.TokenGachaGold:
				UIHelper.set_value(m_label_event_value,
				                   StringDefinitions.DISPLAY_NAMES_PLAYER_RESOURCE[PlayerResourceType.TokenGachaGold]);
				break;
			case LuckyEventType.TokenProfitBoost:
				UIHelper.set_value(m_label_event_value,
				                   StringDefinitions.DISPLAY_NAMES_PLAYER_RESOURCE[PlayerResourceType.TokenProfitBoost]);
				break;
			case LuckyEventType.TokenProductCurrencySoft:
				UIHelper.set_value(m_label_event_value,
				                   StringDefinitions.DISPLAY_NAMES_PLAYER_RESOURCE[PlayerResourceType.TokenProductCurrencySoft]);
				break;
			default:
				UIHelper.set_loc(m_label_event_value, "LABEL_MULTIPLIER",
				                 StringDefinitions.double_to_string(m_lucky_event.Value));
				break;
		}

		// Timed types get a start label and a duration text, plus the VIP panel when VIP adds
		// seconds. All other types get a collect label and an empty duration.
		switch (lucky_event_type) {
			case LuckyEventType.MaturationIncome:
			case LuckyEventType.TapIncome:
			case LuckyEventType.TapCrit:
				UIHelper.set_value(m_label_accept, Localization.Get("LABEL_LUCKY_EVENT_START"));
				UIHelper.set_loc(m_label_duration, StringDefinitions.KEYS_DESCRIPTION_LUCKY_EVENT[lucky_event_type],
				                 StringDefinitions.double_to_string(m_lucky_event.Duration));
				NGUITools.SetActive(m_display_vip, VIPManager.SecondsLuckyEvent > 0);
				break;
			default:
				UIHelper.set_value(m_label_accept, Localization.Get("LABEL_COLLECT_REWARD"));
				UIHelper.set_value(m_label_duration, string.Empty);
				break;
		}
	}

	private void on_player_resource_changed_listener(PlayerResource player_resource, double delta,
	                                                 PlayerResourceSource source) {
		// Changes are ignored while the popup is hidden or when they come from another source, so
		// only grants made by this lucky event produce flyoffs.
		if (!IsShowing || source != PlayerResourceSource.LuckyEvent) {
			return;
		}

		var options = new Choreography.Options {
			Text = StringDefinitions.build_string(player_resource.PlayerResourceType, delta)
		};
		FlyoffManager.show_flyoff<FlyoffMapTextUpLuckyEvent>(options);
		FlyoffManager.show_player_resource_flyoffs(this, player_resource.PlayerResourceType, delta);
	}
}
