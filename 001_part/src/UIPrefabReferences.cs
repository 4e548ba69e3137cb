/*
 * Maps UI component types to the prefab resources that carry them, so callers can create a popup,
 * screen, widget, flyoff or tutorial step by naming its C# type instead of a resource path. Each
 * serialized ResourceID field is filled in the Inspector and paired with one component type in
 * build_dictionary. Awake runs build_dictionary after the base class Awake, and the result is
 * stored in two static dictionaries that the whole program shares. The static instantiate
 * overloads look a type up, load its prefab through ResourceManager and return that type's
 * component from a new copy. get_name, get_resource_id and register_tutorials read the same
 * tables, so none of the static members may be called before build_dictionary has run.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Reflection;

/// <summary>
/// The instance only carries the Inspector-assigned ResourceID fields; every lookup goes through
/// static members. Whichever instance last ran build_dictionary, from Awake or editor_validate,
/// therefore decides what every caller sees, because each run replaces both static tables as a
/// whole.
/// </summary>
public class UIPrefabReferences : MonoBehaviourSingletonTycoon<UIPrefabReferences> {

    #region SerializeFields

	/// <summary>
	/// Registered under the DebugMenu type as the last entry in build_dictionary. Like every field
	/// in this region, it is read only when build_dictionary runs, so changing it on a live
	/// instance does not affect lookups until the tables are rebuilt.
	/// </summary>
	[SerializeField] private ResourceID m_debug_menu;
	/// <summary>
	/// Building text flyoffs have a separate prefab for each variant type, and each field is paired
	/// with the type of the matching name in build_dictionary. Callers pick a variant by passing
	/// its type to instantiate&lt;T&gt;, not through a flag, so a new variant needs a new field, a
	/// new type and a new mapping line.
	/// </summary>
	[SerializeField] private ResourceID m_flyoff_building_text;
	[SerializeField] private ResourceID m_flyoff_building_text_advisor;
	[SerializeField] private ResourceID m_flyoff_building_text_critical_hit;
	[SerializeField] private ResourceID m_flyoff_building_text_critical_hit_advisor;
	[SerializeField] private ResourceID m_flyoff_building_text_critical_hit_lucky_event;
	[SerializeField] private ResourceID m_flyoff_building_text_critical_hit_midas_tap;
	[SerializeField] private ResourceID m_flyoff_building_text_critical_hit_midas_tap_advisor;
	[SerializeField] private ResourceID m_flyoff_building_text_lucky_event;
	[SerializeField] private ResourceID m_flyoff_building_text_midas_tap;
	[SerializeField] private ResourceID m_flyoff_building_text_midas_tap_advisor;
	[SerializeField] private ResourceID m_flyoff_building_text_traded;
	[SerializeField] private ResourceID m_flyoff_crate_key;
	/// <summary>
	/// The numbered suffixes (_00, _01, _02) are distinct types with distinct prefabs. For example,
	/// instantiate&lt;FlyoffCurrencySoftA00&gt;() and instantiate&lt;FlyoffCurrencySoftA01&gt;()
	/// load different resources, and neither falls back to the other when its own entry is missing.
	/// </summary>
	[SerializeField] private ResourceID m_flyoff_currency_festival;
	[SerializeField] private ResourceID m_flyoff_currency_gold_empire;
	[SerializeField] private ResourceID m_flyoff_currency_premium_00;
	[SerializeField] private ResourceID m_flyoff_currency_premium_01;
	[SerializeField] private ResourceID m_flyoff_currency_prestige_a_00;
	[SerializeField] private ResourceID m_flyoff_currency_prestige_a_01;
	[SerializeField] private ResourceID m_flyoff_currency_prestige_b_00;
	[SerializeField] private ResourceID m_flyoff_currency_prestige_b_01;
	[SerializeField] private ResourceID m_flyoff_currency_prestige_c_00;
	[SerializeField] private ResourceID m_flyoff_currency_prestige_c_01;
	[SerializeField] private ResourceID m_flyoff_currency_soft_a_00;
	[SerializeField] private ResourceID m_flyoff_currency_soft_a_01;
	[SerializeField] private ResourceID m_flyoff_currency_soft_a_02;
	[SerializeField] private ResourceID m_flyoff_currency_soft_b_00;
	[SerializeField] private ResourceID m_flyoff_currency_soft_b_01;
	[SerializeField] private ResourceID m_flyoff_currency_soft_b_02;
	[SerializeField] private ResourceID m_flyoff_currency_soft_c_00;
	[SerializeField] private ResourceID m_flyoff_currency_soft_c_01;
	[SerializeField] private ResourceID m_flyoff_currency_soft_c_02;
	[SerializeField] private ResourceID m_flyoff_income_multiplier_a;
	[SerializeField] private ResourceID m_flyoff_income_multiplier_b;
	[SerializeField] private ResourceID m_flyoff_income_multiplier_c;
	[SerializeField] private ResourceID m_flyoff_lucky_event;
	[SerializeField] private ResourceID m_flyoff_midas_tap_a;
	[SerializeField] private ResourceID m_flyoff_midas_tap_b;
	[SerializeField] private ResourceID m_flyoff_midas_tap_c;
	[SerializeField] private ResourceID m_flyoff_quest_point;
	[SerializeField] private ResourceID m_flyoff_token_fortune_wheel;
	[SerializeField] private ResourceID m_flyoff_token_gacha_bronze;
	[SerializeField] private ResourceID m_flyoff_token_gacha_silver;
	[SerializeField] private ResourceID m_flyoff_token_gacha_gold;
	[SerializeField] private ResourceID m_flyoff_token_prestige;
	[SerializeField] private ResourceID m_flyoff_token_product_currency_soft;
	[SerializeField] private ResourceID m_flyoff_token_profit_boost;
	[SerializeField] private ResourceID m_flyoff_token_quest;
	[SerializeField] private ResourceID m_flyoff_token_quest_refresh;
	[SerializeField] private ResourceID m_flyoff_vip;
	[SerializeField] private ResourceID m_flyoff_vip_time;
	
	/// <summary>
	/// Map flyoffs are keyed by their own FlyoffMap types, separate from the flyoffs above. A
	/// request for FlyoffMapCurrencySoft never resolves to any of the FlyoffCurrencySoft prefabs,
	/// because lookups match the exact type.
	/// </summary>
	[SerializeField] private ResourceID m_flyoff_map_crate_key;
	[SerializeField] private ResourceID m_flyoff_map_currency_festival;
	[SerializeField] private ResourceID m_flyoff_map_currency_gold_empire;
	[SerializeField] private ResourceID m_flyoff_map_currency_premium;
	[SerializeField] private ResourceID m_flyoff_map_currency_soft;
	[SerializeField] private ResourceID m_flyoff_map_lucky_event;
	[SerializeField] private ResourceID m_flyoff_map_text_down;
	[SerializeField] private ResourceID m_flyoff_map_text_up;
	[SerializeField] private ResourceID m_flyoff_map_text_up_lucky_event;
	
	/// <summary>
	/// Generic upward text flyoffs. These are mapped to FlyoffTextUp, FlyoffTextUpRed and
	/// FlyoffTextUpPlayerResource, each a separate type and prefab.
	/// </summary>
	[SerializeField] private ResourceID m_flyoff_text_up;
	[SerializeField] private ResourceID m_flyoff_text_up_red;
	[SerializeField] private ResourceID m_flyoff_text_up_player_resource;
	
	/// <summary>
	/// The two HUD prefabs can be reached through instantiate&lt;HUDTop&gt;() and
	/// instantiate&lt;HUDBottom&gt;() like any other entry, once the tables exist.
	/// </summary>
	[SerializeField] private ResourceID m_hud_bottom;
	[SerializeField] private ResourceID m_hud_top;
	
	/// <summary>
	/// Popup prefabs. The order of declaration here does not matter, because only the explicit
	/// pairing in build_dictionary links a field to a type. A field that is declared but never
	/// added there cannot be looked up at all.
	/// </summary>
	[SerializeField] private ResourceID m_popup_advisor_festival;
	[SerializeField] private ResourceID m_popup_advisor_gacha;
	[SerializeField] private ResourceID m_popup_advisor_gacha_sale;
	[SerializeField] private ResourceID m_popup_advisor_info;
	[SerializeField] private ResourceID m_popup_advisor_product_available;
	[SerializeField] private ResourceID m_popup_advisor_product_kingdom;
	[SerializeField] private ResourceID m_popup_advisor_product_lucky_event;
	[SerializeField] private ResourceID m_popup_advisor_reveal;
	[SerializeField] private ResourceID m_popup_advisor_tournament;
	[SerializeField] private ResourceID m_popup_asset_bundle;
	[SerializeField] private ResourceID m_popup_cloud_patch;
	[SerializeField] private ResourceID m_popup_cloud_save_confirmation;
	[SerializeField] private ResourceID m_popup_cloud_save_restore;
	[SerializeField] private ResourceID m_popup_cloud_save_restore_complete;
	[SerializeField] private ResourceID m_popup_cloud_save_restore_confirmation;
	[SerializeField] private ResourceID m_popup_confirmation;
	[SerializeField] private ResourceID m_popup_confirmation_premium;
	[SerializeField] private ResourceID m_popup_crate_key;
	[SerializeField] private ResourceID m_popup_currency_gold_empire;
	[SerializeField] private ResourceID m_popup_currency_gold_empire_offer;
	[SerializeField] private ResourceID m_popup_currency_premium_refund;
	[SerializeField] private ResourceID m_popup_currency_premium_sale;
	[SerializeField] private ResourceID m_popup_currency_premium_subscription_collect;
	[SerializeField] private ResourceID m_popup_currency_premium_subscription_offer;
	[SerializeField] private ResourceID m_popup_daily_gift;
	[SerializeField] private ResourceID m_popup_reward;
	[SerializeField] private ResourceID m_popup_facebook_connected;
	[SerializeField] private ResourceID m_popup_facebook_connecting;
	[SerializeField] private ResourceID m_popup_facebook_disconnected;
	[SerializeField] private ResourceID m_popup_facebook_info;
	[SerializeField] private ResourceID m_popup_facebook_info_cloud_save;	
	[SerializeField] private ResourceID m_popup_facebook_limit_reached;
	[SerializeField] private ResourceID m_popup_facebook_no_requests;		
	[SerializeField] private ResourceID m_popup_fast_travel;
	[SerializeField] private ResourceID m_popup_festival_crates;
	[SerializeField] private ResourceID m_popup_festival_state;
	[SerializeField] private ResourceID m_popup_festival_video;
	[SerializeField] private ResourceID m_popup_gold_empire_palette_reveal;
	[SerializeField] private ResourceID m_popup_gold_empire_palette_select;
	[SerializeField] private ResourceID m_popup_generic_message;
	[SerializeField] private ResourceID m_popup_game_social;
	[SerializeField] private ResourceID m_popup_google_play_sign_out;
	[SerializeField] private ResourceID m_popup_interstitial_flash_deal;
	[SerializeField] private ResourceID m_popup_interstitial_gacha;
	[SerializeField] private ResourceID m_popup_interstitial_iron_source;
	[SerializeField] private ResourceID m_popup_interstitial_sale;
	[SerializeField] private ResourceID m_popup_interstitial_tapjoy;
	[SerializeField] private ResourceID m_popup_interstitial_token_gacha;
	[SerializeField] private ResourceID m_popup_interstitial_token_gacha_gold;
	[SerializeField] private ResourceID m_popup_interstitial_video;
	[SerializeField] private ResourceID m_popup_lucky_event;
	[SerializeField] private ResourceID m_popup_midas_tap;
	[SerializeField] private ResourceID m_popup_new_content;
	[SerializeField] private ResourceID m_popup_no_internet;
	[SerializeField] private ResourceID m_popup_not_enough_currency_premium;
	[SerializeField] private ResourceID m_popup_not_enough_currency_soft;
	[SerializeField] private ResourceID m_popup_not_enough_crate_key;
	[SerializeField] private ResourceID m_popup_notification_reward_currency_premium;
	[SerializeField] private ResourceID m_popup_notifications_declined;
	[SerializeField] private ResourceID m_popup_notifications_enabled;
	[SerializeField] private ResourceID m_popup_notifications_reminder;
	[SerializeField] private ResourceID m_popup_offline_income;
	[SerializeField] private ResourceID m_popup_offer_wall_rewards;
	[SerializeField] private ResourceID m_popup_prestige_confirmation;
	[SerializeField] private ResourceID m_popup_prestige_warning;
	[SerializeField] private ResourceID m_popup_product_coupon;
	[SerializeField] private ResourceID m_popup_profit_boost;
	[SerializeField] private ResourceID m_popup_profit_boost_product;
	[SerializeField] private ResourceID m_popup_profit_boost_upgrades;
	[SerializeField] private ResourceID m_popup_purchase_failed;
	[SerializeField] private ResourceID m_popup_purchase_successful;
	[SerializeField] private ResourceID m_popup_quit_game;
	[SerializeField] private ResourceID m_popup_rate_us;
	[SerializeField] private ResourceID m_popup_rebuild;
	[SerializeField] private ResourceID m_popup_remove_ads;
	[SerializeField] private ResourceID m_popup_reward_vault;
	[SerializeField] private ResourceID m_popup_starter_pack;
	[SerializeField] private ResourceID m_popup_tap_multiplier;
	[SerializeField] private ResourceID m_popup_tournament_login;
	[SerializeField] private ResourceID m_popup_tournament_prestige;
	[SerializeField] private ResourceID m_popup_tournament_state;
	[SerializeField] private ResourceID m_popup_tournament_user_name;
	[SerializeField] private ResourceID m_popup_version_update;
	[SerializeField] private ResourceID m_popup_video_event_state;
	[SerializeField] private ResourceID m_popup_video_incent;
	[SerializeField] private ResourceID m_popup_video_not_ready;
	[SerializeField] private ResourceID m_popup_video_vip;
	
	/// <summary>
	/// Full-screen prefabs, each keyed by its Screen type. They are instantiated the same way as
	/// popups, and neither path treats them specially.
	/// </summary>
	[SerializeField] private ResourceID m_screen_achievements;
	[SerializeField] private ResourceID m_screen_advisor_collection;
	[SerializeField] private ResourceID m_screen_advisor_gacha_spin;
	[SerializeField] private ResourceID m_screen_advisor_selection;
	[SerializeField] private ResourceID m_screen_cloud_patch;
	[SerializeField] private ResourceID m_screen_facebook_inbox;
	[SerializeField] private ResourceID m_screen_facebook_request;
	[SerializeField] private ResourceID m_screen_festival_launcher;
	[SerializeField] private ResourceID m_screen_festival_objectives;
	[SerializeField] private ResourceID m_screen_fortune_wheel;
	[SerializeField] private ResourceID m_screen_gold_empire;
	[SerializeField] private ResourceID m_screen_map;
	[SerializeField] private ResourceID m_screen_menu;
	[SerializeField] private ResourceID m_screen_prestige;
	[SerializeField] private ResourceID m_screen_quests;
	[SerializeField] private ResourceID m_screen_reward_crates;
	[SerializeField] private ResourceID m_screen_send_feedback;
	[SerializeField] private ResourceID m_screen_settings;
	[SerializeField] private ResourceID m_screen_shop;
	[SerializeField] private ResourceID m_screen_stats;
	[SerializeField] private ResourceID m_screen_tournament_launcher;
	[SerializeField] private ResourceID m_screen_tournament_leaderboard;
	[SerializeField] private ResourceID m_screen_tournament_rewards;
	[SerializeField] private ResourceID m_screen_vip;
	
	[SerializeField] private ResourceID m_toaster;
	
	/// <summary>
	/// Tutorial step prefabs. Besides being instantiable like any other entry, each of their types
	/// that derives from TutorialBase is visited by register_tutorials, which calls its public
	/// register method if the type has one.
	/// </summary>
	[SerializeField] private ResourceID m_tutorial_advisor_gacha_00;
	[SerializeField] private ResourceID m_tutorial_advisor_gacha_01;
	[SerializeField] private ResourceID m_tutorial_advisor_duplicate_00;
	[SerializeField] private ResourceID m_tutorial_advisor_duplicate_01;
	[SerializeField] private ResourceID m_tutorial_advisor_duplicate_02;
	[SerializeField] private ResourceID m_tutorial_advisor_preset_00;
	[SerializeField] private ResourceID m_tutorial_advisor_preset_01;
	[SerializeField] private ResourceID m_tutorial_advisor_preset_02;
	[SerializeField] private ResourceID m_tutorial_advisor_selection_00;
	[SerializeField] private ResourceID m_tutorial_advisor_selection_01;
	[SerializeField] private ResourceID m_tutorial_advisor_selection_02;
	[SerializeField] private ResourceID m_tutorial_great_job;
	[SerializeField] private ResourceID m_tutorial_fast_travel_00;
	[SerializeField] private ResourceID m_tutorial_fast_travel_01;
	[SerializeField] private ResourceID m_tutorial_fast_travel_02;
	[SerializeField] private ResourceID m_tutorial_festival_00;
	[SerializeField] private ResourceID m_tutorial_festival_01;
	[SerializeField] private ResourceID m_tutorial_festival_02;
	[SerializeField] private ResourceID m_tutorial_festival_03;
	[SerializeField] private ResourceID m_tutorial_festival_04;
	[SerializeField] private ResourceID m_tutorial_festival_05;
	[SerializeField] private ResourceID m_tutorial_fortune_wheel_00;
	[SerializeField] private ResourceID m_tutorial_fortune_wheel_01;
	[SerializeField] private ResourceID m_tutorial_fortune_wheel_02;
	[SerializeField] private ResourceID m_tutorial_franchise_00;
	[SerializeField] private ResourceID m_tutorial_franchise_01;
	[SerializeField] private ResourceID m_tutorial_franchise_02;
	[SerializeField] private ResourceID m_tutorial_franchise_03;
	[SerializeField] private ResourceID m_tutorial_franchise_04;
	[SerializeField] private ResourceID m_tutorial_franchise_05;
	[SerializeField] private ResourceID m_tutorial_franchise_06;
	[SerializeField] private ResourceID m_tutorial_franchise_info_00;
	[SerializeField] private ResourceID m_tutorial_franchise_info_01;
	[SerializeField] private ResourceID m_tutorial_franchise_tap_hold_00;
	[SerializeField] private ResourceID m_tutorial_gold_empire_00;
	[SerializeField] private ResourceID m_tutorial_gold_empire_01;
	[SerializeField] private ResourceID m_tutorial_gold_empire_02;
	[SerializeField] private ResourceID m_tutorial_gold_empire_03;
	[SerializeField] private ResourceID m_tutorial_gold_empire_04;
	[SerializeField] private ResourceID m_tutorial_iron_source_00;
	[SerializeField] private ResourceID m_tutorial_iron_source_01;
	[SerializeField] private ResourceID m_tutorial_lineage_00;
	[SerializeField] private ResourceID m_tutorial_lineage_01;
	[SerializeField] private ResourceID m_tutorial_lineage_02;
	[SerializeField] private ResourceID m_tutorial_lineage_03;
	[SerializeField] private ResourceID m_tutorial_lineage_04;
	[SerializeField] private ResourceID m_tutorial_lineage_c_00;
	[SerializeField] private ResourceID m_tutorial_lineage_c_01;
	[SerializeField] private ResourceID m_tutorial_lineage_c_02;
	[SerializeField] private ResourceID m_tutorial_lineage_advisor_gacha_00;
	[SerializeField] private ResourceID m_tutorial_lineage_prestige_00;
	[SerializeField] private ResourceID m_tutorial_lineage_return_00;
	[SerializeField] private ResourceID m_tutorial_lineage_return_01;
	[SerializeField] private ResourceID m_tutorial_profit_boost_00;
	[SerializeField] private ResourceID m_tutorial_profit_boost_01;
	[SerializeField] private ResourceID m_tutorial_profit_boost_02;
	[SerializeField] private ResourceID m_tutorial_house_new_00;
	[SerializeField] private ResourceID m_tutorial_house_new_01;
	[SerializeField] private ResourceID m_tutorial_house_tap_00;
	[SerializeField] private ResourceID m_tutorial_lucky_event_00;
	[SerializeField] private ResourceID m_tutorial_lucky_event_01;
	[SerializeField] private ResourceID m_tutorial_milestone_00;
	[SerializeField] private ResourceID m_tutorial_milestone_01;
	[SerializeField] private ResourceID m_tutorial_prestige_00;
	[SerializeField] private ResourceID m_tutorial_prestige_01;
	[SerializeField] private ResourceID m_tutorial_prestige_02;
	[SerializeField] private ResourceID m_tutorial_prestige_03;
	[SerializeField] private ResourceID m_tutorial_prestige_04;
	[SerializeField] private ResourceID m_tutorial_prestige_05;
	[SerializeField] private ResourceID m_tutorial_prestige_06;
	[SerializeField] private ResourceID m_tutorial_prestige_07;
	[SerializeField] private ResourceID m_tutorial_prestige_08;
	[SerializeField] private ResourceID m_tutorial_prestige_09;
	[SerializeField] private ResourceID m_tutorial_prestige_10;
	[SerializeField] private ResourceID m_tutorial_prestige_11;
	[SerializeField] private ResourceID m_tutorial_prestige_12;
	[SerializeField] private ResourceID m_tutorial_prestige_info_00;
	[SerializeField] private ResourceID m_tutorial_prestige_info_01;
	[SerializeField] private ResourceID m_tutorial_prestige_info_02;
	[SerializeField] private ResourceID m_tutorial_reward_crates_00;
	[SerializeField] private ResourceID m_tutorial_reward_crates_01;
	[SerializeField] private ResourceID m_tutorial_reward_crates_02;
	[SerializeField] private ResourceID m_tutorial_reward_crates_03;
	[SerializeField] private ResourceID m_tutorial_reward_crates_04;
	[SerializeField] private ResourceID m_tutorial_reward_crates_05;
	[SerializeField] private ResourceID m_tutorial_reward_crates_06;
	[SerializeField] private ResourceID m_tutorial_reward_crates_07;
	[SerializeField] private ResourceID m_tutorial_reward_crates_08;
	[SerializeField] private ResourceID m_tutorial_tapjoy_00;
	[SerializeField] private ResourceID m_tutorial_tapjoy_01;
	[SerializeField] private ResourceID m_tutorial_tournament_00;
	[SerializeField] private ResourceID m_tutorial_tournament_01;
	[SerializeField] private ResourceID m_tutorial_tournament_02;
	[SerializeField] private ResourceID m_tutorial_tournament_03;
	[SerializeField] private ResourceID m_tutorial_tournament_04;
	[SerializeField] private ResourceID m_tutorial_tournament_05;
	[SerializeField] private ResourceID m_tutorial_welcome_objective;
	[SerializeField] private ResourceID m_tutorial_welcome_reward;
	
	/// <summary>
	/// Map widgets, paired one to one with the WidgetMap types in build_dictionary.
	/// </summary>
	[SerializeField] private ResourceID m_widget_map_building_info;
	[SerializeField] private ResourceID m_widget_map_building_milestone;
	[SerializeField] private ResourceID m_widget_map_building_name;
	[SerializeField] private ResourceID m_widget_map_kingdom_info;
	[SerializeField] private ResourceID m_widget_map_locked;
	[SerializeField] private ResourceID m_widget_map_tap_indicator;
	
	/// <summary>
	/// Quest list entries, one prefab per entry kind. The caller chooses the kind by the type it
	/// requests, for example WidgetScrollableQuestRareGold rather than
	/// WidgetScrollableQuestRareSilver.
	/// </summary>
	[SerializeField] private ResourceID m_widget_scrollable_quest_event;
	[SerializeField] private ResourceID m_widget_scrollable_quest_festival;
	[SerializeField] private ResourceID m_widget_scrollable_quest_locked;
	[SerializeField] private ResourceID m_widget_scrollable_quest_rare_bronze;
	[SerializeField] private ResourceID m_widget_scrollable_quest_rare_silver;
	[SerializeField] private ResourceID m_widget_scrollable_quest_rare_gold;
	[SerializeField] private ResourceID m_widget_scrollable_quest_rare_platinum;
	[SerializeField] private ResourceID m_widget_scrollable_quest_refresh;
	[SerializeField] private ResourceID m_widget_scrollable_quest_standard;
	[SerializeField] private ResourceID m_widget_scrollable_quest_story;
	
	/// <summary>
	/// Shop list entries. The field m_widget_scrollable_shop_advisors is paired with the type
	/// WidgetScrollableShopAdvisor, which shows that field and type names only need to agree
	/// through the explicit mapping line.
	/// </summary>
	[SerializeField] private ResourceID m_widget_scrollable_shop;
	[SerializeField] private ResourceID m_widget_scrollable_shop_advisors;
	[SerializeField] private ResourceID m_widget_scrollable_shop_iap;
	[SerializeField] private ResourceID m_widget_scrollable_shop_pack;
	
	/// <summary>
	/// Paired with WidgetUnavailableInfo and WidgetUnavailableInfoRHS, two separate types with
	/// separate prefabs.
	/// </summary>
	[SerializeField] private ResourceID m_widget_unavailable_info;
	[SerializeField] private ResourceID m_widget_unavailable_info_rhs;

    #endregion

    #region Static Interface

	/// <summary>
	/// Table from exact component type to resource. It starts as null and is replaced as a whole by
	/// build_dictionary. Every static accessor calls TryGetValue on it, so a call made before the
	/// first Awake or editor_validate throws NullReferenceException instead of returning null.
	/// </summary>
	private static Dictionary<Type, ResourceID> s_prefab_mappings = null;
    /// <summary>
    /// Table from the same keys to each type's ToString() result, built right after
    /// s_prefab_mappings. For a type declared outside any namespace, the value is the bare class
    /// name, for example PopupRateUs. It has no initializer, so it is null until build_dictionary
    /// runs.
    /// </summary>
    private static Dictionary<Type, string> s_prefab_names;
    
    /// <summary>
    /// Does no work. Unity creates the component itself, and all setup of the static tables happens
    /// in Awake or editor_validate.
    /// </summary>
    public UIPrefabReferences() { }

	/// <summary>
	/// Returns the cached name for T, or null when T is not registered. TryGetValue sets name to
	/// null on a miss. The key is typeof(T) exactly, so a subclass of a registered type also gets
	/// null.
	/// </summary>
	public static string get_name<T>() where T : UnityEngine.MonoBehaviour
	{
		string name = null;
		s_prefab_names.TryGetValue(typeof(T), out name);
		return name;
	}
	
	/// <summary>
	/// Takes the type as a runtime Type value, for callers that do not know it at compile time.
	/// Unlike the generic overload it accepts any Type, not only MonoBehaviour subclasses. An
	/// unregistered type gives null, and a null argument makes the Dictionary lookup throw
	/// ArgumentNullException.
	/// </summary>
	public static string get_name(Type type)
	{
		string name = null;
		s_prefab_names.TryGetValue(type, out name);
		return name;
	}
	
	/// <summary>
	/// Returns null (default(T), since T is a MonoBehaviour reference type) in three cases: T has
	/// no mapping, the prefab load yields null, or the copy comes back null. The lookup uses
	/// typeof(T) exactly, so asking for a base class of a registered type fails. When singleton is
	/// true, GameHelper.instantiate_singleton does the work and its result is returned unchanged.
	/// </summary>
	public static T instantiate<T>(bool singleton = false) where T : UnityEngine.MonoBehaviour
	{
		ResourceID resource = null;
		if (!s_prefab_mappings.TryGetValue(typeof(T), out resource))
		{
			return default(T);
		}
		
		// The prefab is loaded through ResourceManager on every call, because this class keeps no
		// prefab cache of its own; any caching would have to happen inside ResourceManager.
		GameObject prefab = ResourceManager.load_prefab(resource);
		// Unity overloads == for its objects, so this test is also true for an object that has
		// been destroyed, not only for a real null reference.
		if (prefab == null)
		{
			return default(T);
		}
		
		// The singleton path skips the local Instantiate and GetComponent steps below. Whether T
		// exists on the result, and how duplicates are handled, is left to
		// GameHelper.instantiate_singleton.
		if (singleton)
		{
			return GameHelper.instantiate_singleton<T>(prefab);
		}
		
		// The prefab is already a GameObject, so prefab.gameObject is the same object.
		// Object.Instantiate without a parent copies it with all its children and components into
		// the scene root. The cast with as gives null rather than throwing if the result is not a
		// GameObject.
		GameObject instance = UnityEngine.Object.Instantiate(prefab.gameObject) as GameObject;
		if (instance == null)
		{
			return default(T);
		}
		
		// GetComponent searches only the root object of the copy. If the prefab holds T on a child
		// or not at all, the result is null even though the copy was created.
		return instance.GetComponent<T>();
	}
	
	/// <summary>
	/// Always uses the non-singleton path, then parents the new object under anchor. Setting
	/// Transform.parent keeps the object's world position, rotation and scale, so its local values
	/// change with the anchor. GameHelper.reset_locals is called after parenting so that it works
	/// on values relative to anchor. A null anchor leaves the object at the scene root.
	/// </summary>
	public static T instantiate<T>(Transform anchor) where T : UnityEngine.MonoBehaviour
	{
		T instance = instantiate<T>(false);
		// Uses Unity's overloaded comparison. When the inner call returned null, no parenting or
		// reset happens and null is passed back to the caller.
		if (instance != null)
		{
			instance.transform.parent = anchor;
			GameHelper.reset_locals(instance.transform);
		}
		return instance;
	}
	
	/// <summary>
	/// Performs the same exact-type lookup as instantiate but loads nothing, so callers can hand
	/// the ResourceID to other loading code. T has no constraint here, so any type may be asked
	/// for, and an unregistered one returns null.
	/// </summary>
	public static ResourceID get_resource_id<T>()
	{
		ResourceID resource = null;
		if (!s_prefab_mappings.TryGetValue(typeof(T), out resource))
		{
			return null;
		}
		return resource;
	}

    #endregion


    /// <summary>
    /// Calls the register method of every mapped type that derives from TutorialBase. IsSubclassOf
    /// is false for TutorialBase itself and true for indirect descendants as well as direct ones.
    /// Invoke(null, null) passes no target and no arguments, so register must be static and take no
    /// parameters, or Invoke throws. Run this only after build_dictionary has filled
    /// s_prefab_mappings. Calls happen in the dictionary's enumeration order.
    /// </summary>
    public static void register_tutorials()
    {
        foreach (KeyValuePair<Type, ResourceID> entry in s_prefab_mappings)
        {
            if(entry.Key.IsSubclassOf(typeof(TutorialBase)))
            {
                // GetMethod(string) finds public methods only. It returns null when a type
                // declares no such method, so those types are skipped silently. It throws
                // AmbiguousMatchException if register is overloaded.
                MethodInfo method = entry.Key.GetMethod("register");
                if(method != null)
                    method.Invoke(null, null);
            }
        }
    }

    /// <summary>
    /// Rebuilds the tables from this instance's fields first, so it works even when Awake has never
    /// run, for example in the editor. As a side effect it replaces whatever tables were live. It
    /// then compares each mapped type's name with the last segment of its resource's FilePath.
    /// </summary>
    public override void editor_validate()
    {
        build_dictionary();
        
        foreach (KeyValuePair<Type, ResourceID> entry in s_prefab_mappings)
        {
            string type = entry.Key.ToString();
            string path = entry.Value.FilePath;
            // Entries whose resource has a null or empty path are skipped before any string
            // handling, so an unassigned field does not reach the Substring call.
            if (string.IsNullOrEmpty(path))
            {
                continue;
            }
            // LastIndexOf returns -1 when there is no '/', so Substring(0) keeps the whole path.
            // For a path such as UI/Popups/PopupRateUs, the leaf is PopupRateUs, which equals
            // typeof(PopupRateUs).ToString() when that type has no namespace.
            string leaf = path.Substring(path.LastIndexOf('/') + 1);
            if (!type.Equals(leaf))
            {
            }
        }
    }


    /// <summary>
    /// Pairs each serialized field with its component type and then publishes the result to the
    /// statics. Entries go into a local dictionary that is assigned only at the end. Dictionary.Add
    /// throws ArgumentException for a key that is already present, so a type listed twice aborts
    /// the whole build, and in that case the previously published tables stay as they were.
    /// </summary>
    private void build_dictionary()
    {
        Dictionary<Type, ResourceID> mappings = new Dictionary<Type, ResourceID>();
        
		// The key is the exact component type that callers pass to instantiate<T>. Add checks only
		// that keys are unique and non-null; it does not check values, so whatever the Inspector
		// holds for a field is stored as is.
		mappings.Add(typeof(FlyoffBuildingText), m_flyoff_building_text);
		mappings.Add(typeof(FlyoffBuildingTextAdvisor), m_flyoff_building_text_advisor);
		mappings.Add(typeof(FlyoffBuildingTextCriticalHit), m_flyoff_building_text_critical_hit);
		mappings.Add(typeof(FlyoffBuildingTextCriticalHitAdvisor), m_flyoff_building_text_critical_hit_advisor);
		mappings.Add(typeof(FlyoffBuildingTextCriticalHitLuckyEvent), m_flyoff_building_text_critical_hit_lucky_event);
		mappings.Add(typeof(FlyoffBuildingTextCriticalHitMidasTap), m_flyoff_building_text_critical_hit_midas_tap);
		mappings.Add(typeof(FlyoffBuildingTextCriticalHitMidasTapAdvisor), m_flyoff_building_text_critical_hit_midas_tap_advisor);
		mappings.Add(typeof(FlyoffBuildingTextLuckyEvent), m_flyoff_building_text_lucky_event);
		mappings.Add(typeof(FlyoffBuildingTextMidasTap), m_flyoff_building_text_midas_tap);
		mappings.Add(typeof(FlyoffBuildingTextMidasTapAdvisor), m_flyoff_building_text_midas_tap_advisor);
		mappings.Add(typeof(FlyoffBuildingTextTraded), m_flyoff_building_text_traded);
		mappings.Add(typeof(FlyoffCrateKey), m_flyoff_crate_key);
		mappings.Add(typeof(FlyoffCurrencyFestival), m_flyoff_currency_festival);
		mappings.Add(typeof(FlyoffCurrencyGoldEmpire), m_flyoff_currency_gold_empire);
		mappings.Add(typeof(FlyoffCurrencyPremium00), m_flyoff_currency_premium_00);
		mappings.Add(typeof(FlyoffCurrencyPremium01), m_flyoff_currency_premium_01);
		mappings.Add(typeof(FlyoffCurrencyPrestigeA00), m_flyoff_currency_prestige_a_00);
		mappings.Add(typeof(FlyoffCurrencyPrestigeA01), m_flyoff_currency_prestige_a_01);
		mappings.Add(typeof(FlyoffCurrencyPrestigeB00), m_flyoff_currency_prestige_b_00);
		mappings.Add(typeof(FlyoffCurrencyPrestigeB01), m_flyoff_currency_prestige_b_01);
		mappings.Add(typeof(FlyoffCurrencyPrestigeC00), m_flyoff_currency_prestige_c_00);
		mappings.Add(typeof(FlyoffCurrencyPrestigeC01), m_flyoff_currency_prestige_c_01);
		mappings.Add(typeof(FlyoffCurrencySoftA00), m_flyoff_currency_soft_a_00);
		mappings.Add(typeof(FlyoffCurrencySoftA01), m_flyoff_currency_soft_a_01);
		mappings.Add(typeof(FlyoffCurrencySoftA02), m_flyoff_currency_soft_a_02);
		mappings.Add(typeof(FlyoffCurrencySoftB00), m_flyoff_currency_soft_b_00);
		mappings.Add(typeof(FlyoffCurrencySoftB01), m_flyoff_currency_soft_b_01);
		mappings.Add(typeof(FlyoffCurrencySoftB02), m_flyoff_currency_soft_b_02);
		mappings.Add(typeof(FlyoffCurrencySoftC00), m_flyoff_currency_soft_c_00);
		mappings.Add(typeof(FlyoffCurrencySoftC01), m_flyoff_currency_soft_c_01);
		mappings.Add(typeof(FlyoffCurrencySoftC02), m_flyoff_currency_soft_c_02);
		mappings.Add(typeof(FlyoffIncomeMultiplierA), m_flyoff_income_multiplier_a);
		mappings.Add(typeof(FlyoffIncomeMultiplierB), m_flyoff_income_multiplier_b);
		mappings.Add(typeof(FlyoffIncomeMultiplierC), m_flyoff_income_multiplier_c);
		mappings.Add(typeof(FlyoffLuckyEvent), m_flyoff_lucky_event);
		mappings.Add(typeof(FlyoffMidasTapA), m_flyoff_midas_tap_a);
		mappings.Add(typeof(FlyoffMidasTapB), m_flyoff_midas_tap_b);
		mappings.Add(typeof(FlyoffMidasTapC), m_flyoff_midas_tap_c);
		mappings.Add(typeof(FlyoffQuestPoint), m_flyoff_quest_point);
		mappings.Add(typeof(FlyoffTokenFortuneWheel), m_flyoff_token_fortune_wheel);
		mappings.Add(typeof(FlyoffTokenGachaBronze), m_flyoff_token_gacha_bronze);
		mappings.Add(typeof(FlyoffTokenGachaSilver), m_flyoff_token_gacha_silver);
		mappings.Add(typeof(FlyoffTokenGachaGold), m_flyoff_token_gacha_gold);
		mappings.Add(typeof(FlyoffTokenPrestige), m_flyoff_token_prestige);
		mappings.Add(typeof(FlyoffTokenProductCurrencySoft), m_flyoff_token_product_currency_soft);
		mappings.Add(typeof(FlyoffTokenProfitBoost), m_flyoff_token_profit_boost);
		mappings.Add(typeof(FlyoffTokenQuest), m_flyoff_token_quest);
		mappings.Add(typeof(FlyoffTokenQuestRefresh), m_flyoff_token_quest_refresh);
		mappings.Add(typeof(FlyoffVIP), m_flyoff_vip);
		mappings.Add(typeof(FlyoffVIPTime), m_flyoff_vip_time);
		
		// The map flyoff types go in as their own keys, distinct from the flyoff keys above, which
		// keeps a map request from resolving to a non-map prefab.
		mappings.Add(typeof(FlyoffMapCrateKey), m_flyoff_map_crate_key);
		mappings.Add(typeof(FlyoffMapCurrencyFestival), m_flyoff_map_currency_festival);
		mappings.Add(typeof(FlyoffMapCurrencyGoldEmpire), m_flyoff_map_currency_gold_empire);
		mappings.Add(typeof(FlyoffMapCurrencyPremium), m_flyoff_map_currency_premium);
		mappings.Add(typeof(FlyoffMapCurrencySoft), m_flyoff_map_currency_soft);
		mappings.Add(typeof(FlyoffMapLuckyEvent), m_flyoff_map_lucky_event);
		mappings.Add(typeof(FlyoffMapTextDown), m_flyoff_map_text_down);
		mappings.Add(typeof(FlyoffMapTextUp), m_flyoff_map_text_up);
		mappings.Add(typeof(FlyoffMapTextUpLuckyEvent), m_flyoff_map_text_up_lucky_event);
		
		mappings.Add(typeof(FlyoffTextUp), m_flyoff_text_up);
		mappings.Add(typeof(FlyoffTextUpRed), m_flyoff_text_up_red);
		mappings.Add(typeof(FlyoffTextUpPlayerResource), m_flyoff_text_up_player_resource);
		
		mappings.Add(typeof(HUDBottom), m_hud_bottom);
		mappings.Add(typeof(HUDTop), m_hud_top);
		
		mappings.Add(typeof(PopupAdvisorFestival), m_popup_advisor_festival);
		mappings.Add(typeof(PopupAdvisorGacha), m_popup_advisor_gacha);
		mappings.Add(typeof(PopupAdvisorGachaSale), m_popup_advisor_gacha_sale);
		mappings.Add(typeof(PopupAdvisorInfo), m_popup_advisor_info);
		mappings.Add(typeof(PopupAdvisorProductAvailable), m_popup_advisor_product_available);
		mappings.Add(typeof(PopupAdvisorProductKingdom), m_popup_advisor_product_kingdom);
		mappings.Add(typeof(PopupAdvisorProductLuckyEvent), m_popup_advisor_product_lucky_event);
		mappings.Add(typeof(PopupAdvisorReveal), m_popup_advisor_reveal);
		mappings.Add(typeof(PopupAdvisorTournament), m_popup_advisor_tournament);
		mappings.Add(typeof(PopupAssetBundle), m_popup_asset_bundle);
		mappings.Add(typeof(PopupCloudPatch), m_popup_cloud_patch);
		mappings.Add(typeof(PopupCloudSaveConfirmation), m_popup_cloud_save_confirmation);
		mappings.Add(typeof(PopupCloudSaveRestore), m_popup_cloud_save_restore);
		mappings.Add(typeof(PopupCloudSaveRestoreComplete), m_popup_cloud_save_restore_complete);
		mappings.Add(typeof(PopupCloudSaveRestoreConfirmation), m_popup_cloud_save_restore_confirmation);
		mappings.Add(typeof(PopupConfirmation), m_popup_confirmation);
		mappings.Add(typeof(PopupConfirmationPremium), m_popup_confirmation_premium);
		mappings.Add(typeof(PopupCrateKey), m_popup_crate_key);
		mappings.Add(typeof(PopupCurrencyGoldEmpire), m_popup_currency_gold_empire);
		mappings.Add(typeof(PopupCurrencyGoldEmpireOffer), m_popup_currency_gold_empire_offer);
		mappings.Add(typeof(PopupCurrencyPremiumRefund), m_popup_currency_premium_refund);
		mappings.Add(typeof(PopupCurrencyPremiumSale), m_popup_currency_premium_sale);
		mappings.Add(typeof(PopupCurrencyPremiumSubscriptionCollect), m_popup_currency_premium_subscription_collect);
		mappings.Add(typeof(PopupCurrencyPremiumSubscriptionOffer), m_popup_currency_premium_subscription_offer);
		mappings.Add(typeof(PopupDailyGift), m_popup_daily_gift);
		mappings.Add(typeof(PopupFacebookConnected), m_popup_facebook_connected);
		mappings.Add(typeof(PopupFacebookConnecting), m_popup_facebook_connecting);
		mappings.Add(typeof(PopupFacebookDisconnected), m_popup_facebook_disconnected);
		mappings.Add(typeof(PopupFacebookInfo), m_popup_facebook_info);
		mappings.Add(typeof(PopupFacebookInfoCloudSave), m_popup_facebook_info_cloud_save);
		mappings.Add(typeof(PopupFacebookLimitReached), m_popup_facebook_limit_reached);
		mappings.Add(typeof(PopupFacebookNoRequests), m_popup_facebook_no_requests);
		mappings.Add(typeof(PopupFastTravel), m_popup_fast_travel);
		mappings.Add(typeof(PopupFestivalCrates), m_popup_festival_crates);
		mappings.Add(typeof(PopupFestivalState), m_popup_festival_state);
		mappings.Add(typeof(PopupFestivalVideo), m_popup_festival_video);
		mappings.Add(typeof(PopupGoldEmpirePaletteReveal), m_popup_gold_empire_palette_reveal);
		mappings.Add(typeof(PopupGoldEmpirePaletteSelect), m_popup_gold_empire_palette_select);
		mappings.Add(typeof(PopupGameSocial), m_popup_game_social);
		mappings.Add(typeof(PopupGenericMessage), m_popup_generic_message);
		mappings.Add(typeof(PopupGooglePlaySignOut), m_popup_google_play_sign_out);
		mappings.Add(typeof(PopupInterstitialFlashDeal), m_popup_interstitial_flash_deal);
		mappings.Add(typeof(PopupInterstitialGacha), m_popup_interstitial_gacha);
		mappings.Add(typeof(PopupInterstitialIronSource), m_popup_interstitial_iron_source);
		mappings.Add(typeof(PopupInterstitialSale), m_popup_interstitial_sale);
		mappings.Add(typeof(PopupInterstitialTapjoy), m_popup_interstitial_tapjoy);
		mappings.Add(typeof(PopupInterstitialTokenGacha), m_popup_interstitial_token_gacha);
		mappings.Add(typeof(PopupInterstitialTokenGachaGold), m_popup_interstitial_token_gacha_gold);
		mappings.Add(typeof(PopupInterstitialVideo), m_popup_interstitial_video);
		mappings.Add(typeof(PopupLuckyEvent), m_popup_lucky_event);
		mappings.Add(typeof(PopupMidasTap), m_popup_midas_tap);
		mappings.Add(typeof(PopupNewContent), m_popup_new_content);
		mappings.Add(typeof(PopupNoInternet), m_popup_no_internet);
		mappings.Add(typeof(PopupNotEnoughCurrencyPremium), m_popup_not_enough_currency_premium);
		mappings.Add(typeof(PopupNotEnoughCurrencySoft), m_popup_not_enough_currency_soft);
		mappings.Add(typeof(PopupNotEnoughCrateKey), m_popup_not_enough_crate_key);
		mappings.Add(typeof(PopupNotificationRewardCurrencyPremium), m_popup_notification_reward_currency_premium);
		mappings.Add(typeof(PopupNotificationsDeclined), m_popup_notifications_declined);
		mappings.Add(typeof(PopupNotificationsEnabled), m_popup_notifications_enabled);
		mappings.Add(typeof(PopupNotificationsReminder), m_popup_notifications_reminder);
		mappings.Add(typeof(PopupOfflineIncome), m_popup_offline_income);
		mappings.Add(typeof(PopupOfferWallRewards), m_popup_offer_wall_rewards);
		mappings.Add(typeof(PopupPrestigeConfirmation), m_popup_prestige_confirmation);
		mappings.Add(typeof(PopupPrestigeWarning), m_popup_prestige_warning);
        mappings.Add(typeof(PopupProductCoupon), m_popup_product_coupon);
		mappings.Add(typeof(PopupProfitBoost), m_popup_profit_boost);
		mappings.Add(typeof(PopupProfitBoostProduct), m_popup_profit_boost_product);
		mappings.Add(typeof(PopupProfitBoostUpgrades), m_popup_profit_boost_upgrades);
		mappings.Add(typeof(PopupPurchaseFailed), m_popup_purchase_failed);
		mappings.Add(typeof(PopupPurchaseSuccessful), m_popup_purchase_successful);
		mappings.Add(typeof(PopupQuitGame), m_popup_quit_game);
		mappings.Add(typeof(PopupRateUs), m_popup_rate_us);
		mappings.Add(typeof(PopupRemoveAds), m_popup_remove_ads);
		mappings.Add(typeof(PopupRebuild), m_popup_rebuild);
		mappings.Add(typeof(PopupReward), m_popup_reward);
		mappings.Add(typeof(PopupRewardVault), m_popup_reward_vault);
		mappings.Add(typeof(PopupStarterPack), m_popup_starter_pack);
		mappings.Add(typeof(PopupTapMultiplier), m_popup_tap_multiplier);
		mappings.Add(typeof(PopupTournamentLogin), m_popup_tournament_login);
		mappings.Add(typeof(PopupTournamentPrestige), m_popup_tournament_prestige);
		mappings.Add(typeof(PopupTournamentState), m_popup_tournament_state);
		mappings.Add(typeof(PopupTournamentUserName), m_popup_tournament_user_name);
		mappings.Add(typeof(PopupVersionUpdate), m_popup_version_update);
		mappings.Add(typeof(PopupVideoEventState), m_popup_video_event_state);
		mappings.Add(typeof(PopupVideoIncent), m_popup_video_incent);
		mappings.Add(typeof(PopupVideoNotReady), m_popup_video_not_ready);
		mappings.Add(typeof(PopupVideoVIP), m_popup_video_vip);
		
		mappings.Add(typeof(ScreenAchievements), m_screen_achievements);
		mappings.Add(typeof(ScreenAdvisorCollection), m_screen_advisor_collection);
		mappings.Add(typeof(ScreenAdvisorGachaSpin), m_screen_advisor_gacha_spin);
		mappings.Add(typeof(ScreenAdvisorSelection), m_screen_advisor_selection);
		mappings.Add(typeof(ScreenCloudPatch), m_screen_cloud_patch);
		mappings.Add(typeof(ScreenFacebookInbox), m_screen_facebook_inbox);
		mappings.Add(typeof(ScreenFacebookRequest), m_screen_facebook_request);
		mappings.Add(typeof(ScreenFestivalLauncher), m_screen_festival_launcher);
		mappings.Add(typeof(ScreenFestivalObjectives), m_screen_festival_objectives);
		mappings.Add(typeof(ScreenFortuneWheel), m_screen_fortune_wheel);
		mappings.Add(typeof(ScreenGoldEmpire), m_screen_gold_empire);
		mappings.Add(typeof(ScreenMap), m_screen_map);
		mappings.Add(typeof(ScreenMenu), m_screen_menu);
		mappings.Add(typeof(ScreenPrestige), m_screen_prestige);
		mappings.Add(typeof(ScreenQuests), m_screen_quests);
		mappings.Add(typeof(ScreenRewardCrates), m_screen_reward_crates);
		mappings.Add(typeof(ScreenSettings), m_screen_settings);
		mappings.Add(typeof(ScreenSendFeedback), m_screen_send_feedback);
		mappings.Add(typeof(ScreenStats), m_screen_stats);
		mappings.Add(typeof(ScreenShop), m_screen_shop);
		mappings.Add(typeof(ScreenTournamentLauncher), m_screen_tournament_launcher);
		mappings.Add(typeof(ScreenTournamentLeaderboard), m_screen_tournament_leaderboard);
		mappings.Add(typeof(ScreenTournamentRewards), m_screen_tournament_rewards);
		mappings.Add(typeof(ScreenVIP), m_screen_vip);
		
		mappings.Add(typeof(Toaster), m_toaster);
		
		// These tutorial entries are the ones register_tutorials later finds through
		// IsSubclassOf(TutorialBase). A tutorial type left out of this list is therefore neither
		// instantiable nor registered.
		mappings.Add(typeof(TutorialAdvisorGacha00), m_tutorial_advisor_gacha_00);
		mappings.Add(typeof(TutorialAdvisorGacha01), m_tutorial_advisor_gacha_01);
		mappings.Add(typeof(TutorialAdvisorDuplicate00), m_tutorial_advisor_duplicate_00);
		mappings.Add(typeof(TutorialAdvisorDuplicate01), m_tutorial_advisor_duplicate_01);
		mappings.Add(typeof(TutorialAdvisorDuplicate02), m_tutorial_advisor_duplicate_02);
		mappings.Add(typeof(TutorialAdvisorPreset00), m_tutorial_advisor_preset_00);
		mappings.Add(typeof(TutorialAdvisorPreset01), m_tutorial_advisor_preset_01);
		mappings.Add(typeof(TutorialAdvisorPreset02), m_tutorial_advisor_preset_02);
		mappings.Add(typeof(TutorialAdvisorSelection00), m_tutorial_advisor_selection_00);
		mappings.Add(typeof(TutorialAdvisorSelection01), m_tutorial_advisor_selection_01);
		mappings.Add(typeof(TutorialAdvisorSelection02), m_tutorial_advisor_selection_02);
		mappings.Add(typeof(TutorialFastTravel00), m_tutorial_fast_travel_00);
		mappings.Add(typeof(TutorialFastTravel01), m_tutorial_fast_travel_01);
		mappings.Add(typeof(TutorialFastTravel02), m_tutorial_fast_travel_02);
		mappings.Add(typeof(TutorialFestival00), m_tutorial_festival_00);
		mappings.Add(typeof(TutorialFestival01), m_tutorial_festival_01);
		mappings.Add(typeof(TutorialFestival02), m_tutorial_festival_02);
		mappings.Add(typeof(TutorialFestival03), m_tutorial_festival_03);
		mappings.Add(typeof(TutorialFestival04), m_tutorial_festival_04);
		mappings.Add(typeof(TutorialFestival05), m_tutorial_festival_05);
		mappings.Add(typeof(TutorialFortuneWheel00), m_tutorial_fortune_wheel_00);
		mappings.Add(typeof(TutorialFortuneWheel01), m_tutorial_fortune_wheel_01);
		mappings.Add(typeof(TutorialFortuneWheel02), m_tutorial_fortune_wheel_02);
		mappings.Add(typeof(TutorialFranchise00), m_tutorial_franchise_00);
		mappings.Add(typeof(TutorialFranchise01), m_tutorial_franchise_01);
		mappings.Add(typeof(TutorialFranchise02), m_tutorial_franchise_02);
		mappings.Add(typeof(TutorialFranchise03), m_tutorial_franchise_03);
		mappings.Add(typeof(TutorialFranchise04), m_tutorial_franchise_04);
		mappings.Add(typeof(TutorialFranchise05), m_tutorial_franchise_05);
		mappings.Add(typeof(TutorialFranchise06), m_tutorial_franchise_06);
		mappings.Add(typeof(TutorialFranchiseInfo00), m_tutorial_franchise_info_00);
		mappings.Add(typeof(TutorialFranchiseInfo01), m_tutorial_franchise_info_01);
		mappings.Add(typeof(TutorialFranchiseTapHold00), m_tutorial_franchise_tap_hold_00);
		mappings.Add(typeof(TutorialGoldEmpire00), m_tutorial_gold_empire_00);
		mappings.Add(typeof(TutorialGoldEmpire01), m_tutorial_gold_empire_01);
		mappings.Add(typeof(TutorialGoldEmpire02), m_tutorial_gold_empire_02);
		mappings.Add(typeof(TutorialGoldEmpire03), m_tutorial_gold_empire_03);
		mappings.Add(typeof(TutorialGoldEmpire04), m_tutorial_gold_empire_04);
		mappings.Add(typeof(TutorialIronSource00), m_tutorial_iron_source_00);
		mappings.Add(typeof(TutorialIronSource01), m_tutorial_iron_source_01);
		mappings.Add(typeof(TutorialLineage00), m_tutorial_lineage_00);
		mappings.Add(typeof(TutorialLineage01), m_tutorial_lineage_01);
		mappings.Add(typeof(TutorialLineage02), m_tutorial_lineage_02);
		mappings.Add(typeof(TutorialLineage03), m_tutorial_lineage_03);
		mappings.Add(typeof(TutorialLineage04), m_tutorial_lineage_04);
		mappings.Add(typeof(TutorialLineageC00), m_tutorial_lineage_c_00);
		mappings.Add(typeof(TutorialLineageC01), m_tutorial_lineage_c_01);
		mappings.Add(typeof(TutorialLineageC02), m_tutorial_lineage_c_02);
		mappings.Add(typeof(TutorialLineageAdvisorGacha00), m_tutorial_lineage_advisor_gacha_00);
		mappings.Add(typeof(TutorialLineagePrestige00), m_tutorial_lineage_prestige_00);
		mappings.Add(typeof(TutorialLineageReturn00), m_tutorial_lineage_return_00);
		mappings.Add(typeof(TutorialLineageReturn01), m_tutorial_lineage_return_01);
		// TutorialGreatJob sits among the lineage and house entries here, but its position has no
		// effect on lookups. Only the key matters, and the enumeration order used by
		// register_tutorials is not part of Dictionary's contract.
		mappings.Add(typeof(TutorialGreatJob), m_tutorial_great_job);
		mappings.Add(typeof(TutorialHouseNew00), m_tutorial_house_new_00);
		mappings.Add(typeof(TutorialHouseNew01), m_tutorial_house_new_01);
		mappings.Add(typeof(TutorialHouseTap00), m_tutorial_house_tap_00);
		mappings.Add(typeof(TutorialLuckyEvent00), m_tutorial_lucky_event_00);
		mappings.Add(typeof(TutorialLuckyEvent01), m_tutorial_lucky_event_01);
		mappings.Add(typeof(TutorialMilestone00), m_tutorial_milestone_00);
		mappings.Add(typeof(TutorialMilestone01), m_tutorial_milestone_01);
		mappings.Add(typeof(TutorialProfitBoost00), m_tutorial_profit_boost_00);
		mappings.Add(typeof(TutorialProfitBoost01), m_tutorial_profit_boost_01);
		mappings.Add(typeof(TutorialProfitBoost02), m_tutorial_profit_boost_02);
		mappings.Add(typeof(TutorialPrestige00), m_tutorial_prestige_00);
		mappings.Add(typeof(TutorialPrestige01), m_tutorial_prestige_01);
		mappings.Add(typeof(TutorialPrestige02), m_tutorial_prestige_02);
		mappings.Add(typeof(TutorialPrestige03), m_tutorial_prestige_03);
		mappings.Add(typeof(TutorialPrestige04), m_tutorial_prestige_04);
		mappings.Add(typeof(TutorialPrestige05), m_tutorial_prestige_05);
		mappings.Add(typeof(TutorialPrestige06), m_tutorial_prestige_06);
		mappings.Add(typeof(TutorialPrestige07), m_tutorial_prestige_07);
		mappings.Add(typeof(TutorialPrestige08), m_tutorial_prestige_08);
		mappings.Add(typeof(TutorialPrestige09), m_tutorial_prestige_09);
		mappings.Add(typeof(TutorialPrestige10), m_tutorial_prestige_10);
		mappings.Add(typeof(TutorialPrestige11), m_tutorial_prestige_11);
        mappings.Add(typeof(TutorialPrestige12), m_tutorial_prestige_12);
		mappings.Add(typeof(TutorialPrestigeInfo00), m_tutorial_prestige_info_00);
		mappings.Add(typeof(TutorialPrestigeInfo01), m_tutorial_prestige_info_01);
		mappings.Add(typeof(TutorialPrestigeInfo02), m_tutorial_prestige_info_02);
		mappings.Add(typeof(TutorialRewardCrates00), m_tutorial_reward_crates_00);
		mappings.Add(typeof(TutorialRewardCrates01), m_tutorial_reward_crates_01);
		mappings.Add(typeof(TutorialRewardCrates02), m_tutorial_reward_crates_02);
		mappings.Add(typeof(TutorialRewardCrates03), m_tutorial_reward_crates_03);
		mappings.Add(typeof(TutorialRewardCrates04), m_tutorial_reward_crates_04);
		mappings.Add(typeof(TutorialRewardCrates05), m_tutorial_reward_crates_05);
		mappings.Add(typeof(TutorialRewardCrates06), m_tutorial_reward_crates_06);
		mappings.Add(typeof(TutorialRewardCrates07), m_tutorial_reward_crates_07);
		mappings.Add(typeof(TutorialRewardCrates08), m_tutorial_reward_crates_08);
		mappings.Add(typeof(TutorialTapjoy00), m_tutorial_tapjoy_00);
		mappings.Add(typeof(TutorialTapjoy01), m_tutorial_tapjoy_01);
		mappings.Add(typeof(TutorialTournament00), m_tutorial_tournament_00);
		mappings.Add(typeof(TutorialTournament01), m_tutorial_tournament_01);
		mappings.Add(typeof(TutorialTournament02), m_tutorial_tournament_02);
		mappings.Add(typeof(TutorialTournament03), m_tutorial_tournament_03);
		mappings.Add(typeof(TutorialTournament04), m_tutorial_tournament_04);
		mappings.Add(typeof(TutorialTournament05), m_tutorial_tournament_05);
		mappings.Add(typeof(TutorialWelcomeObjective), m_tutorial_welcome_objective);
		mappings.Add(typeof(TutorialWelcomeReward), m_tutorial_welcome_reward);
		
		mappings.Add(typeof(WidgetMapBuildingInfo), m_widget_map_building_info);
		mappings.Add(typeof(WidgetMapBuildingMilestone), m_widget_map_building_milestone);
		mappings.Add(typeof(WidgetMapBuildingName), m_widget_map_building_name);
		mappings.Add(typeof(WidgetMapKingdomInfo), m_widget_map_kingdom_info);
		mappings.Add(typeof(WidgetMapLocked), m_widget_map_locked);
		mappings.Add(typeof(WidgetMapTapIndicator), m_widget_map_tap_indicator);
		
		mappings.Add(typeof(WidgetScrollableQuestEvent), m_widget_scrollable_quest_event);
		mappings.Add(typeof(WidgetScrollableQuestFestival), m_widget_scrollable_quest_festival);
		mappings.Add(typeof(WidgetScrollableQuestLocked), m_widget_scrollable_quest_locked);
		mappings.Add(typeof(WidgetScrollableQuestRareBronze), m_widget_scrollable_quest_rare_bronze);
		mappings.Add(typeof(WidgetScrollableQuestRareSilver), m_widget_scrollable_quest_rare_silver);
		mappings.Add(typeof(WidgetScrollableQuestRareGold), m_widget_scrollable_quest_rare_gold);
		mappings.Add(typeof(WidgetScrollableQuestRarePlatinum), m_widget_scrollable_quest_rare_platinum);
		mappings.Add(typeof(WidgetScrollableQuestRefresh), m_widget_scrollable_quest_refresh);
		mappings.Add(typeof(WidgetScrollableQuestStandard), m_widget_scrollable_quest_standard);
		mappings.Add(typeof(WidgetScrollableQuestStory), m_widget_scrollable_quest_story);
		
		mappings.Add(typeof(WidgetScrollableShop), m_widget_scrollable_shop);
		// The plural field name and the singular type name differ, and this line is the only link
		// between them. Renaming either one means updating this line as well.
		mappings.Add(typeof(WidgetScrollableShopAdvisor), m_widget_scrollable_shop_advisors);
		mappings.Add(typeof(WidgetScrollableShopIAP), m_widget_scrollable_shop_iap);
		mappings.Add(typeof(WidgetScrollableShopPack), m_widget_scrollable_shop_pack);
		
		mappings.Add(typeof(WidgetUnavailableInfo), m_widget_unavailable_info);
		mappings.Add(typeof(WidgetUnavailableInfoRHS), m_widget_unavailable_info_rhs);
		
		// Added last but treated like every other entry, so DebugMenu can be created with
		// instantiate<DebugMenu>() once Awake has run.
		mappings.Add(typeof(DebugMenu), m_debug_menu);
		
		// The mapping table becomes visible here, just before the name table is rebuilt. Both are
		// filled within this single synchronous call, so code on the main thread sees both updated
		// once build_dictionary returns.
		s_prefab_mappings = mappings;
        
        // The capacity is set to the mapping count so the name table never has to grow while it is
        // filled. The indexer cannot collide here because the source keys are already unique.
        s_prefab_names = new Dictionary<Type, string>(s_prefab_mappings.Count);
        foreach (KeyValuePair<Type, ResourceID> entry in s_prefab_mappings)
        {
            // ToString runs once per type here and is cached, so get_name only does a dictionary
            // lookup and builds no string per call.
            s_prefab_names[entry.Key] = entry.Key.ToString();
        }
    }

    /// <summary>
    /// Calls the base class Awake first and then builds the tables. Any code that uses the static
    /// lookups must therefore run after this component's Awake, and Awake methods on other objects
    /// may run earlier, depending on Unity's script execution order.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        build_dictionary();
    }

}
