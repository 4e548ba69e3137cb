/*
 * Runs every popup in the game through a shared stack and a per-type instance cache. show<T>
 * reuses or instantiates the one cached popup of a type, and the PopupBase show hook puts it on
 * top of s_popup_stack while tombstoning the popup below. When a popup is dismissed, the listener
 * re-shows the popup beneath it or runs the pending check. Game events mark popup classes as
 * pending and call queue_pending_popups. That method schedules a single delayed
 * show_pending_popups, which passes a set of gates and then shows at most one pending popup per
 * pass, in a fixed priority order.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PopupManager : MonoBehaviourSingletonTycoon<PopupManager>
{
	/// <summary>
	/// on_login_listener writes false to this key whenever IAPHelper reports no active sale.
	/// </summary>
	private const string SAVE_KEY_POPUP_SALE_CURRENCY_PREMIUM_VIEWED	= "PopupManager::PopupSaleCurrencyPremiumViewed";
	/// <summary>
	/// Used with the session limit below: both LuckyEventManager counters must reach their limits,
	/// and the AB flag must be on, before the lucky event popup is marked pending. For example, 15
	/// expired and 9 in the session is not enough.
	/// </summary>
	private const int LUCKY_EVENT_EXPIRE_LIMIT		= 15;
	private const int LUCKY_EVENT_SESSION_LIMIT		= 10;

	[SerializeField] private Transform m_popups_root;
	[SerializeField] private PopupOfflineIncome m_popup_offline_income;
	/// <summary>
	/// Holds at most one instance per exact popup type, filled by setup and instantiate_popup.
	/// Nothing in this class removes entries, so later show&lt;T&gt; calls reuse the same object.
	/// </summary>
	private static Dictionary<Type, PopupBase> s_popups = new Dictionary<Type, PopupBase>();
	/// <summary>
	/// The last element is the topmost popup. on_popup_show_start removes a popup before adding it,
	/// so a popup appears at most once, and tombstoned popups stay below the top.
	/// </summary>
	private static List<PopupBase> s_popup_stack = new List<PopupBase>();
	/// <summary>
	/// Non-null while a delayed show_pending_popups is scheduled. It keeps queue_pending_popups
	/// from scheduling twice, and it is cleared when that call runs or when coroutines are stopped.
	/// </summary>
	private static Coroutine s_coroutine_pending_popups = null;
	
	private static Action<PopupBase> popup_add_pending_event;
	private static Action popup_show_pending_event;
	private static Action<string, string> incentivize_ignore_event;
	private static AdSystemCore.RewardGrantedAction incentivize_display_success_event;
	private static AdSystemCore.RewardFailedAction incentivize_display_failed_event;
	private static Action<LineageType, double, double> offline_income_event;
	private static Action popup_festival_state_pending_event;
	private static Action popup_festival_promise_pending_event;
	private static Action popup_daily_gift_pending_event;
	private static Action popup_rebuild_pending_event;
	private static Action<GameNotificationBase> popup_currency_premium_subscription_pending_event;
	private static Action<LuckyEvent> popup_lucky_event_pending_event;
	private static Action popup_tournament_pending_event;
	private static Action<bool, PlayerResourceDelta> popup_currency_premium_sale_pending_event;
	private static Action<PopupBase> on_popup_add_event;
	private static Action on_first_popup_added_event;
	private static Action on_last_popup_removed_event;
	private static Action<ScreenBase> on_screen_configured_event;
	private static Action on_load_map_complete_event;
	private static Action<ToastBase> on_dismiss_toast_tweens_finished_event;
	private static Action product_coupon_start_event;
	private static Action popup_product_coupon_pending_event;
	private static Action popup_product_coupon_reminder_pending_event;

	/// <summary>
	/// Outside debug builds this returns null. In debug builds it returns the live stack list
	/// itself, so changes made through it change the stack.
	/// </summary>
	public static List<PopupBase> DebugPopupStack
	{
		get
		{
			if(!Debug.isDebugBuild)
			{
				return null;
			}

			return s_popup_stack;
		}
	}

	/// <summary>
	/// Calling this again would subscribe every listener and the show hook a second time.
	/// </summary>
	public static void setup()
	{
		add_listeners();
		PopupBase.register_on_show(on_popup_show_start);
		
		// The PopupOfflineIncome must be available for BuildingManager to process start offline income
		// before any other classes are finished with their setup.
		// Its position in the hierarchy must be the same as when normally instantiated to avoid problems
		// with UIPanel processing.

		PopupOfflineIncome popup_offline_income	= MonoBehaviourSingletonTycoon<PopupManager>.Data.m_popup_offline_income;

		// If no offline income popup is assigned in the scene, it is not cached here and show<T>
		// instantiates it later like any other popup.
		if(popup_offline_income != null)
		{
			UIHelper.reparent(popup_offline_income, MonoBehaviourSingletonTycoon<PopupManager>.Data.m_popups_root);
			s_popups[typeof(PopupOfflineIncome)]	= popup_offline_income;
		}
	}

	/// <summary>
	/// Scans from the bottom of the stack and returns the first entry that is assignable to T and
	/// is showing. A subclass of T therefore also matches.
	/// </summary>
	public static T get<T>() where T : PopupBase
	{
		for(int i = 0, imax = s_popup_stack.Count; i < imax; i++)
		{
			T popup_existing	= s_popup_stack[i] as T;

			if(popup_existing != null && popup_existing.IsShowing)
			{
				return popup_existing;
			}
		}

		return null;
	}

	/// <summary>
	/// The cache lookup uses the exact typeof(T). The popup enters the stack only through the
	/// on_popup_show_start hook that runs when it is shown. If no prefab can be instantiated, the
	/// call does nothing.
	/// </summary>
	public static void show<T>(params object[] args) where T : PopupBase
	{
		if(GameHelperTycoon.get_enum<UIShowSource>(args, UIShowSource.Untracked) == UIShowSource.Untracked && typeof(T) != typeof(PopupGenericMessage))
		{
		}

		PopupBase popup;

		if(!s_popups.TryGetValue(typeof(T), out popup))
		{
			popup	= instantiate_popup<T>();
		}

		if(popup == null)
		{
			return;
		}

		popup.show(args);
	}

	/// <summary>
	/// An unclaimed reward is claimed first, and a failed claim shows nothing. The advisor check
	/// comes before the player resource check. Any other reward type is claimed but gets no popup.
	/// </summary>
	public static void handle_reward(RewardBase reward, bool show_animation, UIShowSource source)
	{
		if(reward == null)
		{
			return;
		}

		if(!reward.IsClaimed && !reward.claim())
		{
			return;
		}

		RewardAdvisor advisor		= reward as RewardAdvisor; 

		if(advisor != null)
		{
			PopupManager.show<PopupAdvisorReveal>(advisor.Advisor, advisor.CurrencyFestival, source); 
			return;
		}

		RewardPlayerResource reward_player_resource	= reward as RewardPlayerResource; 

		if(reward_player_resource != null)
		{
			PopupManager.show<PopupReward>(reward_player_resource, show_animation, source); 
			return;
		}
	}

	/// <summary>
	/// Unlike is_active&lt;T&gt;, this needs an exact type match, so a showing subclass of the
	/// given type returns false here.
	/// </summary>
	public static bool is_active(Type type)
	{
		for(int i = 0, imax = s_popup_stack.Count; i < imax; i++)
		{
			if(s_popup_stack[i].IsShowing && s_popup_stack[i].GetType() == type)
			{
				return true;
			}
		}
	
		return false;
	}

	public static bool is_active<T>() where T : PopupBase
	{
		for(int i = 0, imax = s_popup_stack.Count; i < imax; i++)
		{
			T popup	= s_popup_stack[i] as T;

			if(popup != null && popup.IsShowing)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// With include_tombstone, a popup hidden beneath another one also counts as active.
	/// </summary>
	public static bool is_any_active(bool include_tombstone = false)
	{
		for(int i = 0, imax = s_popup_stack.Count; i < imax; i++)
		{
			if(s_popup_stack[i].IsShowing)
			{
				return true;
			}

			if(include_tombstone && s_popup_stack[i].IsTombstoned)
			{
				return true;
			}
		}

		return false;
	}
	
	/// <summary>
	/// Only the top of the stack is consulted, and a null top gives false.
	/// </summary>
	public static bool is_currency_soft_requested()
	{
		PopupBase popup	= s_popup_stack.last();

		if(popup == null || !popup.PullCurrencySoft)
		{
			return false;
		}

		return popup.PullCurrencySoft;
	}

	public static bool is_currency_premium_requested()
	{
		PopupBase popup	= s_popup_stack.last();

		if(popup == null || !popup.PullCurrencyPremium)
		{
			return false;
		}

		return popup.PullCurrencyPremium;
	}

	/// <summary>
	/// Each popup is popped before dismiss is called, so the dismiss listener no longer finds it in
	/// the stack and returns early. No popup below is re-shown and no pending check runs.
	/// on_complete runs right after the loop.
	/// </summary>
	public static void dismiss_all(Action on_complete = null)
	{
		while(s_popup_stack.Count > 0)
		{
			PopupBase popup	= s_popup_stack.pop();
			popup.dismiss();
		}

		if(on_complete != null)
		{
			on_complete();
		}
	}
	
	/// <summary>
	/// Only the topmost popup receives the back navigation.
	/// </summary>
	public static void navigate_backwards()
	{
		if(s_popup_stack.Count > 0)
		{
			s_popup_stack[s_popup_stack.Count - 1].navigate_backwards();
		}
	}

	/// <summary>
	/// Merges bursts of requests: several events within 0.1 seconds lead to one show_pending_popups
	/// call.
	/// </summary>
	public static void queue_pending_popups()
	{
		if(s_coroutine_pending_popups != null)
		{
			return;
		}

		MonoBehaviourSingletonTycoon<PopupManager>.wait_to_call(show_pending_popups, ref s_coroutine_pending_popups, 0.1f);
	}
	
	/// <summary>
	/// Returns false on an empty stack; otherwise the top popup gets the enable or disable request
	/// and the method returns true.
	/// </summary>
	public static bool toggle_input_top_popup(MonoBehaviour requester, bool enable)
	{
		if(s_popup_stack.Count > 0)
		{
			PopupBase popup	= s_popup_stack[s_popup_stack.Count - 1];

			if(enable)
			{
				popup.enable_input(requester);
			}
			else
			{
				popup.disable_input(requester);
			}

			return true;
		}

		return false;
	}

	/// <summary>
	/// A tombstoned top popup is reported as no active popup.
	/// </summary>
	public static PopupBase get_active()
	{
		PopupBase popup	= s_popup_stack.last();

		if(popup == null || popup.IsTombstoned)
		{
			return null;
		}

		return popup;
	}

	/// <summary>
	/// The Conditional attributes remove calls to this method from builds without UNITY_EDITOR or
	/// DEBUG.
	/// </summary>
	[System.Diagnostics.Conditional("UNITY_EDITOR"), System.Diagnostics.Conditional("DEBUG")]
	public static void debug_enter_test_suite()
	{
		NGUITools.SetActive(MonoBehaviourSingletonTycoon<PopupManager>.Data.m_popups_root.gameObject, false);
	}

	public override void editor_validate()
	{
	}

	/// <summary>
	/// A stopped coroutine never clears its handle, so clearing it here is needed. Without it,
	/// queue_pending_popups would keep returning early and pending popups would never appear again.
	/// </summary>
	protected override void on_stop_all_coroutines()
	{
		s_coroutine_pending_popups	= null;
	}
	
	private static void show_pending_popups()
	{
		// The handle is cleared first so that any event from here on can schedule a new pass.
		s_coroutine_pending_popups	= null;

		if(!Main.IsGameInitialized || Main.IsPaused || ScreenMap.IsLoading)
		{
			return;
		}

		if(TutorialManager.is_any_active())
		{
			return;
		}

		if(PopupManager.is_any_active()
		   || UIManager.IncentRequestor != null)
		{
			return;
		}

		if(ScreenManager.IsInstantiating)
		{
			return;
		}

		if(UIManager.IsPurchasePending)
		{
			return;
		}

		// Each show_if_pending returns true when it showed its popup, which ends the pass. The
		// next candidate is tried when that popup is dismissed, because the dismiss listener calls
		// this method again.
		if(PopupReward.show_if_pending(UIShowSource.PopupManager))
		{
			return;
		}

		if(PopupNotEnoughCurrencyPremium.show_if_pending(UIShowSource.PopupManager))
		{
			return;
		}

		if(PopupFestivalCrates.show_if_pending(UIShowSource.PopupManager)) 
		{
			return;
		}

		if(PopupOfferWallRewards.show_if_pending(UIShowSource.PopupManager))
		{
			return;
		}

		if(PopupVideoNotReady.show_if_pending(UIShowSource.PopupManager))
		{
			return;
		}

		if(PopupRewardVault.show_if_pending(UIShowSource.PopupManager))
		{
			return;
		}

		// Popups checked above this gate can appear over any screen; the ones below appear only
		// while the map screen is active.
		if(!ScreenManager.is_active<ScreenMap>())
		{
			return;
		}
		
		if(PopupRebuild.show_if_pending(UIShowSource.PopupManager))
		{
			return;
		}

		if(PopupOfflineIncome.show_if_pending(UIShowSource.PopupManager))
		{
			return;
		}

		if(PopupNewContent.show_if_pending(UIShowSource.PopupManager))
		{
			return;
		}

		if(PopupDailyGift.show_if_pending(UIShowSource.PopupManager))
		{
			return;
		}

		if(PopupCurrencyPremiumRefund.show_if_pending(UIShowSource.PopupManager))
		{
			return;
		}

		if(PopupCloudPatch.show_if_pending(UIShowSource.PopupManager))
		{
			return;
		}	
		
		if(PopupCurrencyPremiumSubscriptionCollect.show_if_pending(UIShowSource.PopupManager))
		{
			return;
		}

		if(PopupNotEnoughCurrencySoft.show_if_pending(UIShowSource.PopupManager))
		{
			return;
		}

		if(PopupFestivalState.show_if_pending(UIShowSource.PopupManager)) 
		{
			return;
		}

		if(PopupTournamentState.show_if_pending(UIShowSource.PopupManager)) 
		{
			return;
		}
		
		if(PopupVideoEventState.show_if_pending(UIShowSource.PopupManager))
		{
			return;
		}

		if(PopupNotificationRewardCurrencyPremium.show_if_pending(UIShowSource.PopupManager))
		{
			return;
		}

		if(PopupNotificationsReminder.show_if_pending(UIShowSource.PopupManager))
		{
			return;
		}

		if(PopupCurrencyPremiumSale.show_if_pending(UIShowSource.PopupManager))
		{
			return;
		}

		if(PopupCloudSaveRestore.show_if_pending(UIShowSource.PopupManager))
		{
			return;
		}

		if(PopupLuckyEvent.show_if_pending(UIShowSource.PopupManager))
		{
			return;
		}

		if(PopupVideoIncent.show_if_pending(UIShowSource.PopupManager))
		{
			return;
		}

		if(PopupVideoVIP.show_if_pending(UIShowSource.PopupManager))
		{
			return;
		}

		if(PopupProductCoupon.show_if_pending(UIShowSource.PopupManager))
		{
			return;
		}

		if(PopupProfitBoost.show_if_pending(UIShowSource.PopupManager))
		{
			return;
		}

		if(PopupVersionUpdate.show_if_pending(UIShowSource.PopupManager))
		{
			return;
		}
	}

	/// <summary>
	/// The new popup is parented under the popups root and cached under typeof(T). A missing prefab
	/// returns null, and nothing is cached.
	/// </summary>
	private static T instantiate_popup<T>() where T : PopupBase
	{
		
		PopupBase popup	= UIPrefabReferences.instantiate<T>();
		
		if(popup == null)
		{
			return null;
		}

		UIHelper.reparent(popup, MonoBehaviourSingletonTycoon<PopupManager>.Data.m_popups_root);
		s_popups[typeof(T)]	= popup; 
		return popup as T;
	}

	/// <summary>
	/// Every subscription is to a static event, and nothing in this class removes them.
	/// </summary>
	private static void add_listeners()
	{
		AdSystem.OnIncentivizedFailedEvent							+= on_incentivized_display_failed_listener;
		AdSystem.OnRewardGrantedEvent								+= on_incentivized_reward_granted_listener;
		AdSystem.OnRewardFailedToGrantEvent							+= on_incentivized_reward_failed_listener;
		BuildingManager.on_offline_income_event						+= on_offline_income_listener;
		CloudPatchHandler.on_cloud_data_available_event				+= on_cloud_data_available_listener;
		CloudSaveHandler.on_cloud_data_available_event				+= on_cloud_data_available_listener;
		CloudSaveHandler.on_load_complete_event						+= on_cloud_save_load_complete_listener;
		FestivalManager.on_festival_state_changed_event				+= on_festival_state_changed_listener;
		GameNotificationManager.on_game_notification_processed_event += on_game_notification_processed_listener;
		LuckyEventManager.on_lucky_event_available_event			+= on_lucky_event_available_listener;
		Main.on_game_unpause_event									+= on_game_unpause_listener;
		PlayerManager.on_player_prestige_complete_event				+= on_player_prestige_complete_listener;
		PopupBase.on_popup_dismiss_event							+= on_popup_dismiss_listener;
		ProductCoupon.on_product_coupon_start_event					+= on_product_coupon_start_listener;
		SaveSystem.on_load_game_state_started_event					+= on_load_game_state_started_listener;
		ScreenBase.on_screen_show_event								+= on_screen_show_listener;
		ScreenMap.on_load_map_complete_event						+= on_load_map_complete_listener;
		ToastBase.on_dismiss_tweens_finished_event					+= on_toast_dismiss_tweens_finished_listener;
		TournamentManager.on_tournament_enroll_event				+= on_tournament_enrolled_listener;
		TournamentManager.on_tournament_state_changed_event			+= on_tournament_state_changed_listener;
		VideoEventManager.on_video_event_state_changed_event		+= on_video_event_state_changed_listener;
	}

	/// <summary>
	/// Registered with PopupBase.register_on_show. Showing a popup that is already in the stack
	/// moves it to the top. For example, with the stack [A, B], showing A again tombstones B and
	/// leaves [B, A].
	/// </summary>
	private static void on_popup_show_start(PopupBase popup)
	{
		// if an existing popup is below this new one, make sure it gets cleaned up but
		// holds its state properly.

		if(s_popup_stack.Count > 0 && s_popup_stack.last() != popup)
		{
			s_popup_stack.last().tombstone();
		}
		
		// put this popup on the stack.

		if(s_popup_stack.Contains(popup))
		{
			s_popup_stack.Remove(popup);
		}

		s_popup_stack.Add(popup);
	}

	/// <summary>
	/// Popups that are not in the stack are ignored, which includes those already popped by
	/// dismiss_all.
	/// </summary>
	private static void on_popup_dismiss_listener(PopupBase popup)
	{
		// make sure this popup is in the stack.

		if(!s_popup_stack.Contains(popup))
		{
			return;
		}

		PopupConfirmation popup_confirmation	= popup as PopupConfirmation;

		// take this popup off of the stack.

		s_popup_stack.Remove(popup);

		// see if there's another popup in the stack to show.

		popup = s_popup_stack.last();

		// A hidden popup below is restored. In every other case (empty stack, a visible popup, or
		// a screen still instantiating) the pending check runs at once without the delay, and it
		// stops early if a popup is already showing.
		if(popup != null && !popup.IsShowing && !ScreenManager.IsInstantiating)
		{
			popup.show();
		}
		else
		{
			show_pending_popups();
		}

		// manage dependent Confirmation popups.

		if(popup_confirmation != null && popup_confirmation.DismissOnConfirm && popup_confirmation.DescisionState == PopupConfirmation.State.Confirmed)
		{
			// The confirm callback runs only after the popup beneath the confirmation has been
			// re-shown.
			popup_confirmation.invoke_confirm_callback();
		}
		
        // A full garbage collection runs after every dismissal that reaches this point.
        GC.Collect();
	}

	private static void on_cloud_data_available_listener()
	{
		queue_pending_popups();
	}
	
	private static void on_cloud_save_load_complete_listener()
	{
		PopupManager.show<PopupCloudSaveRestoreComplete>(UIShowSource.PopupManager);
	}

	private static void on_festival_state_changed_listener()
	{
		// Preview, Active and Concluding set the flag; any other festival state clears it.
		PopupFestivalState.IsPending	= FestivalManager.FeatureState == FeatureState.Preview ||
											FestivalManager.FeatureState == FeatureState.Active ||
											FestivalManager.FeatureState == FeatureState.Concluding;
		
		queue_pending_popups();
	}
	
	private static void on_game_notification_processed_listener(GameNotificationBase notification)
	{
		
		// These four subscription notifications only mark the collect popup as pending. No pass is
		// queued here, so it appears on the next pass that some other event triggers.
		if(notification is GameNotificationCurrencyPremiumSubscriptionExpired
		   || notification is GameNotificationCurrencyPremiumSubscriptionExpiringA
		   || notification is GameNotificationCurrencyPremiumSubscriptionExpiringB
		   || notification is GameNotificationCurrencyPremiumSubscriptionReady)
		{
			PopupCurrencyPremiumSubscriptionCollect.IsPending	= true;
			PopupCurrencyPremiumSubscriptionCollect.PendingSource = UIShowSource.GameNotificaion;
		}
	}
	
	private static void on_game_unpause_listener()
	{
		queue_pending_popups();
	}
	
	private static void on_incentivized_reward_granted_listener(ref RewardInfo info)
	{
		queue_pending_popups();
	}
	
	private static void on_incentivized_display_failed_listener(string placement_alias, string placement_id)
	{
		queue_pending_popups();
	}
	
	private static void on_incentivized_reward_failed_listener(ref RewardInfo info)
	{
		queue_pending_popups();
	}
	
	private static void on_load_game_state_started_listener()
	{
		// Every open popup is dismissed before the game state loads, and any offer wall reward
		// waiting to be shown is cleared.
		dismiss_all();
		PopupOfferWallRewards.Pending	= IncentType.Invalid;
	}
	
	private static void on_load_map_complete_listener()
	{
		queue_pending_popups();
	}
	
	private static void on_login_listener()
	{
		// reset the sale IAP splash in case of session day change
		if(!IAPHelper.IsSaleActive)
		{
			// Clearing the flag allows the premium sale popup to be shown again on a later pass.
			SaveSystem.set_bool(SAVE_KEY_POPUP_SALE_CURRENCY_PREMIUM_VIEWED, false);
		}
		
		queue_pending_popups();
	}

	private static void on_lucky_event_available_listener(LuckyEvent lucky_event)
	{
		if(ABVariables.LUCKY_EVENTS_NON_CONVERTER.Value && LuckyEventManager.ExpiredCounter >= LUCKY_EVENT_EXPIRE_LIMIT && LuckyEventManager.ExpiredSessionCounter >= LUCKY_EVENT_SESSION_LIMIT)
		{
			PopupLuckyEvent.IsPending	= true;
			queue_pending_popups();
		}
	}
	
	private static void on_offline_income_listener(LineageType lineage_type, double income, double offline_time)
	{
		// Nothing is recorded for a non-positive offline time or during the first session.
		if(offline_time <= 0.0 || Main.IsFirstSession)
		{
			return;
		}
		
		// Both values are stored per lineage, so offline income from more than one lineage can be
		// held at the same time.
		PopupOfflineIncome.CurrencySoft[lineage_type]	= income;
		PopupOfflineIncome.SecondsOffline[lineage_type]	= offline_time;
		
		// set daily reward to trigger after offline income popup
		
		PopupDailyGift.IsPending	= DailyGiftManager.IsAvailable;
		
		PopupFestivalState.IsPending	= FestivalManager.FeatureState == FeatureState.Preview ||
											FestivalManager.FeatureState == FeatureState.Active ||
											FestivalManager.FeatureState == FeatureState.Concluding;
		PopupNewContent.IsPending		= true;
		PopupVersionUpdate.IsPending	= true;	
		PopupVideoEventState.IsPending	= VideoEventManager.FeatureState == FeatureState.Active;
		
		queue_pending_popups();
	}
	
	private static void on_player_prestige_complete_listener(bool is_reset, PlayerResourceDelta currency_prestige_delta)
	{
		// Only resetting prestiges are handled.
		if(!is_reset)
		{
			return;
		}

		// A prestige in the active tournament's lineage returns without setting a flag or queuing
		// a pass.
		if(TournamentManager.IsAvailable && TournamentManager.FeatureState == FeatureState.Active
			&& KingdomManager.get_lineage_type(currency_prestige_delta.PlayerResourceType) == TournamentManager.ActiveLineage)
		{
			return;
		}

		// If this is a second or later prestige, show the resprestige popup.

		if(Statistics.get_num_prestiges(LineageType.Earth) > 1)
		{
			PopupRebuild.IsPending	= true;
		}

		queue_pending_popups();
	}
	
	private static void on_product_coupon_start_listener()
	{
		// The flag is set without queuing a pass, so the coupon popup waits for the next pass.
		PopupProductCoupon.IsPending = true;
	}
	
	private static void on_screen_show_listener(ScreenBase screen)
	{
		if(screen is ScreenMap)
		{
			queue_pending_popups();
		}
	}

	private static void on_toast_dismiss_tweens_finished_listener(ToastBase toast)
	{
		queue_pending_popups();
	}

	private static void on_tournament_enrolled_listener()
	{
		PopupTournamentState.IsPending = true;
		queue_pending_popups();
	}

	private static void on_tournament_state_changed_listener()
	{
		// Preview always marks the tournament popup pending, Scoring and Concluding mark it only
		// when the player is enrolled, and any other state leaves the flag unchanged.
		switch(TournamentManager.FeatureState)
		{
			case FeatureState.Preview:
				PopupTournamentState.IsPending = true;
				break;

			case FeatureState.Scoring:
			case FeatureState.Concluding:
				PopupTournamentState.IsPending = TournamentManager.IsEnrolled;
				break; 
		}

		queue_pending_popups();
	}
	
	private static void on_video_event_state_changed_listener()
	{
		// This only ever sets the flag to true; any other state leaves it as it was.
		if(VideoEventManager.FeatureState == FeatureState.Active)
		{
			PopupVideoEventState.IsPending	= true;
		}
		
		queue_pending_popups();
	}
}
