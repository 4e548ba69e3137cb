/*
 * Keeps one cached instance per screen type and a stack of shown screens, where the last entry is
 * the top screen. When a screen starts showing it is pushed and the previous top is tombstoned;
 * when it is dismissed it is popped and the new top is shown again. Screens missing from the cache
 * are created by coroutines that show either a titled transition screen or a loading background
 * while the prefab loads. The two coroutine handles act as a busy flag, so only one instantiation
 * runs at a time and any show call made meanwhile is dropped.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

public class ScreenManager : MonoBehaviourSingletonTycoon<ScreenManager> {
	//--------------------------------------------------------------------------------------------------------------------
	// Constants
	
	private static Dictionary<System.Type, string> TITLE_LOCALIZATION_KEY = new Dictionary<System.Type, string> {
		{ typeof(ScreenFestivalObjectives), "TITLE_FESTIVAL_CONCLUDING" },
		{ typeof(ScreenGoldEmpire), "TITLE_GOLD_EMPIRE" },
		{ typeof(ScreenQuests), "TITLE_QUEST" },
		{ typeof(ScreenShop), "TITLE_SHOP" },
	};

	//--------------------------------------------------------------------------------------------------------------------
	// Instance Fields
	
	[SerializeField]
	Transform m_screens_root;

	[SerializeField]
	ScreenMap m_screen_map;

	[SerializeField]
	ScreenTransition m_screen_transition;

	//--------------------------------------------------------------------------------------------------------------------
	// Static Fields
	
	static Dictionary<System.Type, ScreenBase> s_screens = new Dictionary<System.Type, ScreenBase>();
	/// <summary>
	/// Ordered from bottom to top, and each screen appears at most once. on_screen_show_start
	/// pushes entries and on_screen_dismiss_listener removes them.
	/// </summary>
	static List<ScreenBase> s_screen_stack = new List<ScreenBase>();

	/// <summary>
	/// A handle is non-null only while its coroutine is running. IsInstantiating is derived from
	/// the two handles.
	/// </summary>
	static Coroutine s_coroutine_instantiate = null;
	static Coroutine s_coroutine_request = null;

	//--------------------------------------------------------------------------------------------------------------------
	// Properties

	public static bool IsAsyncForced { get; set; }		// Forces each screen to be treated as having to be async loaded.

	public static bool IsTransitionEnabled { get; set; }

	/// <summary>
	/// In debug builds this returns the live list rather than a copy, so callers must not change
	/// it.
	/// </summary>
	public static List<ScreenBase> DebugScreenStack { get { return UnityEngine.Debug.isDebugBuild ? s_screen_stack : null; } }

	public static bool IsInstantiating { get { return (s_coroutine_instantiate != null || s_coroutine_request != null); } }

	public static bool IsTransitionActive { get { return GameHelperTycoon.is_active(MonoBehaviourSingletonTycoon<ScreenManager>.Data.m_screen_transition, false); } }

	//--------------------------------------------------------------------------------------------------------------------
	// Concrete Methods
	
	public static void setup() {
		add_listeners();

		IsAsyncForced = false;
		IsTransitionEnabled = true;
		ScreenBase.register_on_show(on_screen_show_start);

		ScreenMap screen_map = MonoBehaviourSingletonTycoon<ScreenManager>.Data.m_screen_map;
		if (screen_map != null) {
			UIHelper.reparent(screen_map, MonoBehaviourSingletonTycoon<ScreenManager>.Data.m_screens_root, true);
			s_screens[typeof(ScreenMap)] = screen_map;
		}

		ScreenTransition screen_transition = MonoBehaviourSingletonTycoon<ScreenManager>.Data.m_screen_transition;
		if (screen_transition != null) {
			UIHelper.reparent(screen_transition, MonoBehaviourSingletonTycoon<ScreenManager>.Data.m_screens_root, true);
		}
	}

	//--------------------------------------------------------------------------------------------------------------------
	// Static Methods

	public static T get<T>() where T : ScreenBase {
		// Scans from the bottom of the stack, so when several matching screens are showing the
		// lowest one is returned. `as T` also matches subclasses of T.
		for (int index = s_screen_stack.Count, i = 0; i < index; ++i) {
			T screen = s_screen_stack[i] as T;
			if (screen != null && screen.IsShowing) {
				return screen;
			}
		}

		return null;
	}

	public static void go_back_to<T>(System.Action on_complete = null) where T : ScreenBase {
		if (!is_on_stack<T>()) {
			return;
		}

		MonoBehaviourSingletonTycoon<ScreenManager>.start_coroutine(go_back_coroutine<T>(on_complete));
	}

	public static bool is_active(System.Type type) {
		for (int index = s_screen_stack.Count, i = 0; i < index; ++i) {
			ScreenBase screen = s_screen_stack[i];
			if (screen != null && screen.IsShowing && screen.GetType() == type) {
				return true;
			}
		}

		return false;
	}

	public static bool is_active<T>() where T : ScreenBase {
		for (int index = s_screen_stack.Count, i = 0; i < index; ++i) {
			T screen = s_screen_stack[i] as T;
			if (screen != null && screen.IsShowing) {
				return true;
			}
		}

		return false;
	}

	public static bool is_any_active() {
		for (int index = s_screen_stack.Count, i = 0; i < index; ++i) {
			if (s_screen_stack[i].IsShowing)
				return true;
		}

		return is_active<ScreenBase>();
	}

	/// <summary>
	/// Reads the flag from the top screen only. A null top screen yields false.
	/// </summary>
	public static bool is_currency_soft_requested() {
		ScreenBase screen = ListExtensions.last(s_screen_stack);
		if (screen == null || !screen.PullCurrencySoft) {
			return false;
		}

		return screen.PullCurrencySoft;
	}
	
	public static bool is_currency_premium_requested() {
		ScreenBase screen = ListExtensions.last(s_screen_stack);
		if (screen == null || !screen.PullCurrencyPremium) {
			return false;
		}

		return screen.PullCurrencyPremium;
	}

	public static bool is_instantiated<T>() where T : ScreenBase {
		 return s_screens.ContainsKey(typeof(T));
	}

	/// <summary>
	/// Unlike the exact type check in go_back_coroutine, this also counts subclasses of T.
	/// </summary>
	public static bool is_on_stack<T>() where T : ScreenBase {
		for (int index = 0; index < s_screen_stack.Count; index++) {
			T screen = s_screen_stack[index] as T;
			if (screen != null) {
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Delegates to the top screen, whose return value reports whether it handled the back action.
	/// An empty stack gives false.
	/// </summary>
	public static bool navigate_backwards() {
		if (s_screen_stack.Count > 0) {
			return s_screen_stack[s_screen_stack.Count - 1].navigate_backwards();
		}

		return false;
	}

	/// <summary>
	/// Calls are ignored while any instantiation is in progress, so a second show issued during a
	/// load is lost. An uncached type is loaded first, and the lambda then shows it with the same
	/// args.
	/// </summary>
	public static void show<T>(params object[] args) where T : ScreenBase {
		bool is_untracked = (GameHelperTycoon.get_enum(args, UIShowSource.Untracked) == UIShowSource.Untracked);

		if (IsInstantiating) {
			return;
		}

		ScreenBase screen = null;
		if (!s_screens.TryGetValue(typeof(T), out screen)) {
			s_coroutine_instantiate = MonoBehaviourSingletonTycoon<ScreenManager>.start_coroutine(instantiate_coroutine<T>((screen_instance) => { screen_instance.show(args); }));
		}
		else {
			screen.show(args);
		}
	}

	public static void show_if_instantiated<T>(params object[] args) where T : ScreenBase {
		if (IsInstantiating) {
			return;
		}

		ScreenBase screen = null;
		if (!s_screens.TryGetValue(typeof(T), out screen)) {
			return;
		}

		screen.show(args);
	}

	/// <summary>
	/// The requester is passed through to the top screen. The return value only reports whether a
	/// top screen existed.
	/// </summary>
	public static bool toggle_input_top_screen(MonoBehaviour requester, bool enable) {
		if (s_screen_stack.Count > 0) {
			ScreenBase screen = ListExtensions.last(s_screen_stack);
			if (enable) {
				screen.enable_input(requester);
			} else {
				screen.disable_input(requester);
			}
			return true;
		}

		return false;
	}

	/// <summary>
	/// With these attributes, calls to this method are removed unless UNITY_EDITOR or DEBUG is
	/// defined.
	/// </summary>
	[Conditional("UNITY_EDITOR"), Conditional("DEBUG")]
	public static void debug_enter_test_suite() {
		NGUITools.SetActive(MonoBehaviourSingletonTycoon<ScreenManager>.Data.m_screens_root, false);
	}

	//--------------------------------------------------------------------------------------------------------------------
	// Active Screen

	public static ScreenBase get_active() {
		// A tombstoned top screen is reported as null, so callers never receive a screen that has
		// been put to rest.
		ScreenBase screen = ListExtensions.last(s_screen_stack);
		if (screen == null || screen.IsTombstoned) {
			return null;
		}

		return screen;
	}

	//--------------------------------------------------------------------------------------------------------------------
	// Overridden MonoBehaviour Methods

	public override void editor_validate() { }

	//--------------------------------------------------------------------------------------------------------------------
	// Overridden MonoBehaviourCoroutine Methods

	protected override void on_stop_all_coroutines() {
		// The coroutines have been stopped, so their final lines that null these handles will
		// never run. Clearing them here keeps IsInstantiating from staying true and blocking every
		// later show.
		s_coroutine_instantiate = null;
		s_coroutine_request = null;
	}

	//--------------------------------------------------------------------------------------------------------------------
	// Static Utility Methods

	static string get_transition_title(System.Type type) {
		// While a festival is active, the objectives screen gets a formatted title containing the
		// festival's display name instead of its fixed key.
		if (type == typeof(ScreenFestivalObjectives) && FestivalManager.FeatureState == FeatureState.Active) {
			return Localization.Format("TITLE_FESTIVAL_PRIZES", StringDefinitions.DISPLAY_NAMES_FESTIVAL[FestivalManager.ActiveFestival]);

		} else {
			string key = null;
			// A type missing from the table leaves key null. instantiate_coroutine treats a null
			// or empty result as having no transition.
			TITLE_LOCALIZATION_KEY.TryGetValue(type, out key);
			return Localization.Get(key);
		}
	}

	//--------------------------------------------------------------------------------------------------------------------
	// Static Concrete Generic Methods

	static ScreenBase instantiate<T>() where T : ScreenBase {
		ScreenBase instance = null;
		if (s_screens.TryGetValue(typeof(T), out instance)) {
			return instance;
		}

		// On failure nothing is cached, so a later call tries again.
		instance = UIPrefabReferences.instantiate<T>(true);
		if (instance == null) {
			return null;
		}

		UIHelper.reparent(instance, MonoBehaviourSingletonTycoon<ScreenManager>.Data.m_screens_root, true);
		s_screens[typeof(T)] = instance;

		return instance;
	}

	/// <summary>
	/// Runs after an advisor gacha spin purchase. It skips the work if the spin screen is already
	/// up; otherwise it shows the indicator and loading background until no instantiation or save
	/// is pending, then shows the screen.
	/// </summary>
	static IEnumerator gacha_coroutine() {
		if (is_active<ScreenAdvisorGachaSpin>()) {
			yield break;
		}

		yield return MonoBehaviourSingletonTycoon<ScreenManager>.start_coroutine(GameHelperTycoon.start_activity_indicator_coroutine());
		UIManager.enable_faded_background<ScreenManager>(FadedBackgroundType.Loading, false);

		while (IsInstantiating || Main.IsWaitingForSave) {
			yield return UIManager.WAIT_FOR_UI_REFRESH;
		}

		UIManager.disable_faded_background<ScreenManager>(FadedBackgroundType.Loading, false);
		Handheld.StopActivityIndicator();

		show<ScreenAdvisorGachaSpin>(UIShowSource.ScreenManager);
	}

	/// <summary>
	/// Waits one frame and then keeps asking the top screen to go back until a screen of exactly
	/// type T is on top. If a screen refuses, the coroutine stops without calling on_complete. If
	/// the stack empties, on_complete still runs.
	/// </summary>
	static IEnumerator go_back_coroutine<T>(System.Action on_complete = null) where T : ScreenBase {
		yield return null;

		while (s_screen_stack.Count > 0) {
			ScreenBase screen = ListExtensions.last(s_screen_stack);

			if (screen.GetType() == typeof(T)) {
				break;
			
			} else {
				if (!screen.navigate_backwards()) {
					yield break;
				}

				// Waits a frame so the dismissal can update the stack before the top is read
				// again.
				yield return null;
			}
		}

		if (on_complete != null) {
			on_complete();
		}
	}

	static IEnumerator instantiate_coroutine<T>(System.Action<ScreenBase> on_instantiated) where T : ScreenBase {
		System.Type type = typeof(T);
		string transition_title = get_transition_title(type);
		// A title selects the transition screen; without one, the faded background and activity
		// indicator cover the load instead.
		bool is_transition = !string.IsNullOrEmpty(transition_title);
		if (is_transition) {
			MonoBehaviourSingletonTycoon<ScreenManager>.Data.m_screen_transition.show(transition_title);

		} else {
			UIManager.enable_faded_background<ScreenManager>(FadedBackgroundType.Loading, true);
			yield return MonoBehaviourSingletonTycoon<ScreenManager>.start_coroutine(GameHelperTycoon.start_activity_indicator_coroutine());
		}

		ScreenBase screen = null;
		s_screens.TryGetValue(typeof(T), out screen);

		if (screen == null) {
			// Only one handle slot exists for request coroutines, so this waits for any running
			// request, such as a preload, to finish first.
			while (s_coroutine_request != null) {
				yield return null;
			}

			ResourceID resource_id = UIPrefabReferences.get_resource_id<T>();
			// Transition screens and forced mode always take the asynchronous path, whatever the
			// resource's own setting is.
			if (IsAsyncForced || is_transition) {
				resource_id.IsLoadedAsync = true;
			}

			if (resource_id.IsLoadedAsync) {
				s_coroutine_request = MonoBehaviourSingletonTycoon<ScreenManager>.start_coroutine(request_coroutine<T>(false));
				while (s_coroutine_request != null) {
					yield return null;
				}

			} else {
				screen = instantiate<T>();
				if (screen != null) {
					ResourceManager.clear_request(resource_id);
				}
			}
		}

		// Looked up again because the asynchronous path caches the screen inside request_coroutine
		// and leaves the local variable null.
		s_screens.TryGetValue(typeof(T), out screen);
		if (screen != null && on_instantiated != null) {
			on_instantiated(screen);
		}

		// Runs on both paths, so whichever cover was shown is torn down. It also runs when loading
		// failed and no screen was shown.
		UIManager.disable_faded_background<ScreenManager>(FadedBackgroundType.Loading, false);
		Handheld.StopActivityIndicator();
		s_coroutine_instantiate = null;
	}

	/// <summary>
	/// A preload only waits for the prefab request and shows its own activity indicator. Otherwise
	/// the screen is also instantiated, and the request is cleared once instantiation succeeds.
	/// </summary>
	static IEnumerator request_coroutine<T>(bool is_preload) where T : ScreenBase {
		// Yield once so the caller has stored the handle before it is cleared below.
		yield return null;

		if (is_preload) {
			yield return MonoBehaviourSingletonTycoon<ScreenManager>.start_coroutine(GameHelperTycoon.start_activity_indicator_coroutine());
		}

		ResourceID resource_id = UIPrefabReferences.get_resource_id<T>();
		ResourceRequest request = ResourceManager.get_request(resource_id);
		// Reuses a request that is already pending for this resource instead of issuing a second
		// one.
		if (request == null) {
			request = ResourceManager.request_prefab(resource_id);
		}

		if (request != null) {
			while (!request.isDone) {
				yield return null;
			}

			if (!is_preload) {
				ScreenBase screen = instantiate<T>();
				if (screen != null) {
					ResourceManager.clear_request(resource_id);
				}
			}
		}

		if (is_preload) {
			Handheld.StopActivityIndicator();
		}

		s_coroutine_request = null;
	}

	//--------------------------------------------------------------------------------------------------------------------
	// Static Private Methods

	static void add_listeners() {
		GameNotificationManager.on_game_notification_processed_event		+= on_game_notification_processed_listener;
		PlayerManager.on_player_prestige_complete_event						+= on_player_prestige_complete_listener;
		ProductBase.on_product_purchased_event								+= on_purchased_listener;
		ScreenBase.on_screen_dismiss_event									+= on_screen_dismiss_listener;
	}

	static void on_game_notification_processed_listener(GameNotificationBase notification) {
		if (notification is GameNotificationProductCouponExpiringA || notification is GameNotificationProductCouponExpiringB) {
			ScreenManager.show<ScreenShop>(ProductIAPCurrencyPremium.Variant.One, UIShowSource.GameNotificaion);
		}
	}

	/// <summary>
	/// Only reset prestiges count. The screen is shown when the active tournament's lineage matches
	/// the prestiged currency, or when exactly one Earth prestige has been recorded.
	/// </summary>
	static void on_player_prestige_complete_listener(bool is_reset, PlayerResourceDelta currency_prestige_delta) {
		if (!is_reset) {
			return;
		}

		if (TournamentManager.IsAvailable && TournamentManager.FeatureState == FeatureState.Active && KingdomManager.get_lineage_type(currency_prestige_delta.PlayerResourceType) == TournamentManager.ActiveLineage) {
			ScreenManager.show<ScreenPrestige>(currency_prestige_delta, UIShowSource.ScreenManager);

		} else if (Statistics.get_num_prestiges(LineageType.Earth) == 1) {
			ScreenManager.show<ScreenPrestige>(currency_prestige_delta, UIShowSource.ScreenManager);
		}
	}

	static void on_purchased_listener(ProductBase product, ProductSource source) {
		if (!(product is ProductAdvisorGachaSpin)) {
			return;
		}

		MonoBehaviourSingletonTycoon<ScreenManager>.start_coroutine(gacha_coroutine());
	}

	/// <summary>
	/// After a removal the new top is shown again, or the main camera is re-enabled when no screens
	/// remain. The garbage collection runs on every dismiss event, including those for screens that
	/// were not on the stack.
	/// </summary>
	static void on_screen_dismiss_listener(ScreenBase screen) {
		if (screen != null && s_screen_stack.Contains(screen)) {
			s_screen_stack.Remove(screen);

			if (s_screen_stack.Count > 0) {
				s_screen_stack[s_screen_stack.Count - 1].show();
			} else {
				Main.Camera.enabled = true;
			}
		}

		System.GC.Collect();
	}

	static void on_screen_show_start(ScreenBase screen) {
		// Already stacked screens are ignored, so showing one again does not reorder the stack.
		// The first screen pushed turns off the main camera; every later push tombstones the
		// screen beneath it.
		if (screen != null && !s_screen_stack.Contains(screen)) {
			if (s_screen_stack.Count > 0) {
				s_screen_stack[s_screen_stack.Count - 1].tombstone();
			} else {
				Main.Camera.enabled = false;
			}

			s_screen_stack.Add(screen);
		}
	}

	//--------------------------------------------------------------------------------------------------------------------
	// Unity Event Handlers

	void OnLocalize() {
		// When the language changes, every stacked screen is refreshed, including the tombstoned
		// ones below the top.
		for (int index = 0; index < s_screen_stack.Count; ++index) {
			ScreenBase screen = s_screen_stack[index];
			screen.refresh();
		}
	}
}
