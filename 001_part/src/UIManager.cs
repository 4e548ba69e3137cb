using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIManager : MonoBehaviourSingletonTycoon<UIManager>
{
	public const int STARTING_RENDER_QUEUE = 3000;
	public const float TIMER_POLL_RATE = 0.5f;
	public const float UI_REFRESH_RATE = 0.1f;

	public static readonly YieldInstruction WAIT_FOR_TIMER = new WaitForSeconds(TIMER_POLL_RATE);
	public static readonly YieldInstruction WAIT_FOR_UI_REFRESH = new WaitForSeconds(UI_REFRESH_RATE);

	private const string PREFIX_IRON_SOURCE = "IronSource_";
	private const string PREFIX_TAPJOY = "Tapjoy_";
	private const string PREFIX_VIDEO = "Video_";

	private const string SAVE_KEY_LANGUAGE = "UIManager::Language03";
	private const string SAVE_KEY_NUMBER_FORMAT = "UIManager::NumberFormat";

	private const float WEB_REDIRECT_TIMEOUT = 15f;

	private static readonly Dictionary<FadedBackgroundType, int> FADED_PANEL_DEPTH = new Dictionary<FadedBackgroundType, int>()
	{
		{ FadedBackgroundType.Popup, 30 },
		{ FadedBackgroundType.Tutorial, 50 },
		{ FadedBackgroundType.Loading, 100 },
	};

	private static Dictionary<FadedBackgroundType, List<MonoBehaviour>> s_faded_requests = new Dictionary<FadedBackgroundType, List<MonoBehaviour>>()
	{
		{ FadedBackgroundType.Popup, new List<MonoBehaviour>() },
		{ FadedBackgroundType.World, new List<MonoBehaviour>() },
		{ FadedBackgroundType.Tutorial, new List<MonoBehaviour>() },
		{ FadedBackgroundType.Loading, new List<MonoBehaviour>() },
	};

	private static Dictionary<FadedBackgroundType, List<Type>> s_faded_requests_t = new Dictionary<FadedBackgroundType, List<Type>>()
	{
		{ FadedBackgroundType.Popup, new List<Type>() },
		{ FadedBackgroundType.World, new List<Type>() },
		{ FadedBackgroundType.Tutorial, new List<Type>() },
		{ FadedBackgroundType.Loading, new List<Type>() },
	};

	private static Coroutine s_coroutine_banner_ad = null;
	private static Coroutine s_coroutine_incent_redirect = null;
	private static Coroutine s_coroutine_iap_timeout = null;
	private static Coroutine s_coroutine_scroll_to_beginning = null;

	private static DebugMenu s_debug_menu = null;

	private static NumberFormat s_number_format = NumberFormat.Default;

	private static List<ProductMetaData> s_pending_product_iap = new List<ProductMetaData>();

	private static IncentType s_pending_incent_type = IncentType.Invalid;
	private static UIBase s_pending_product_iap_ui = null;
	private static QuestDefinition s_target_quest = null;

	private static string s_offer_wall_placement = null;
	private static string s_video_placement = null;
	private static double s_video_time_start = 1e308;

	private static int s_resource_load_counter = 0;
	private static bool s_is_language_loaded = false;
	private static bool s_has_fallback_video_reward = false;

	[SerializeField] private Camera m_camera_2D = null;
	[SerializeField] private Camera m_camera_3D = null;
	[SerializeField] private Camera m_camera_3D_focus = null;

	// 'Main Root' Objects:
	[SerializeField] private Transform m_editor_root = null;
	[SerializeField] private Transform m_hud_root = null;

	// 'Manager' Objects:
	[SerializeField] private HUDBottom m_hud_bottom = null;
	[SerializeField] private HUDTop m_hud_top = null;
	[SerializeField] private Toaster m_toaster = null;

	// 'Error Display' Objects:
	[SerializeField] private GameObject m_error_display = null;
	[SerializeField] private UIButton m_error_button = null;
	[SerializeField] private UILabel m_error_label = null;

	// 'Loading Text' Objects:
	[SerializeField] private GameObject m_loading_display = null;
	[SerializeField] private UILabel m_loading_label = null;
	[SerializeField] private UISprite m_loading_spinner = null;

	// 'Fade Background' Objects:
	[SerializeField] private UIPanel m_panel_fade_background_2D = null;

	[SerializeField] private TweenAlpha m_tween_fade_background_2D_show = null;
	[SerializeField] private TweenAlpha m_tween_fade_background_2D_dismiss = null;
	[SerializeField] private TweenAlpha m_tween_fade_background_3D_show = null;
	[SerializeField] private TweenAlpha m_tween_fade_background_3D_dismiss = null;

	// 'Camera Translate' Objects: ---------------------------------------------
	[SerializeField] private Vector3 m_camera_3D_position_3_4 = Vector3.zero;
	[SerializeField] private Vector3 m_camera_3D_position_9_16 = Vector3.zero;
	[SerializeField] private Vector3 m_camera_3D_position_9_18 = Vector3.zero;
	[SerializeField] private Vector3 m_camera_3D_position_3_4_banner_bottom = Vector3.zero;
	[SerializeField] private Vector3 m_camera_3D_position_9_16_banner_bottom = Vector3.zero;
	[SerializeField] private Vector3 m_camera_3D_position_9_18_banner_bottom = Vector3.zero;
	[SerializeField] private Vector3 m_camera_3D_position_3_4_banner_top = Vector3.zero;
	[SerializeField] private Vector3 m_camera_3D_position_9_16_banner_top = Vector3.zero;
	[SerializeField] private Vector3 m_camera_3D_position_9_18_banner_top = Vector3.zero;
	// -------------------------------------------------------------------------

	public static event Action on_banner_add_toggle_event = null;
	public static event Action on_camera_reposition_event = null;
	public static event Action<IncentType> on_incent_redirect_event = null;

	public static AspectRatio AspectRatio { get; private set; }
	public static HUDBottom HUDBottom { get; private set; }
	public static HUDTop HUDTop { get; private set; }
	public static UIBase IncentRequestor { get; private set; }
	public static Toaster Toaster { get; private set; }

	public static bool IsWaitingForMap { get; set; }

	public static Camera Camera2D
	{
		get { return Data.m_camera_2D; }
	}

	public static Camera Camera3D
	{
		get { return Data.m_camera_3D; }
	}

	public static DebugMenu DebugMenu
	{
		get
		{
			if (DebugManager.IsReleaseBuild)
			{
				return null;
			}

			if (s_debug_menu == null)
			{
				s_debug_menu = UIPrefabReferences.instantiate<DebugMenu>(true);
				UIHelper.reparent(s_debug_menu, Data.m_editor_root, true);
			}

			return s_debug_menu;
		}
	}

	public static bool IsDebugMenuOpen
	{
		get { return !DebugManager.IsReleaseBuild && DebugMenu.IsOpen; }
	}

	public static bool IsPurchasePending
	{
		get { return s_coroutine_iap_timeout != null; }
	}

	public static bool IsWebRedirectActive
	{
		get { return s_coroutine_incent_redirect != null; }
	}

	public static string Language
	{
		get
		{
			return SaveSystem.get_string(SAVE_KEY_LANGUAGE);
		}
		set
		{
			bool is_value_valid = false;
			for (int i = 0; i < Localization.knownLanguages.Length; i++)
			{
				if (Localization.knownLanguages[i] == value)
				{
					is_value_valid = true;
					break;
				}
			}

			if (!is_value_valid)
			{
				return;
			}

			Localization.language = value;
			SaveSystem.set_string(SAVE_KEY_LANGUAGE, Localization.language);
		}
	}

	public static NumberFormat NumberFormat
	{
		get { return s_number_format; }
		set
		{
			s_number_format = value;
			SaveSystem.set_enum(SAVE_KEY_NUMBER_FORMAT, s_number_format);

			StringDefinitions.set_number_format(s_number_format);
			Data.BroadcastMessage("on_number_format_change", SendMessageOptions.DontRequireReceiver);
		}
	}

	public static int ResourceLoadCounter
	{
		get { return s_resource_load_counter; }
		set { s_resource_load_counter = Mathf.Clamp(value, 0, 60); }
	}

	public static void setup()
	{
		add_listeners();

		double screen_ratio = (1.0 * Screen.width / Screen.height);
		if (screen_ratio > 0.75 || MathHelper.approximately(screen_ratio, 0.75, 0.01))
		{
			AspectRatio = AspectRatio.Ratio_3_4;
		}
		else if (screen_ratio < 0.5 || MathHelper.approximately(screen_ratio, 0.50, 0.01))
		{
			AspectRatio = AspectRatio.Ratio_9_18;
		}
		else
		{
			AspectRatio = AspectRatio.Ratio_9_16;
		}

		HUDBottom = Data.m_hud_bottom;
		HUDTop = Data.m_hud_top;
		Toaster = Data.m_toaster;

		UIHelper.reparent(HUDBottom.transform, Data.m_hud_root, true);
		UIHelper.reparent(HUDTop.transform, Data.m_hud_root, true);
		UIHelper.reparent(Toaster.transform, Data.m_hud_root, true);

		ScreenManager.setup();
		PopupManager.setup();
		IncentivizeManager.setup();
		TutorialManager.setup();
		FlyoffManager.setup();
		NoticeManager.setup();

		cache_localization();
		refresh_camera_position();

		if (SaveSystem.has_key(SAVE_KEY_NUMBER_FORMAT, SaveKeyType.Other))
		{
			NumberFormat = SaveSystem.get_enum<NumberFormat>(SAVE_KEY_NUMBER_FORMAT, NumberFormat.Default);
		}
		else
		{
			NumberFormat = NumberFormat.Default;
		}

		if (CloudPatchHandler.IsCustomerSupportTool)
		{
			return;
		}
		wait_to_call(show_admin_tools, UI_REFRESH_RATE);

	}

	public static void disable_faded_background<T>(FadedBackgroundType faded_background_type, bool is_instant = false)
		where T : MonoBehaviourSingletonTycoon<T>
	{
		if (faded_background_type == FadedBackgroundType.None)
		{
			return;
		}

		Type t = typeof(T);
		if (!s_faded_requests_t[faded_background_type].Contains(t))
		{
			return;
		}

		s_faded_requests_t[faded_background_type].Remove(t);
		toggle_faded_background(false, faded_background_type, is_instant);
	}

	public static void disable_faded_background(MonoBehaviour requester, FadedBackgroundType faded_background_type, bool is_instant = false)
	{
		if (faded_background_type == FadedBackgroundType.None)
		{
			return;
		}
		else if (requester == null || !s_faded_requests[faded_background_type].Contains(requester))
		{
			return;
		}

		s_faded_requests[faded_background_type].Remove(requester);
		toggle_faded_background(false, faded_background_type, is_instant);
	}

	public static void enable_faded_background<T>(FadedBackgroundType faded_background_type, bool is_instant = false)
		where T : MonoBehaviourSingletonTycoon<T>
	{
		if (faded_background_type == FadedBackgroundType.None)
		{
			return;
		}

		Type t = typeof(T);
		if (s_faded_requests_t[faded_background_type].Contains(t))
		{
			return;
		}

		s_faded_requests_t[faded_background_type].Add(t);
		toggle_faded_background(true, faded_background_type, is_instant);
	}

	public static void enable_faded_background(MonoBehaviour requester, FadedBackgroundType faded_background_type, bool is_instant = false)
	{
		if (faded_background_type == FadedBackgroundType.None)
		{
			return;
		}
		else if (!GameHelperTycoon.is_active(requester, false) || s_faded_requests[faded_background_type].Contains(requester))
		{
			return;
		}

		s_faded_requests[faded_background_type].Add(requester);
		toggle_faded_background(true, faded_background_type, is_instant);
	}

	public static void incent_redirect(UIBase requester, IncentType incent_type)
	{
		if (AdSystem.IsBusy || requester == null || incent_type == IncentType.Invalid)
		{
			return;
		}

		stop_incent_timeout();
		IncentRequestor = requester;
		s_pending_incent_type = incent_type;

		if (incent_type == IncentType.IronSource || incent_type == IncentType.Tapjoy)
		{
			prep_for_incent_redirect(show_offer_wall);
		}
		else if (incent_type == IncentType.VideoProvider)
		{
			prep_for_incent_redirect(show_video_provider);
		}
	}

	public static bool is_active(Type type)
	{
		if (type.IsSubclassOf(typeof(PopupBase)))
		{
			return PopupManager.is_active(type);
		}
		else if (type.IsSubclassOf(typeof(ScreenBase)))
		{
			return ScreenManager.is_active(type);
		}
		else if (type.IsSubclassOf(typeof(TutorialBase)))
		{
			return TutorialManager.is_active(type);
		}
		return false;
	}

	public static bool is_active<T>(Transform root = null) where T : Component
	{
		if (root == null)
		{
			root = Data.m_hud_root.transform;
		}

		if (root == null)
		{
			return false;
		}

		if (typeof(T).IsSubclassOf(typeof(UIBase)))
		{
			UIBase[] ui_list = (object)GameHelper.get_components_in_direct_children<T>(root, true) as UIBase[];
			for (int i = 0, count = ui_list.Length; i < count; ++i)
			{
				if (ui_list[i].IsShowing)
				{
					return true;
				}
			}
		}
		else
		{
			T[] component_list = GameHelper.get_components_in_direct_children<T>(root, false);
			for (int i = 0, count = component_list.Length; i < count; ++i)
			{
				if (component_list[i].gameObject.activeSelf)
				{
					return true;
				}
			}
		}

		return false;
	}

	public static void force_navigation(PlayerResourceType player_resource_type, UIShowSource source)
	{
		switch (player_resource_type)
		{
			case PlayerResourceType.CrateKey:
			{
				ScreenManager.show<ScreenRewardCrates>(source);
				break;
			}
			case PlayerResourceType.CurrencyGoldEmpire:
			{
				ScreenManager.show<ScreenGoldEmpire>(source);
				break;
			}
			case PlayerResourceType.CurrencyPremium:
			{
				ScreenManager.show<ScreenShop>("CurrencyPremiumVariant", source);
				break;
			}
			case PlayerResourceType.TokenProductCurrencySoft:
			{
				ScreenManager.show<ScreenShop>("CurrencySoftOne", source);
				break;
			}
			case PlayerResourceType.TokenGachaBronze:
			case PlayerResourceType.TokenGachaSilver:
			case PlayerResourceType.TokenGachaGold:
			{
				PopupManager.show<PopupAdvisorGacha>(source);
				break;
			}
			case PlayerResourceType.TokenPrestige:
			{
				ScreenManager.show<ScreenPrestige>(source);
				break;
			}
			case PlayerResourceType.TokenProfitBoost:
			{
				PopupManager.show<PopupProfitBoost>(source);
				break;
			}
			case PlayerResourceType.TokenQuest:
			case PlayerResourceType.TokenQuestRefresh:
			{
				ScreenManager.show<ScreenQuests>(source);
				break;
			}
			case PlayerResourceType.VIP:
			case PlayerResourceType.VIPTime:
			{
				ScreenManager.show<ScreenVIP>(source);
				break;
			}
		}
	}

	public static void listen_for_purchase(ProductMetaData product, UIBase ui)
	{
		// Clean the pending list of any offerIDs that overlap. We will find an empty
		// or invalid Product on purchase complete if we do not.
		s_pending_product_iap.RemoveAll(x => x.OfferID == product.OfferID);

		s_pending_product_iap.Add(product);
		s_pending_product_iap_ui = ui;
	}

	public static void load_language()
	{
		if (s_is_language_loaded)
		{
			return;
		}

		if (String.IsNullOrEmpty(UIManager.Language))
		{
			switch (Application.systemLanguage)
			{
				case SystemLanguage.ChineseSimplified: { UIManager.Language = "Chinese (Simplified)"; break; }
				case SystemLanguage.ChineseTraditional: { UIManager.Language = "Chinese (Traditional)"; break; }
				case SystemLanguage.Dutch: { UIManager.Language = "Dutch"; break; }
				case SystemLanguage.English: { UIManager.Language = "English"; break; }
				case SystemLanguage.French: { UIManager.Language = "French"; break; }
				case SystemLanguage.German: { UIManager.Language = "German"; break; }
				case SystemLanguage.Italian: { UIManager.Language = "Italian"; break; }
				case SystemLanguage.Japanese: { UIManager.Language = "Japanese"; break; }
				case SystemLanguage.Korean: { UIManager.Language = "Korean"; break; }
				case SystemLanguage.Norwegian: { UIManager.Language = "Norwegian"; break; }
				case SystemLanguage.Portuguese: { UIManager.Language = "Portuguese"; break; }
				case SystemLanguage.Russian: { UIManager.Language = "Russian"; break; }
				case SystemLanguage.Spanish: { UIManager.Language = "Spanish"; break; }
				default: { UIManager.Language = "English"; break; }
			}
		}
		else
		{
			Localization.language = UIManager.Language;
		}

		StringDefinitions.setup();
		s_is_language_loaded = true;
	}

	public static void navigate_backwards()
	{
		if (Data.m_loading_display.activeSelf || ScreenManager.IsInstantiating)
		{
			return;
		}
		else if (TutorialManager.is_any_active())
		{
			TutorialManager.navigate_backwards();
		}
		else if (PopupManager.is_any_active(false))
		{
			PopupManager.navigate_backwards();
		}
		else if (ScreenManager.is_any_active())
		{
			ScreenManager.navigate_backwards();
		}
		else if (UIManager.is_active<HUDBottom>())
		{
			UIManager.HUDBottom.navigate_backwards();
		}
	}

	public static void navigate_to_quest(QuestDefinition quest)
	{
		if (quest == null)
		{
			return;
		}

		s_target_quest = quest;
		PopupManager.dismiss_all();
		ScreenManager.go_back_to<ScreenMap>(navigate_to_quest);
	}

	private static void navigate_to_quest()
	{
		// We may have navigated away while switching kingdoms or lineages. Just abort.
		ScreenMap screen_map = ScreenManager.get<ScreenMap>();
		if (screen_map == null)
		{
			s_target_quest = null;
		}

		if (s_target_quest == null)
		{
			return;
		}
		else if (s_target_quest.LineageType != LineageType.Invalid && s_target_quest.LineageType != KingdomManager.ActiveLineage)
		{
			screen_map.switch_lineage(s_target_quest.LineageType, navigate_to_quest);
			return;
		}
		else if (s_target_quest.KingdomType != KingdomType.Invalid && s_target_quest.KingdomType != screen_map.VisibleKingdomType)
		{
			screen_map.snap_to_kingdom(s_target_quest.KingdomType, navigate_to_quest);
			return;
		}

		UIShowSource source = UIShowSource.QuestNavigation;
		QuestType quest_type = s_target_quest.QuestType;

		s_target_quest = null; // Make sure we clear out the object before we navigate.

		switch (quest_type)
		{
			case QuestType.AcquireCrateKeys:
			{
				ScreenManager.show<ScreenRewardCrates>(source);
				break;
			}
			case QuestType.AcquireCurrencyFestival:
			{
				ScreenManager.show<ScreenFestivalLauncher>(source);
				break;
			}
			case QuestType.AcquireCurrencyGoldEmpire:
			{
				ScreenManager.show<ScreenGoldEmpire>(source);
				break;
			}
			case QuestType.AcquireCurrencyPremium:
			{
				ScreenManager.show<ScreenShop>(source);
				break;
			}
			case QuestType.AcquireCurrencyPrestige:
			{
				ScreenManager.show<ScreenPrestige>(source);
				break;
			}
			case QuestType.AdvisorCountDelta:
			case QuestType.AdvisorLevelUp:
			case QuestType.AdvisorUnlock:
			{
				PopupManager.show<PopupAdvisorGacha>(source);
				break;
			}
			case QuestType.Prestige:
			case QuestType.PrestigePerk:
			{
				ScreenManager.show<ScreenPrestige>(source);
				break;
			}
			case QuestType.ProfitBoostActivated:
			case QuestType.ProfitBoostUpgraded:
			{
				PopupManager.show<PopupProfitBoost>(source);
				break;
			}
			case QuestType.RewardViaCrateKey:
			{
				ScreenManager.show<ScreenRewardCrates>(source);
				break;
			}
			case QuestType.RewardViaFestival:
			{
				PopupManager.show<PopupFestivalCrates>(source);
				break;
			}
			case QuestType.RewardViaForturneWheel:
			{
				ScreenManager.show<ScreenFortuneWheel>(source);
				break;
			}
			case QuestType.RewardViaVideoEvent:
			{
				switch (VideoEventManager.ActiveVideoEvent)
				{
					case VideoEventType.CurrencyPrestigeA:
					case VideoEventType.CurrencyPrestigeB:
					case VideoEventType.CurrencyPrestigeC:
					{
						ScreenManager.show<ScreenPrestige>(source);
						break;
					}
					case VideoEventType.FortuneWheel:
					{
						ScreenManager.show<ScreenFortuneWheel>(source);
						break;
					}
					case VideoEventType.GoldEmpire:
					{
						ScreenManager.show<ScreenGoldEmpire>(source);
						break;
					}
				}
				break;
			}
			case QuestType.SpendCrateKeys:
			{
				ScreenManager.show<ScreenRewardCrates>(source);
				break;
			}
			case QuestType.SpendCurrencyGoldEmpire:
			{
				ScreenManager.show<ScreenGoldEmpire>(source);
				break;
			}
			case QuestType.SpendCurrencyPremium:
			{
				ScreenManager.show<ScreenShop>(source);
				break;
			}
		}
	}

	public static void open_url(string url)
	{
		if (string.IsNullOrEmpty(url))
		{
			return;
		}
		else if (NetworkStateManager.isConnected)
		{
			Application.OpenURL(url);
		}
		else
		{
			PopupManager.show<PopupNoInternet>(UIShowSource.UIManager);
		}
	}

	public static void refresh_banner_ads()
	{
		// Need to keep the banner ads hidden throughout the tutorial because
		// since it advertises the advisor gacha bundle.
		if (!TutorialManager.is_complete<TutorialFranchise02>())
		{
			return;
		}

		// Block on assets to reduce risk of null references on toggling all ads.
		if (!AdSystem.IsInitialized)
		{
			return;
		}

		bool wants_to_show_banner = false;

		ScreenMap screen_map = ScreenManager.get<ScreenMap>();
		if (Data.m_loading_display.activeSelf || PopupManager.is_any_active(true) ||
			ScreenManager.IsTransitionActive || TutorialManager.is_any_active())
		{
			wants_to_show_banner = false;
		}
		else if (screen_map != null && !screen_map.IsApetureShowing)
		{
			wants_to_show_banner = AdManager.IsBannerAdPossible;
		}

		if (wants_to_show_banner == AdSystem.BannerVisible)
		{
			return;
		}

		if (wants_to_show_banner)
		{
			AdSystem.show_banner();
		}
		else
		{
			AdSystem.hide_banner();
		}

		if (on_banner_add_toggle_event != null)
		{
			on_banner_add_toggle_event();
		}
	}

	public static void refresh_camera_position()
	{
		Vector3 new_position = UIManager.Data.m_camera_3D.transform.localPosition;

		bool is_banner_available = AdManager.IsBannerAdPossible;
		bool is_banner_set_to_top = AdSystem.IsInitialized ?
			AdSystem.BannerPosition == AdSystemBannerPosition.Top :
			ABVariables.BANNER_ADS_POSITION.Value == "Top";

		switch (AspectRatio)
		{
			case AspectRatio.Ratio_3_4:
				new_position = is_banner_available ?
					(is_banner_set_to_top ? Data.m_camera_3D_position_3_4_banner_top : Data.m_camera_3D_position_3_4_banner_bottom) :
					Data.m_camera_3D_position_3_4;
				break;
			case AspectRatio.Ratio_9_16:
				new_position = is_banner_available ?
					(is_banner_set_to_top ? Data.m_camera_3D_position_9_16_banner_top : Data.m_camera_3D_position_9_16_banner_bottom) :
					Data.m_camera_3D_position_9_16;
				break;
			case AspectRatio.Ratio_9_18:
				new_position = is_banner_available ?
					(is_banner_set_to_top ? Data.m_camera_3D_position_9_18_banner_top : Data.m_camera_3D_position_9_18_banner_bottom) :
					Data.m_camera_3D_position_9_18;
				break;
		}

		UIManager.Data.m_camera_3D.transform.localPosition = new_position;
		UIManager.Data.m_camera_3D_focus.transform.localPosition = new_position;

		if (on_camera_reposition_event != null)
		{
			on_camera_reposition_event();
		}

	}

	public static void scroll_to_beginning()
	{
		if (s_coroutine_scroll_to_beginning != null)
		{
			return;
		}
		s_coroutine_scroll_to_beginning = start_coroutine(scroll_to_beginning_coroutine());
	}

	public static void show()
	{
		if (CloudPatchHandler.IsCustomerSupportTool)
		{
			ScreenManager.show<ScreenCloudPatch>(UIShowSource.UIManager);
			dismiss_loading_text();
		}
		else
		{
			ScreenManager.show<ScreenMap>(UIShowSource.UIManager);
		}
	}

	public static void shut_down()
	{
		ErrorManager.on_error_enqueue_event -= on_error_enqueue_listener;
		NGUITools.SetActive(Data, false);
	}

	public static void ui_delayed_call(Action action, float delay = 0f)
	{
		wait_to_call(action, delay);
	}

	[System.Diagnostics.Conditional("UNITY_EDITOR"), System.Diagnostics.Conditional("DEBUG")]
	public static void debug_enter_test_suite()
	{
		NGUITools.SetActive(Data.m_hud_root, false);
		HUDBottom.dismiss();
		HUDTop.dismiss();
		Toaster.dismiss();
	}

	[System.Diagnostics.Conditional("UNITY_EDITOR"), System.Diagnostics.Conditional("DEBUG")]
	public static void debug_toggle_widget_debug()
	{
		if (s_debug_menu == null)
		{
			DebugMenu.setup();
		}
		else
		{
			DebugMenu.toggle_visibility();
		}
	}

	public void on_debug_error_click()
	{
		ErrorManager.dismiss();
		if (ErrorManager.HasErrors)
		{
			debug_display_error(ErrorManager.peek());
		}
		else
		{
			NGUITools.SetActive(Data.m_error_display, false);
		}
	}

	public static void debug_display_error(ErrorManager.Error error)
	{
		if (error == null)
		{
			return;
		}

		UIButton.current = null;
		NGUITools.SetActive(Data.m_error_display, true);

		string log_type_string = error.LogType.ToString().ToUpper() + ":\n\n";
		if (error.IsDevLog)
		{
			log_type_string = "DEVELOPER || " + log_type_string;
		}
		
		Color error_color = Color.red;
		if (error.IsWhitelisted)
		{
			log_type_string = "WHITELISTED || " + log_type_string;
			error_color = new Color(1f, 0.5f, 0.3125f, 0.75f);
		}
		else if (error.LogType == LogType.Error || error.LogType == LogType.Exception)
		{
			error_color = new Color(1f, 0f, 0f, 0.75f);
		}
		else
		{
			error_color = new Color(1f, 0.3125f, 0f, 0.75f);
		}

		UIManager.Data.m_error_button.defaultColor = error_color;
		UIHelper.set_value(UIManager.Data.m_error_label, log_type_string + error.Message);
	}

	public override void editor_validate()
	{

	}

	protected override void on_stop_all_coroutines()
	{
		s_coroutine_iap_timeout = null;
		s_coroutine_banner_ad = null;
		s_coroutine_incent_redirect = null;
		s_coroutine_scroll_to_beginning = null;
	}

	private static void add_listeners()
	{
		AdSystem.OnIncentivizedFailedEvent += on_incentivized_display_failed_listener;
		AdSystem.OnIncentivizedDismissedEvent += on_incentivized_dismissed_listener;
		AdSystem.OnRewardGrantedEvent += on_incentivized_reward_granted_listener;
		AdSystem.OnRewardFailedToGrantEvent += on_incentivized_reward_failed_listener;

		FestivalManager.on_festival_state_changed_event += on_festival_state_changed_listener;
		IAPHelper.on_purchase_failed_event += on_purchase_failed_listener;
		IAPHelper.on_purchase_initiated_event += on_purchase_initiated_listener;
		IAPHelper.on_purchase_successful_event += on_purchase_successful_listener;
		InputHandler.on_android_back_button_event += on_android_back_button_listener;
		InputHandler.on_android_menu_button_event += on_android_menu_button_listener;
		KingdomManager.on_lineage_changed_event += on_lineage_changed_listener;
		Main.on_game_unpause_event += on_game_unpause_listener;
		PlayerManager.on_player_level_changed_event += on_player_level_changed_listener;
		PopupBase.on_popup_dismiss_event += on_popup_dismiss_listener;
		PopupBase.on_popup_show_event += on_popup_show_listener;
		PopupConfirmation.editor_on_popup_confirmation_confirm_event += editor_on_popup_confirmation_confirm_listener;
		PopupConfirmation.editor_on_popup_confirmation_decline_event += editor_on_popup_confirmation_decline_listener;
		ProductBase.on_product_purchased_event += on_product_purchased_listener;
		ScreenBase.on_screen_show_event += on_screen_show_listener;
		ScreenBase.on_screen_dismiss_event += on_screen_dismiss_listener;
		ScreenMap.on_load_map_start_event += on_load_map_start_listener;
		ScreenMap.on_load_map_complete_event += on_load_map_complete_listener;
		TournamentManager.on_tournament_assign_league_event += on_tournament_assign_league_listener;
		TournamentManager.on_tournament_enroll_event += on_tournament_enroll_listener;
		TournamentManager.on_tournament_state_changed_event += on_tournament_state_changed_listener;
		TutorialBase.on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
		TutorialBase.on_tutorial_show_event += on_tutorial_show_listener;
		UIButton.on_unavailable_button_click += on_unavailable_button_listener;
		UICamera.onPress += on_touch_listener;
		VideoEventManager.on_video_event_state_changed_event += on_video_event_state_changed_listener;

		if (DebugManager.IsDeveloperDevice)
		{
			ErrorManager.on_error_enqueue_event += on_error_enqueue_listener;
		}
	}

	private static void cache_localization()
	{
		// LocalizationCacheType.CurrencyFestival:
		UILocalize.s_cache[LocalizationCacheType.CurrencyFestival] =
			StringDefinitions.DISPLAY_NAMES_PLAYER_RESOURCE[FestivalManager.ActiveCurrencyFestival];

		// LocalizationCacheType.CurrencyFestivalPlural:
		UILocalize.s_cache[LocalizationCacheType.CurrencyFestivalPlural] =
			StringDefinitions.DISPLAY_NAMES_PLAYER_RESOURCE_PLURAL[FestivalManager.ActiveCurrencyFestival];

		// LocalizationCacheType.CurrencyPrestige:
		UILocalize.s_cache[LocalizationCacheType.CurrencyPrestige] =
			StringDefinitions.DISPLAY_NAMES_PLAYER_RESOURCE[KingdomManager.ActiveCurrencyPrestige];

		// LocalizationCacheType.CurrencyPrestigePlural:
		UILocalize.s_cache[LocalizationCacheType.CurrencyPrestigePlural] =
			StringDefinitions.DISPLAY_NAMES_PLAYER_RESOURCE_PLURAL[KingdomManager.ActiveCurrencyPrestige];

		// LocalizationCacheType.CurrencySoft:
		UILocalize.s_cache[LocalizationCacheType.CurrencySoft] =
			StringDefinitions.DISPLAY_NAMES_PLAYER_RESOURCE[KingdomManager.ActiveCurrencySoft];

		// LocalizationCacheType.CurrencySoftPlural:
		UILocalize.s_cache[LocalizationCacheType.CurrencySoftPlural] =
			StringDefinitions.DISPLAY_NAMES_PLAYER_RESOURCE_PLURAL[KingdomManager.ActiveCurrencySoft];

		// LocalizationCacheType.Festival:
		UILocalize.s_cache[LocalizationCacheType.Festival] =
			StringDefinitions.DISPLAY_NAMES_FESTIVAL[FestivalManager.ActiveFestival];

		// LocalizationCacheType.IncomeMultipler:
		UILocalize.s_cache[LocalizationCacheType.IncomeMultipler] =
			StringDefinitions.DISPLAY_NAMES_PLAYER_RESOURCE[KingdomManager.ActiveIncomeMultipler];

		// LocalizationCacheType.Lineage:
		UILocalize.s_cache[LocalizationCacheType.Lineage] =
			StringDefinitions.DISPLAY_NAMES_LINEAGE[KingdomManager.ActiveLineage];

		// LocalizationCacheType.TournamentLineage:
		UILocalize.s_cache[LocalizationCacheType.TournamentLineage] =
			StringDefinitions.DISPLAY_NAMES_LINEAGE[TournamentManager.ActiveLineage];

		// LocalizationCacheType.TournamentLeague:
		UILocalize.s_cache[LocalizationCacheType.TournamentLeague] =
			StringDefinitions.build_string(TournamentManager.CurrentLeague);

		// LocalizationCacheType.VideoEvent:
		UILocalize.s_cache[LocalizationCacheType.VideoEvent] =
			StringDefinitions.DISPLAY_NAMES_VIDEO_EVENT[VideoEventManager.ActiveVideoEvent];

		// LocalizationCacheType.VideoEventCurrency:
		UILocalize.s_cache[LocalizationCacheType.VideoEventCurrency] =
			StringDefinitions.DISPLAY_NAMES_PLAYER_RESOURCE[VideoEventManager.ActivePlayerResource];

		// LocalizationCacheType.VideoEventCurrencyPlural:
		UILocalize.s_cache[LocalizationCacheType.VideoEventCurrencyPlural] =
			StringDefinitions.DISPLAY_NAMES_PLAYER_RESOURCE_PLURAL[VideoEventManager.ActivePlayerResource];

		UILocalize.invoke_localization_cache_changed_event();
	}

	private static void create_video_reward()
	{
		RewardInfo info = new RewardInfo("RandomVideoProvider", s_video_placement);
		on_incentivized_reward_granted_listener(ref info);
	}

	private static void dismiss_loading_text()
	{
		NGUITools.SetActive(Data.m_loading_display, false);

		HUDTop.show();
		Toaster.show();
		if (ScreenManager.is_active<ScreenMap>())
		{
			HUDBottom.show();
		}

		FlyoffManager.toggle_all_depths(true);
		refresh_banner_ads();
	}

	private static void enable_input_pending_iap_ui()
	{
		stop_coroutine(ref s_coroutine_iap_timeout);
		web_redirect_ux_dismiss();
		if (s_pending_product_iap_ui == null)
		{
			return;
		}

		s_pending_product_iap_ui.enable_input(s_pending_product_iap_ui);
		ScreenBase screen_base = s_pending_product_iap_ui as ScreenBase;

		if (screen_base != null)
		{
			screen_base.refresh();
		}
		s_pending_product_iap_ui = null;
	}

	private static int get_faded_request_count(bool is_3D)
	{
		if (is_3D)
		{
			return get_faded_request_count(FadedBackgroundType.World);
		}
		return get_faded_request_count(FadedBackgroundType.Popup) + get_faded_request_count(FadedBackgroundType.Tutorial) + get_faded_request_count(FadedBackgroundType.Loading);
	}

	private static int get_faded_request_count(FadedBackgroundType faded_background_type)
	{
		return s_faded_requests[faded_background_type].Count + s_faded_requests_t[faded_background_type].Count;
	}

	private static int get_faded_target_depth()
	{
		if (get_faded_request_count(FadedBackgroundType.Loading) > 0)
		{
			return FADED_PANEL_DEPTH[FadedBackgroundType.Loading];
		}
		else if (get_faded_request_count(FadedBackgroundType.Tutorial) > 0)
		{
			return FADED_PANEL_DEPTH[FadedBackgroundType.Tutorial];
		}

		return FADED_PANEL_DEPTH[FadedBackgroundType.Popup];
	}

	private static bool inform_incent_redirect_requester(int points = 0)
	{
		stop_incent_timeout();

		s_pending_incent_type = IncentType.Invalid;
		s_has_fallback_video_reward = false;
		if (IncentRequestor == null)
		{
			return false;
		}

		bool is_overflowing = IncentRequestor.on_incent_complete(points);
		IncentRequestor = null;

		return is_overflowing;
	}

	private static void localize_managers()
	{
		AchievementManager.localize_strings();
		AdvisorManager.localize_strings();
		ProductManager.localize_strings();
		QuestManager.localize_strings();
		cache_localization();
	}

	private static void play_faded_background_tweens(bool visible, bool is_3D, bool is_instant)
	{
		TweenAlpha visibility_tween_false = null;
		TweenAlpha visibility_tween_true = null;
		TweenAlpha target_tween = null;
		bool reset_progress = true;

		if (is_3D)
		{
			visibility_tween_false = Data.m_tween_fade_background_3D_dismiss;
			visibility_tween_true = Data.m_tween_fade_background_3D_show;
		}
		else
		{
			visibility_tween_false = Data.m_tween_fade_background_2D_dismiss;
			visibility_tween_true = Data.m_tween_fade_background_2D_show;
		}

		reset_progress = (!visibility_tween_true.enabled && !visibility_tween_false.enabled);
		visibility_tween_true.enabled = false;
		visibility_tween_false.enabled = false;

		target_tween = visible ? visibility_tween_true : visibility_tween_false;

		if (is_instant)
		{
			target_tween.value = target_tween.to;
		}
		else
		{
			UIHelper.play(target_tween, true, reset_progress);
		}
	}

	private static void prep_for_incent_redirect(Action on_success)
	{
		PopupManager.dismiss_all();
		s_has_fallback_video_reward = false;

		if (!NetworkStateManager.isConnected)
		{
			PopupManager.show<PopupNoInternet>(UIShowSource.PopupManager);
			return;
		}

		start_coroutine(web_redirect_timeout_coroutine(), ref s_coroutine_incent_redirect);
		wait_to_call(on_success, TIMER_POLL_RATE);

		if (on_incent_redirect_event != null)
		{
			on_incent_redirect_event(s_pending_incent_type);
		}
	}

	private static void queue_banner_ad_refresh()
	{
		wait_to_call(refresh_banner_ads, ref s_coroutine_banner_ad, UI_REFRESH_RATE, true);
	}

	private static void show_admin_tools()
	{
		if (!DebugManager.IsDebugBuild)
		{
			return;
		}

		if (!UIManager.Data.m_error_display.activeSelf && ErrorManager.HasErrors)
		{
			debug_display_error(ErrorManager.peek());
		}

	}

	private static void show_loading_text()
	{
		if (UIManager.Data.m_loading_display.activeSelf)
		{
			return;
		}

		PopupManager.dismiss_all();
		FlyoffManager.toggle_all_depths(false);
		NGUITools.SetActive(UIManager.Data.m_loading_display, true);
		UIHelper.set_value(UIManager.Data.m_loading_label, StringDefinitions.get_loading_screen_string());


		if (is_active<HUDBottom>())
		{
			HUDBottom.dismiss();
		}
		if (is_active<HUDTop>())
		{
			HUDTop.dismiss();
		}
		if (is_active<Toaster>())
		{
			Toaster.dismiss();
		}
	}

	private static void show_offer_wall()
	{
		if (IncentRequestor == null)
		{
			return;
		}

		PopupOfferWallRewards.Pending = s_pending_incent_type;
		string offer_wall_provider_prefix = s_pending_incent_type == IncentType.IronSource ? PREFIX_IRON_SOURCE : PREFIX_TAPJOY;

		s_offer_wall_placement = offer_wall_provider_prefix + IncentRequestor.ClassName;

		if (GameplayAutomation.IsActive)
		{
			wait_to_call(delegate () { }, 2f);
			return;
		}

		if (Application.isEditor)
		{
			string title = (s_pending_incent_type == IncentType.IronSource) ? "Crate Key Offer Wall" : "Currency Premium Offer Wall";
			PopupManager.show<PopupConfirmation>(title, "Did you complete\nan offer?", UIShowSource.PopupManager);
		}
		else
		{
			AdSystem.show_incentivized(s_offer_wall_placement);
		}
	}

	private static void show_video_provider()
	{
		if (IncentRequestor == null)
		{
			return;
		}

		s_video_time_start = Time.realtimeSinceStartup;
		s_video_placement = PREFIX_VIDEO + UIManager.IncentRequestor.ClassName;

		if (IncentRequestor is PopupReward)
		{
			PopupReward popup = IncentRequestor as PopupReward;
			if (popup.RewardSouce == RewardSource.Festival || popup.RewardSouce == RewardSource.DailyGift || popup.RewardSouce == RewardSource.Quest)
			{
				s_video_placement = string.Format("{0}_{1}", s_video_placement, EnumCache.REWARD_SOURCE[popup.RewardSouce]);
			}
		}

		if (IncentRequestor is PopupNotEnoughCurrencyPremium)
		{
			s_video_placement = string.Format("{0}_{1}", s_video_placement, EnumCache.POPUP_NOT_ENOUGH_CURRENCY_PREMIUM_VARIANT[PopupNotEnoughCurrencyPremium.CurrentVariant]);
		}

		if (IncentRequestor is ScreenQuests)
		{
			if (ScreenQuests.IsPendingAccelerateRefresh)
			{
				s_video_placement = string.Format("{0}_Refresh", s_video_placement);
			}
			else if (ScreenQuests.IsPendingAccelerateReward)
			{
				s_video_placement = string.Format("{0}_Reward", s_video_placement);
			}
		}

		if (GameplayAutomation.IsActive)
		{
			wait_to_call(delegate () { }, 2f);
			return;
		}

		if (Application.isEditor)
		{
			PopupManager.show<PopupConfirmation>("Video Ad", "Did you watch\nthe video ad?", UIShowSource.PopupManager);
		}
		else
		{
			AdSystem.show_incentivized(s_video_placement);
		}
	}

	private static void stop_incent_timeout(bool dismiss_ux = true)
	{
		if (dismiss_ux)
		{
			web_redirect_ux_dismiss();
		}
		stop_coroutine(ref s_coroutine_incent_redirect);

		s_pending_incent_type = IncentType.Invalid;
		s_video_time_start = 1e308;
		PopupOfferWallRewards.Pending = IncentType.Invalid;
		PopupVideoNotReady.IsPending = false;
	}

	private static void toggle_faded_background(bool visible, FadedBackgroundType faded_background_type, bool is_instant)
	{
		UIManager.Data.m_panel_fade_background_2D.depth = get_faded_target_depth();

		bool is_3D = (faded_background_type == FadedBackgroundType.World);

		if (visible && get_faded_request_count(is_3D) != 1)
		{
			return;
		}
		else if (!visible && get_faded_request_count(is_3D) != 0)
		{
			return;
		}

		// Dismiss / Reset inactive tween for color consistency:
		if (!is_3D && get_faded_request_count(is_3D) > 0)
		{
			play_faded_background_tweens(!visible, true, is_instant);
		}

		play_faded_background_tweens(visible, is_3D, is_instant);
	}

	private static void web_redirect_ux_dismiss()
	{
		disable_faded_background<PopupManager>(FadedBackgroundType.Popup);
		NGUITools.SetActive(UIManager.Data.m_loading_spinner, false);
		SoundManager.restore_audio();
	}

	private static void web_redirect_ux_show()
	{
		SoundManager.suspend_audio();
		enable_faded_background<PopupManager>(FadedBackgroundType.Popup);
		NGUITools.SetActive(UIManager.Data.m_loading_spinner, true);
	}

	[System.Diagnostics.Conditional("UNITY_EDITOR"), System.Diagnostics.Conditional("DEBUG")]
	private static void debug_resolve_incent_type_completed(IncentType incent_type)
	{
		if (IncentRequestor == null)
		{
			return;
		}

		if (incent_type == IncentType.Tapjoy)
		{
			RewardInfo info = new RewardInfo("Tapjoy", "offer_wall", null, true);
			on_incentivized_reward_granted_listener(ref info);

			PlayerResourceDelta delta = new PlayerResourceDelta(PlayerResourceType.CurrencyPremium, 1d);
			IncentivizeManager.add_offer_wall_points(delta, PlayerResourceSource.Debug);
		}
		else if (incent_type == IncentType.IronSource)
		{
			RewardInfo info = new RewardInfo("IronSource", "iron_source_offer_wall", null, true);
			on_incentivized_reward_granted_listener(ref info);

			PlayerResourceDelta delta = new PlayerResourceDelta(PlayerResourceType.CrateKey, 1d);
			IncentivizeManager.add_offer_wall_points(delta, PlayerResourceSource.Debug);
		}
		else if (incent_type == IncentType.VideoProvider)
		{
			RewardInfo info = new RewardInfo("RandomVideoProvider", s_video_placement);
			on_incentivized_reward_granted_listener(ref info);
		}

		PopupManager.queue_pending_popups();
	}

	[System.Diagnostics.Conditional("UNITY_EDITOR"), System.Diagnostics.Conditional("DEBUG")]
	private static void debug_resolve_incent_type_failed(IncentType incent_type)
	{
		if (IncentRequestor == null)
		{
			return;
		}

		if (incent_type == IncentType.Tapjoy)
		{
			RewardInfo info = new RewardInfo("Tapjoy", "offer_wall", null, true, 0, "debug user decline");
			on_incentivized_reward_failed_listener(ref info);
		}
		else if (incent_type == IncentType.IronSource)
		{
			RewardInfo info = new RewardInfo("IronSource", "iron_source_offer_wall", null, true, 0, "debug user decline");
			on_incentivized_reward_failed_listener(ref info);
		}
		else if (incent_type == IncentType.VideoProvider)
		{
			RewardInfo info = new RewardInfo("RandomVideoProvider", s_video_placement, null, false, 0, "debug user decline");
			on_incentivized_reward_failed_listener(ref info);
		}

		PopupManager.queue_pending_popups();
	}

	private static IEnumerator scroll_to_beginning_coroutine()
	{
		ScreenMap screen = ScreenManager.get<ScreenMap>();
		IsWaitingForMap = true;
		HUDTop.disable_input(screen);
		HUDBottom.dismiss();
		Toaster.dismiss();
		screen.disable_input(screen);
		screen.shrink_widgets_on_sockets();
		screen.scroll_to_socket(KingdomManager.ActiveLineageKingdomFirst, () => { IsWaitingForMap = false; });
		do
		{
			yield return WAIT_FOR_UI_REFRESH;
		} while (IsWaitingForMap);
		do
		{
			yield return WAIT_FOR_UI_REFRESH;
		} while (PlayerManager.IsPrestigeOccurring);
		HUDTop.enable_input(screen);
		HUDBottom.show();
		Toaster.show();
		screen.enable_input(screen);
		s_coroutine_scroll_to_beginning = null;
	}

	private static IEnumerator web_redirect_timeout_coroutine()
	{
		web_redirect_ux_show();

		float timeout = WEB_REDIRECT_TIMEOUT;
		while (timeout > 0f && IncentRequestor != null)
		{
			yield return null;
			timeout -= Time.deltaTime;
		}

		if (IncentRequestor != null && s_pending_incent_type == IncentType.VideoProvider)
		{
			s_pending_incent_type = IncentType.Invalid;
			PopupVideoNotReady.IsPending = true;
		}

		web_redirect_ux_dismiss();

		if (PopupManager.is_any_active(false))
		{
			yield break;
		}
		PopupManager.queue_pending_popups();
	}

	private static void on_android_back_button_listener()
	{
		if (Data.m_loading_display.activeSelf || ScreenManager.IsInstantiating)
		{
			return;
		}

		SoundManager.play_sound(SoundType.ButtonDismiss00);
		navigate_backwards();
	}

	private static void on_android_menu_button_listener()
	{
		if (Data.m_loading_display.activeSelf || ScreenManager.IsInstantiating)
		{
			return;
		}

		if (HUDTop.IsInputDisabled || PopupManager.is_any_active(false) ||
			TutorialManager.is_any_active() || !ScreenManager.is_active<ScreenMap>())
		{
			return;
		}

		SoundManager.play_sound(SoundType.ButtonDismiss00);
		ScreenManager.show<ScreenSettings>(UIShowSource.AndroidButtonMenu);
	}

	private static void editor_on_popup_confirmation_confirm_listener(string title, string message)
	{
		if (title == "Currency Premium Offer Wall" && message == "Did you complete\nan offer?")
		{
#if UNITY_EDITOR
			PopupManager.dismiss_all();
			RewardInfo info = new RewardInfo("Tapjoy", "offer_wall", string.Empty, true);
			on_incentivized_reward_granted_listener(ref info);

			PlayerResourceDelta delta = new PlayerResourceDelta(PlayerResourceType.CurrencyPremium, 100d);
			IncentivizeManager.add_offer_wall_points(delta, PlayerResourceSource.Debug);

			PopupManager.queue_pending_popups();
#endif
		}
		else if (title == "Crate Key Offer Wall" && message == "Did you complete\nan offer?")
		{
#if UNITY_EDITOR
			PopupManager.dismiss_all();
			RewardInfo info = new RewardInfo("IronSource", "iron_source_offer_wall", string.Empty, true);
			on_incentivized_reward_granted_listener(ref info);

			PlayerResourceDelta delta = new PlayerResourceDelta(PlayerResourceType.CrateKey, 1d);
			IncentivizeManager.add_offer_wall_points(delta, PlayerResourceSource.Debug);

			PopupManager.queue_pending_popups();
#endif
		}
		else if (title == "Video Ad" && message == "Did you watch\nthe video ad?")
		{
#if UNITY_EDITOR
			PopupManager.dismiss_all();
			RewardInfo info = new RewardInfo("RandomVideoProvider", s_video_placement);
			on_incentivized_reward_granted_listener(ref info);
			PopupManager.queue_pending_popups();
#endif
		}
	}

	private static void editor_on_popup_confirmation_decline_listener(string title, string message)
	{
		if (title == "Currency Premium Offer Wall" && message == "Did you complete\nan offer?")
		{
#if UNITY_EDITOR
			PopupManager.dismiss_all();
			RewardInfo info = new RewardInfo("Tapjoy", "offer_wall", string.Empty, true, 0, "debug user decline");
			on_incentivized_reward_failed_listener(ref info);
			PopupManager.queue_pending_popups();
#endif
		}
		else if (title == "Crate Key Offer Wall" && message == "Did you complete\nan offer?")
		{
#if UNITY_EDITOR
			PopupManager.dismiss_all();
			RewardInfo info = new RewardInfo("IronSource", "iron_source_offer_wall", string.Empty, true, 0, "debug user decline");
			on_incentivized_reward_failed_listener(ref info);
			PopupManager.queue_pending_popups();
#endif
		}
		else if (title == "Video Ad" && message == "Did you watch\nthe video ad?")
		{
#if UNITY_EDITOR
			PopupManager.dismiss_all();
			RewardInfo info = new RewardInfo("RandomVideoProvider", s_video_placement, string.Empty, false, 0, "debug user decline");
			on_incentivized_reward_failed_listener(ref info);
			PopupManager.queue_pending_popups();
#endif
		}
	}

	private static void on_error_enqueue_listener(ErrorManager.Error error)
	{
		if (!Application.isPlaying)
		{
			return;
		}

		if (UnitTestManager.IsSuiteRunning)
		{
			ErrorManager.dismiss();
			return;
		}

		debug_display_error(ErrorManager.peek());
	}

	private static void on_festival_state_changed_listener()
	{
		localize_managers();
	}

	private static void on_game_unpause_listener()
	{
		queue_banner_ad_refresh();

		if (IncentRequestor == null)
		{
			return;
		}

		if (s_pending_incent_type != IncentType.VideoProvider)
		{
			return;
		}

		// Do a quick + dirty assumption that the game is coming out of pause
		// from a video. If we don't hear anything back, award the provider's reward.
		if (Time.realtimeSinceStartup - s_video_time_start < (double)WEB_REDIRECT_TIMEOUT - UI_REFRESH_RATE)
		{
			return;
		}

		if (IncentRequestor == null)
		{
			s_has_fallback_video_reward = false;
			return;
		}

		if (s_has_fallback_video_reward)
		{
			return;
		}

		stop_incent_timeout(dismiss_ux: false);
		s_has_fallback_video_reward = true;
		wait_to_call(create_video_reward, 2f);
	}

	private static void on_incentivized_reward_granted_listener(ref RewardInfo info)
	{
		if (info.m_reward_amount <= 0 && !s_has_fallback_video_reward)
		{
			RewardInfo info_zero = new RewardInfo(info.m_provider_name, info.m_placement_alias, info.m_placement_id, info.m_is_offerwall, 0, "Reward was 0");
			on_incentivized_reward_failed_listener(ref info_zero);
			return;
		}

		int reward_owed = info.m_reward_amount;
		inform_incent_redirect_requester(reward_owed);
		PopupManager.queue_pending_popups();
	}

	private static void on_incentivized_display_failed_listener(string placement_alias, string placement_id)
	{
		if (inform_incent_redirect_requester())
		{
			return;
		}
		if (s_pending_incent_type == IncentType.VideoProvider)
		{
			s_pending_incent_type = IncentType.Invalid;
			PopupVideoNotReady.IsPending = true;
		}
		PopupManager.queue_pending_popups();
	}

	private static void on_incentivized_dismissed_listener(string placement_alias, string placement_id)
	{
		stop_incent_timeout();
	}

	private static void on_incentivized_reward_failed_listener(ref RewardInfo info)
	{
		if (inform_incent_redirect_requester())
		{
			return;
		}
		if (s_pending_incent_type == IncentType.VideoProvider)
		{
			s_pending_incent_type = IncentType.Invalid;
			PopupVideoNotReady.IsPending = true;
		}
		PopupManager.queue_pending_popups();
	}

	private static void on_lineage_changed_listener(LineageType previous_lineage_type, LineageType new_lineage_type)
	{
		localize_managers();
	}

	private static void on_load_map_start_listener()
	{
		show_loading_text();
	}

	private static void on_load_map_complete_listener()
	{
		dismiss_loading_text();
	}

	private static void on_player_level_changed_listener()
	{
		if (!HUDBottom.IsShowing && ScreenManager.is_active<ScreenMap>())
		{
			HUDBottom.show();
		}
	}

	private static void on_popup_dismiss_listener(PopupBase popup)
	{
		queue_banner_ad_refresh();
	}

	private static void on_popup_show_listener(PopupBase popup)
	{
		refresh_banner_ads();
	}

	private static void on_product_purchased_listener(ProductBase product, ProductSource source)
	{
		if (product is ProductIAP)
		{
			refresh_banner_ads();
			refresh_camera_position();
		}
	}

	private static void on_purchase_failed_listener(string offer_id)
	{
		// Remove the failed item's Offer ID.
		s_pending_product_iap.RemoveAll(x => x.OfferID == offer_id);
	}

	private static void on_purchase_initiated_listener(string offer_id)
	{
		if (s_pending_product_iap_ui != null)
		{
			s_pending_product_iap_ui.disable_input(s_pending_product_iap_ui);
			web_redirect_ux_show();
			wait_to_call(enable_input_pending_iap_ui, ref s_coroutine_iap_timeout, WEB_REDIRECT_TIMEOUT);
		}
	}

	private static void on_purchase_successful_listener(IAPOffer offer)
	{
		UIBase ui = s_pending_product_iap_ui;

		enable_input_pending_iap_ui();

		if (offer == null)
		{
			return;
		}

		ProductMetaData meta_data = s_pending_product_iap.Find(x => x.OfferID == offer.OfferID);
		if (meta_data == null)
		{
			meta_data = new ProductMetaData(ProductManager.get_product(offer));
		}

		// If there are any other instances of the same offer_id, remove all.
		s_pending_product_iap.RemoveAll(x => x.OfferID == offer.OfferID);

		// If we only have an empty Offer ID, we did not find any valid ID
		if (String.IsNullOrEmpty(meta_data.OfferID))
		{
			return;
		}

		if (ui != null)
		{
			if (meta_data.Product is ProductIAPSubscription &&
				ui is PopupCurrencyPremiumSubscriptionCollect)
			{
				return;
			}

			// PopupDimEffect.on_purchase_successful_listener() seems to reset the state without dismissing.
			if (ui is PopupBase)
			{
				ui.dismiss();
			}
		}

		if (meta_data.Product is ProductIAPSubscription)
		{
			PopupManager.show<PopupCurrencyPremiumSubscriptionCollect>(meta_data.UIShowSource);
		}
		else if (meta_data.Product is ProductIAPCurrencyPremium)
		{
			PopupManager.show<PopupPurchaseSuccessful>(meta_data.Product as ProductIAPCurrencyPremium, meta_data.Amount, meta_data.UIShowSource);
		}
	}

	private static void on_screen_dismiss_listener(ScreenBase screen)
	{
		if (!ScreenManager.is_any_active())
		{
			FlyoffManager.toggle_depth(FlyoffDepth.World, true);
		}
		queue_banner_ad_refresh();
	}

	private static void on_screen_show_listener(ScreenBase screen)
	{
		if (screen is ScreenMenu)
		{
			if (is_active<HUDBottom>())
			{
				HUDBottom.dismiss();
			}
			HUDTop.show();
		}
		else
		{
			if (ScreenManager.is_active<ScreenMap>())
			{
				HUDBottom.show();
			}
			HUDTop.show();
		}

		refresh_banner_ads();
	}

	private static void on_touch_listener(GameObject game_object, bool is_pressed)
	{
		if (!is_pressed)
		{
			Vector3 world_point = Camera2D.ScreenToWorldPoint(UICamera.lastEventPosition);
			VisualEffectsManager.spawn_visual_effect(VisualEffectType.TapInterface, world_point);
		}
	}

	private static void on_tournament_assign_league_listener()
	{
		cache_localization();
	}

	private static void on_tournament_enroll_listener()
	{
		cache_localization();
	}

	private static void on_tournament_state_changed_listener()
	{
		cache_localization();
	}

	private static void on_tutorial_dismiss_listener(TutorialBase tutorial)
	{
		queue_banner_ad_refresh();
	}

	private static void on_tutorial_show_listener(TutorialBase tutorial)
	{
		refresh_banner_ads();
	}

	private static void on_unavailable_button_listener()
	{
		if (UIButton.current == null)
		{
			return;
		}

		UIBase ui = NGUITools.FindInParents<UIBase>(UIButton.current.transform);
		if (ui != null)
		{
			ui.validate_disable_input_requests();
		}

		SoundManager.play_sound(SoundType.ButtonUnavailable);
	}

	private static void on_video_event_state_changed_listener()
	{
		cache_localization();
	}

	private void OnLocalize()
	{
		if (!s_is_language_loaded)
		{
			return;
		}

		StringDefinitions.setup();
		show_loading_text();
		localize_managers();
		wait_to_call(dismiss_loading_text, 1f);

	}

	protected override void Awake()
	{
		base.Awake();

		NGUITools.SetActive(m_loading_display, true);
		UIHelper.set_value(m_loading_label, StringDefinitions.get_loading_screen_string());
	}
}
