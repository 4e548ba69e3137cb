/*
 * Schedules toasts in three screen slots, bottom, left and right, each showing at most one toast
 * at a time. Awake gathers the toasts from child transforms and sorts each side by descending
 * priority. A two second poll and game events call request_toast, which either shows a toast at
 * once or puts it in its side's queue. When a toast finishes its dismiss tweens, its slot is
 * cleared and the queue is drained by priority. Left and right share a cooldown, restarted on show
 * and on dismissal. The profit boost toast is kept outside the slots and shown directly.
 */
using UnityEngine;
using UnityEngine.Events;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class Toaster : UIBase
{
	public const int NUM_TOAST_BOTTOM = 3;
	public const int NUM_TOAST_LEFT = 11;
	public const int NUM_TOAST_RIGHT = 19;

	/// <summary>
	/// Bottom has no cooldown: get_cooldown returns 0 for it.
	/// </summary>
	public enum Side
	{
		Invalid = -1,
		Left,
		Right,
		Bottom,
	}

	[SerializeField] Transform m_transform_bottom;
	[SerializeField] Transform m_transform_left;
	[SerializeField] Transform m_transform_right;

	[SerializeField] TweenAlpha m_tween_alpha_background;
	[SerializeField] UISprite m_faded_background;

	[SerializeField] WidgetPlayerResource m_widget_currency_festival;

	/// <summary>
	/// Each concrete toast type maps to one instance; a later child of the same type replaces an
	/// earlier one.
	/// </summary>
	Dictionary<Type, ToastBase> m_toasts = new Dictionary<Type, ToastBase>();

	/// <summary>
	/// Pending toasts per side, waiting for their slot to free up or for their conditions to allow
	/// showing.
	/// </summary>
	List<ToastBase> m_toast_queue_bottom = new List<ToastBase>(NUM_TOAST_BOTTOM);
	List<ToastBase> m_toast_queue_left = new List<ToastBase>(NUM_TOAST_BOTTOM);
	List<ToastBase> m_toast_queue_right = new List<ToastBase>(NUM_TOAST_BOTTOM);

	/// <summary>
	/// Every registered toast per side in descending priority order, which the poll loop walks.
	/// </summary>
	List<ToastBase> m_toasts_bottom = new List<ToastBase>(NUM_TOAST_BOTTOM);
	List<ToastBase> m_toasts_left = new List<ToastBase>(NUM_TOAST_LEFT);
	List<ToastBase> m_toasts_right = new List<ToastBase>(NUM_TOAST_RIGHT);

	ToastProfitBoost m_toast_profit_boost = null;

	/// <summary>
	/// The toast currently holding each slot, or null when the slot is free.
	/// </summary>
	ToastBase m_toast_active_bottom = null;
	ToastBase m_toast_active_left = null;
	ToastBase m_toast_active_right = null;

	/// <summary>
	/// Absolute Main.CurrentTime values before which a side refuses toasts that do not ignore
	/// cooldown.
	/// </summary>
	double m_cooldown_left = 0d;
	double m_cooldown_right = 0d;

	/// <summary>
	/// Reference count for the faded background: two on calls followed by one off keep it visible,
	/// and the second off hides it.
	/// </summary>
	int m_faded_background_requests = 0;

	[SerializeField] AspectRatioDefinition[] m_aspect_ratios_bottom = null;
	[SerializeField] AspectRatioDefinition[] m_aspect_ratios_top = null;

	/// <summary>
	/// Returns null outside debug builds.
	/// </summary>
	public Dictionary<Type, ToastBase> DebugToasts { get { return (!Debug.isDebugBuild) ? null : m_toasts; } }

	const string SAVE_KEY_DEBUG_TOAST = "Toaster::DebugToast";
	public bool IsDebugToastEnabled
	{
		get { return SaveSystem.get_bool(SAVE_KEY_DEBUG_TOAST, false); }
		set { SaveSystem.set_bool(SAVE_KEY_DEBUG_TOAST, value); }
	}

	public WidgetPlayerResource WidgetCurrencyFestival { get { return m_widget_currency_festival; } }

	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	[System.Diagnostics.Conditional("DEBUG")]
	public void debug_request_toast(ToastBase toast)
	{
		// Clearing the side's queue and forcing the show displaces the active toast. The debug
		// toast is then the only entry left to dequeue.
		List<ToastBase> toast_queue = get_queue(toast.Side);
		toast_queue.Clear();
		request_toast(toast, true);
	}

	public bool is_active<T>() where T : ToastBase
	{
		T toast = get<T>();
		// A toast that is mid-tween or no longer relevant does not count as active.
		if (toast == null || toast.IsTweening || !toast.is_relevant()) return false;

		if (toast == m_toast_profit_boost) return toast.gameObject.activeInHierarchy;

		return (toast == m_toast_active_left ||
				toast == m_toast_active_right ||
				toast == m_toast_active_bottom);
	}

	public T get<T>() where T : ToastBase
	{
		ToastBase toast = null;
		m_toasts.TryGetValue(typeof(T), out toast);
		return toast as T;
	}

	public ToastBase get_toast_active(Side side)
	{
		switch (side)
		{
			case Side.Bottom:	return m_toast_active_bottom;
			case Side.Left:		return m_toast_active_left;
			case Side.Right:	return m_toast_active_right;
		}

		return null;
	}

	public void faded_background_on()
	{
		// Only the first request fades the background in; later ones only increment the count.
		if ((++m_faded_background_requests) != 1) return;

		NGUITools.SetActive(m_faded_background, true);
		m_tween_alpha_background.ResetToBeginning();
		m_tween_alpha_background.PlayForward();
	}

	public void faded_background_off()
	{
		// Unmatched off calls are ignored so the count never goes negative. The sprite is
		// deactivated only after the reverse tween's duration.
		if (m_faded_background_requests == 0) return;
		if ((--m_faded_background_requests) != 0) return;

		m_tween_alpha_background.PlayReverse();
		GameHelper.wait_to_call(this, () => NGUITools.SetActive(m_faded_background, false), m_tween_alpha_background.duration, false);
	}

	public void refresh_anchors()
	{
		if (AdSystem.BannerPosition == AdSystemBannerPosition.Bottom) UIHelper.refresh_anchors(m_aspect_ratios_bottom);
		else UIHelper.refresh_anchors(m_aspect_ratios_top);
	}

	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	public void editor_validate()
	{
		Array.ForEach(m_aspect_ratios_bottom, x => { });
		Array.ForEach(m_aspect_ratios_top, x => { });
	}

	protected override void on_show_start()
	{
		base.on_show_start();

		refresh_anchors();

		StartCoroutine(request_toast_coroutine());
	}

	protected override void on_dismiss_start()
	{
		base.on_dismiss_start();

		// Every registered toast, including the profit boost, is dismissed and deactivated, and
		// the slots are freed. Queued entries are kept.
		foreach (KeyValuePair<Type, ToastBase> pair in m_toasts)
		{
			pair.Value.dismiss(true);
			NGUITools.SetActive(pair.Value, false);
		}

		m_toast_active_left = null;
		m_toast_active_right = null;
		m_toast_active_bottom = null;
	}

	protected override void add_listeners()
	{
		base.add_listeners();

		    Achievement.on_achievement_tier_complete_event += on_achievement_tier_complete_listener;
		      FestivalManager.on_festival_state_changed_event += on_festival_state_changed_listener;
		        KingdomManager.on_kingdom_progression_event += on_kingdom_progression_listener;
		      LuckyEventManager.on_lucky_event_accepted_event += on_lucky_event_accepted_listener;
		     LuckyEventManager.on_lucky_event_available_event += on_lucky_event_available_listener;
		      PlayerManager.on_player_prestige_start_event += on_player_prestige_start_listener;
		          PopupBase.on_popup_show_event += on_popup_show_listener;
		       PopupBase.on_popup_dismiss_event += on_popup_dismiss_listener;
		        ScreenBase.on_screen_show_event += on_screen_show_listener;
		     ToastBase.on_dismiss_tweens_finished_event += on_dismiss_tweens_finished_listener;
		TournamentManager.on_tournament_state_changed_event += on_tournament_state_changed_listener;
		       UIManager.on_banner_add_toggle_event += on_banner_add_toggle_listener;
	}

	void enqueue_toast(ToastBase toast)
	{
		List<ToastBase> toast_queue = get_queue(toast.Side);
		toast_queue.add_unique(toast, false);
	}

	bool dequeue_toast(Side side)
	{
		List<ToastBase> toast_queue = get_queue(side);
		// Queued toasts that stopped being relevant are dropped before choosing. An empty queue
		// returns false.
		toast_queue.RemoveAll(x => !x.is_relevant());

		if (toast_queue.Count == 0) return false;

		// Sorted by ascending priority before pop, and the popped toast goes back through
		// request_toast, so the normal checks still apply.
		toast_queue.Sort((x, y) => x.Priority.CompareTo(y.Priority));
		return request_toast(toast_queue.pop(), false);
	}

	double get_cooldown(Side side)
	{
		switch (side)
		{
			case Side.Left:		return m_cooldown_left;
			case Side.Right:	return m_cooldown_right;
		}

		return 0d;
	}

	List<ToastBase> get_queue(Side side)
	{
		switch (side)
		{
			case Side.Bottom:	return m_toast_queue_bottom;
			case Side.Left:		return m_toast_queue_left;
			case Side.Right:	return m_toast_queue_right;
		}

		return null;
	}

	bool can_show_toast(ToastBase toast)
	{
		if (toast == null) return false;

		ToastBase toast_active = get_toast_active(toast.Side);
		// An equal or higher priority toast already in the slot blocks this one.
		if (toast_active != null && toast_active.Priority >= toast.Priority) return false;

		double time_cooldown = get_cooldown(toast.Side);
		if (!toast.IgnoreCooldown && Main.CurrentTime < time_cooldown) return false;

		                   if (PlayerManager.IsPrestigeOccurring)	return false;

		if (PopupManager.is_any_active(false))	return false;
		if (TutorialManager.is_any_active())	return false;

		// Toasts show only while the map screen is active and no popup, tutorial or prestige is in
		// progress.
		if (!ScreenManager.is_active<ScreenMap>() || !toast.is_relevant()) return false;

		return true;
	}

	bool request_toast<T>() where T : ToastBase
	{
		return request_toast(get<T>());
	}

	bool request_toast(ToastBase toast, bool force_show = false)
	{
		if (toast == null) return false;

		// No toast of any kind is requested below player level 4.
		if (PlayerManager.Level < 4) return false;

		ToastBase toast_active = get_toast_active(toast.Side);
		// Requesting the toast that already holds its slot counts as success.
		if (toast == toast_active) return true;

		// A blocked toast waits in its side's queue and is retried when a slot frees or the UI
		// returns.
		if (!force_show && !can_show_toast(toast))
		{
			enqueue_toast(toast);
			return false;
		}

		List<ToastBase> toast_queue = get_queue(toast.Side);

		if (toast_active != null)
		{
			// The newcomer is queued and the current holder dismissed. When the holder's dismiss
			// tweens finish, the listener frees the slot and dequeues, so the newcomer shows then,
			// not now.
			if (force_show || toast_active.Priority < toast.Priority || !toast_active.is_relevant())
			{
				enqueue_toast(toast);

				toast_active.dismiss(true);
				return false;
			}
		}

		// If this toast is already queued, the queue decides which entry shows, so a higher
		// priority queued toast can win instead.
		if (toast_queue.Contains(toast)) return dequeue_toast(toast.Side);

		if (toast.Side == Side.Bottom)
		{
			m_toast_active_bottom = toast;
			m_toast_active_bottom.show();
		}
		else if (toast.Side == Side.Left)
		{
			m_toast_active_left = toast;
			m_toast_active_left.show();

			// Showing on left or right starts that side's cooldown. The dismissal later restarts
			// it from the dismissal time.
			m_cooldown_left = Main.CurrentTime + ABVariables.TOAST_GLOBAL_COOLDOWN.Value;
		}
		else if (toast.Side == Side.Right)
		{
			m_toast_active_right = toast;
			m_toast_active_right.show();

			m_cooldown_right = Main.CurrentTime + ABVariables.TOAST_GLOBAL_COOLDOWN.Value;
		}

		return true;
	}

	static readonly YieldInstruction WAIT_FOR_POLL = new WaitForSeconds(POLL_RATE);
	const float POLL_RATE			   = 2f;
	const float DEBUG_TOAST_POLL_RATE  = 4f;
	const int LEVEL_LOCK = 4;
	void show_static_toasts()
	{
		// The profit boost toast bypasses slots, queues and cooldowns.
		if (!IsShowing) return;

		if (m_toast_profit_boost.is_relevant()) m_toast_profit_boost.show();
	}

	void on_ui_show()
	{
		// Toasts marked DismissByPopup give up their slot while other UI is showing. They are
		// requeued so they can return when the map is back.
		if (m_toast_active_bottom != null && m_toast_active_bottom.DismissByPopup)
		{
			enqueue_toast(m_toast_active_bottom);
			m_toast_active_bottom.dismiss(true);
		}

		if (m_toast_active_left != null && m_toast_active_left.DismissByPopup)
		{
			enqueue_toast(m_toast_active_left);
			m_toast_active_left.dismiss(true);
		}

		if (m_toast_active_right != null && m_toast_active_right.DismissByPopup)
		{
			enqueue_toast(m_toast_active_right);
			m_toast_active_right.dismiss(true);
		}

		if (m_toast_profit_boost.DismissByPopup) m_toast_profit_boost.dismiss(true);
	}

	void on_ui_dismiss()
	{
		if (!IsShowing) return;

		// Dequeues for each free side are scheduled through wait_to_call with zero delay rather
		// than run inline.
		if (m_toast_active_bottom == null) GameHelper.wait_to_call(this, () => dequeue_toast(Side.Bottom), 0f, false);
		if (m_toast_active_left == null)   GameHelper.wait_to_call(this, () => dequeue_toast(Side.Left), 0f, false);
		if (m_toast_active_right == null)  GameHelper.wait_to_call(this, () => dequeue_toast(Side.Right), 0f, false);

		if (ScreenManager.is_active<ScreenMap>()) show_static_toasts();
	}

	IEnumerator request_toast_coroutine()
	{
		// The first wait delays the opening toasts by one poll interval after the toaster shows.
		yield return WAIT_FOR_POLL;
		show_static_toasts();

		// Counts are read once, so the lists must not change while this coroutine runs.
		int length_bottom = m_toasts_bottom.Count;
		int length_left	  = m_toasts_left.Count;
		int length_right  = m_toasts_right.Count;

		while (true)
		{
			yield return WAIT_FOR_POLL;
			// On each two second poll, each side tries its toasts from highest priority down and
			// stops at the first one that request_toast shows.
			for (int i = 0; i < length_bottom; i++)
			{
				ToastBase toast = m_toasts_bottom[i];

				if (toast != m_toast_active_bottom && request_toast(toast)) break;
			}

			for (int i = 0; i < length_left; i++)
			{
				ToastBase toast = m_toasts_left[i];

				if (toast != m_toast_active_left && request_toast(toast)) break;
			}

			for (int i = 0; i < length_right; i++)
			{
				ToastBase toast = m_toasts_right[i];

				if (toast != m_toast_active_right && request_toast(toast)) break;
			}
		}
	}

	void on_achievement_tier_complete_listener(Achievement achievement, int tier)
	{
		request_toast<ToastAchievement>();
	}

	void on_banner_add_toggle_listener()
	{
		refresh_anchors();
	}

	void on_festival_state_changed_listener()
	{
		request_toast<ToastFestivalTimer>();
	}

	void on_kingdom_progression_listener(KingdomType kingdom_type)
	{
		show_static_toasts();
	}

	void on_lucky_event_accepted_listener(LuckyEvent lucky_event)
	{
		                         if (!lucky_event.IsInstant)	request_toast<ToastLuckyEventTimer>();
	}

	void on_lucky_event_available_listener(LuckyEvent lucky_event)
	{
		ToastLuckyEvent toast = get<ToastLuckyEvent>();

		// A franchise lucky event takes the left slot at once: the current toast is dismissed
		// without requeue and the cooldown is cleared. Its show tween waits for the map flyoff to
		// finish.
		if (lucky_event.Franchise != null)
		{
			if (m_toast_active_left != null) m_toast_active_left.dismiss(true);

			m_toast_active_left = null;
			m_cooldown_left		= 0d;

			toast.set_show_tween_delay(FlyoffManager.get_flyoff_duration<FlyoffMapLuckyEvent>(1));
		}

		request_toast(toast);
	}

	void on_player_prestige_start_listener(bool reset)
	{
		if (m_toast_active_left == null) return;

		// Requeued so the left toast can return after the prestige, since can_show_toast blocks
		// while one is occurring.
		enqueue_toast(m_toast_active_left);
		m_toast_active_left.dismiss(true);
	}

	void on_dismiss_tweens_finished_listener(ToastBase toast)
	{
		if (toast == m_toast_active_bottom)
		{
			m_toast_active_bottom = null;
		}

		if (toast == m_toast_active_left)
		{
			m_toast_active_left	= null;
			// The side cooldown restarts from the moment of dismissal, so the next toast waits the
			// full global cooldown.
			m_cooldown_left		= Main.CurrentTime + ABVariables.TOAST_GLOBAL_COOLDOWN.Value;
		}

		if (toast == m_toast_active_right)
		{
			m_toast_active_right	= null;
			m_cooldown_right		= Main.CurrentTime + ABVariables.TOAST_GLOBAL_COOLDOWN.Value;
		}

		// Every free side is drained, not just the one that was just freed.
		if (m_toast_active_bottom == null) GameHelper.wait_to_call(this, () => dequeue_toast(Side.Bottom), 0f, false);
		if (m_toast_active_left == null)   GameHelper.wait_to_call(this, () => dequeue_toast(Side.Left), 0f, false);
		if (m_toast_active_right == null)  GameHelper.wait_to_call(this, () => dequeue_toast(Side.Right), 0f, false);
	}

	void on_popup_show_listener(PopupBase popup)
	{
		on_ui_show();
	}

	void on_popup_dismiss_listener(PopupBase popup)
	{
		on_ui_dismiss();
	}

	void on_screen_show_listener(ScreenBase screen)
	{
		           // Showing the map counts as returning from other UI, and any other screen
		           // counts as UI covering the map.
		           if (screen is ScreenMap)	on_ui_dismiss();
		else								on_ui_show();
	}

	void on_tournament_state_changed_listener()
	{
		request_toast<ToastTournamentTimer>();
	}

	protected override void Awake()
	{
		base.Awake();

		List<ToastBase> toasts = new List<ToastBase>();

		                       // Only direct children of the three side transforms are registered.
		                       // The side list a toast joins follows its Side property, not the
		                       // parent it came from.
		                       toasts.AddRange(GameHelper.get_components_in_direct_children<ToastBase>(m_transform_bottom, true));
		                       toasts.AddRange(GameHelper.get_components_in_direct_children<ToastBase>(m_transform_left, true));
		                       toasts.AddRange(GameHelper.get_components_in_direct_children<ToastBase>(m_transform_right, true));

		for (int i = 0; i < toasts.Count; i++)
		{
			ToastBase toast = toasts[i];
			// setup runs before Priority is read for sorting and before anything requests the
			// toast.
			toast.setup();

			m_toasts[toast.GetType()] = toast;

			     if (toast.Side == Side.Bottom)	m_toasts_bottom.Add(toast);
			else if (toast.Side == Side.Left)	m_toasts_left.Add(toast);
			else if (toast.Side == Side.Right)	m_toasts_right.Add(toast);
		}

		m_toasts_bottom.Sort((x, y) => y.Priority.CompareTo(x.Priority));
		  m_toasts_left.Sort((x, y) => y.Priority.CompareTo(x.Priority));
		 m_toasts_right.Sort((x, y) => y.Priority.CompareTo(x.Priority));

		m_toast_profit_boost = get<ToastProfitBoost>();
		// Removed from the right side's list so the poll loop never requests it. It is shown only
		// by show_static_toasts.
		m_toasts_right.Remove(m_toast_profit_boost);
	}
}
