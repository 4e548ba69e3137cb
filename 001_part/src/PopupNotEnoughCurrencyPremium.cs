/*
 * Decides which offer to show when the player lacks premium currency, then shows that offer's
 * panel. invoke_show resets the shared static state and records the requested resource delta and
 * the quest widget. on_show_start then either pays out a stored video reward or picks a variant,
 * counts the showing and redraws. The variant is the first entry of the waterfall that passes
 * is_variant_available, which checks the per-variant show counts and cooldown timestamps kept in
 * SaveSystem. A finished video either acts at once or stores a reward and sets IsPending, so that
 * show_if_pending reopens the popup to pay it out.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class PopupNotEnoughCurrencyPremium : PopupBase
{
	/// <summary>
	/// Priority order for assign_variant, where the first available entry wins. Default is last and
	/// has no cooldown key, so is_variant_available always accepts it and the walk always ends on a
	/// real variant.
	/// </summary>
	private static readonly Variant[] VARIANT_WATERFALL;
	/// <summary>
	/// Formatted with the lineage name and then the variant name, giving one show counter per
	/// lineage and variant pair.
	/// </summary>
	private const string SAVE_KEY_VARIANT_COUNT = "PopupNotEnoughCurrencyPremium::VariantCount{0}{1}";
	private const string SAVE_KEY_VARIANT_TIME_RESET = "PopupNotEnoughCurrencyPremium::TimeVariantReset";
	/// <summary>
	/// Only StarterPack and Festival store a last-shown time, so only those two get the cooldown in
	/// is_variant_available.
	/// </summary>
	private static readonly Dictionary<Variant, string> SAVE_KEY_VARIANT_TIME;
	/// <summary>
	/// Video variants stay available only while their count is below this, so each pair can be
	/// shown at most three times between resets.
	/// </summary>
	private const int VARIANT_LIMIT = 3;
	/// <summary>
	/// Caches the formatted save keys by lineage and variant, so string.Format runs once per pair.
	/// </summary>
	private static Dictionary<LineageType, Dictionary<Variant, string>> s_save_keys;
	/// <summary>
	/// Static, so it survives between showings and is read by CurrencyShortfall and the video
	/// variant checks.
	/// </summary>
	private static PlayerResourceDelta s_player_resource_delta;
	[SerializeField]
	private WidgetProductPack m_widget_product_festival;
	[SerializeField]
	private WidgetProductPack m_widget_product_starter_pack;
	[SerializeField]
	private UIButton m_button_debug;
	[SerializeField]
	private UILabel m_label_title;
	[SerializeField]
	private GameObject m_display_building;
	[SerializeField]
	private GameObject m_display_currency_premium;
	[SerializeField]
	private GameObject m_display_currency_soft;
	[SerializeField]
	private GameObject m_display_default;
	[SerializeField]
	private GameObject m_display_festival;
	[SerializeField]
	private GameObject m_display_milestone;
	[SerializeField]
	private GameObject m_display_quest;
	[SerializeField]
	private GameObject m_display_starter_pack;
	[SerializeField]
	private UILabel[] m_label_description;
	[SerializeField]
	private WidgetIcon2D[] m_icon_building;
	private RewardPlayerResource m_incent_reward;
	private WidgetScrollableQuest m_widget_quest;
	/// <summary>
	/// A variant forced by the debug button, used once by assign_variant and then set back to
	/// Invalid.
	/// </summary>
	private Variant m_variant_debug = Variant.Invalid;

	public static System.Action Callback { get; set; }

	public static Variant CurrentVariant { get; private set; }

	public static PriceStatus PriceStatus { get; private set; }

	public static ProductIAPCurrencyPremium.Variant ProductVariant { get; private set; }

	/// <summary>
	/// Set when a video reward is waiting and cleared by show_if_pending once the popup is
	/// reopened.
	/// </summary>
	public static bool IsPending { get; set; }

	public static bool IsDeclined { get; private set; }

	/// <summary>
	/// The requested amount minus the amount the player holds, for example 50 requested with 20
	/// held gives 30. Returns 0 when no delta was given, and goes negative when the player already
	/// holds enough.
	/// </summary>
	public static double CurrencyShortfall
	{
		get
		{
			return (s_player_resource_delta == null) ? 0.0 : (s_player_resource_delta.Amount - PlayerResourceManager.get_amount(s_player_resource_delta.PlayerResourceType));
		}
	}

	private bool IsIncentAvailable
	{
		get
		{
			// Requires all of the following: the shortfall is within the A/B threshold, the
			// feature is on, and the cooldown has passed since the latest purchase, offer wall or
			// video. The player must also be at the required level, have watched fewer than three
			// videos, and have a video ready.
			return CurrencyShortfall <= (double)ABVariables.NOT_ENOUGH_CURRENCY_PREMIUM_VIDEO_SHORTFALL.Value && ABVariables.NOT_ENOUGH_CURRENCY_PREMIUM_VIDEO_AVAILABLE.Value && Main.CurrentTime - Math.Max(ProductManager.LastPurchaseTime, Math.Max(IncentivizeManager.TimeOfferWall, IncentivizeManager.TimeVideo)) > (double)ABVariables.NOT_ENOUGH_CURRENCY_PREMIUM_VIDEO_COOLDOWN.Value && PlayerManager.Level >= ABVariables.NOT_ENOUGH_CURRENCY_PREMIUM_VIDEO_REQUIRED_LEVEL.Value && IncentivizeManager.NumVideosWatched < 3 && IncentivizeManager.IsVideoAvailable;
		}
	}

	private double TimeVariantReset
	{
		get
		{
			return SaveSystem.get_double(SAVE_KEY_VARIANT_TIME_RESET);
		}
		set
		{
			SaveSystem.set_double(SAVE_KEY_VARIANT_TIME_RESET, value);
		}
	}

	static PopupNotEnoughCurrencyPremium()
	{
		VARIANT_WATERFALL = new Variant[8]
		{
			Variant.Milestone,
			Variant.Building,
			Variant.Quest,
			Variant.CurrencySoft,
			Variant.CurrencyPremium,
			Variant.StarterPack,
			Variant.Festival,
			Variant.Default
		};
		Dictionary<Variant, string> dictionary = new Dictionary<Variant, string>();
		dictionary.Add(Variant.StarterPack, "PopupNotEnoughCurrencyPremium::StarterPackTime");
		dictionary.Add(Variant.Festival, "PopupNotEnoughCurrencyPremium::FestivalTime");
		SAVE_KEY_VARIANT_TIME = dictionary;
		s_save_keys = new Dictionary<LineageType, Dictionary<Variant, string>>(4);
		s_player_resource_delta = null;
	}

	/// <summary>
	/// Reopens the popup so on_show_start can hand out the stored reward, and clears the flag so
	/// this happens once.
	/// </summary>
	public static bool show_if_pending(UIShowSource source)
	{
		if (!IsPending)
		{
			return false;
		}
		PopupManager.show<PopupNotEnoughCurrencyPremium>(source);
		IsPending = false;
		return true;
	}

	/// <summary>
	/// With no arguments the static state is left as it is. With arguments, invoke_show resets that
	/// state and pulls the delta and quest widget out of args by type.
	/// </summary>
	public override void show(params object[] args)
	{
		if (args.Length <= 0)
		{
			base.show(args);
		}
		else
		{
			invoke_show(GameHelperTycoon.get<PlayerResourceDelta>(args), GameHelperTycoon.get<WidgetScrollableQuest>(args), args);
		}
	}

	/// <summary>
	/// Returns false for zero or negative points. Building and Milestone hand the upgrade to the
	/// soft currency popup, and Quest skips at once. CurrencySoft and CurrencyPremium store a
	/// reward and set IsPending. Default, Festival and StarterPack produce no reward and return
	/// false.
	/// </summary>
	public override bool on_incent_complete(int points = 0)
	{
		m_incent_reward = null;
		if (points <= 0)
		{
			return false;
		}
		LineageType activeLineage = KingdomManager.ActiveLineage;
		Variant currentVariant = CurrentVariant;
		if (currentVariant == Variant.Building || currentVariant == Variant.Milestone)
		{
			return PopupNotEnoughCurrencySoft.upgrade_building();
		}
		if (currentVariant == Variant.Quest)
		{
			return complete_quest();
		}
		if (currentVariant == Variant.CurrencySoft)
		{
			// Half an hour of income, for example 10 per second gives 10 * 3600 * 0.5 = 18000.
			double num = BuildingManager.IncomePerSecondNoTimedBonus * 3600.0 * 0.5;
			m_incent_reward = new RewardPlayerResource(KingdomManager.ActiveCurrencySoft, num, RewardSource.VideoNEC, TierType.Bronze);
		}
		else if (currentVariant == Variant.CurrencyPremium)
		{
			double amount = ABVariables.NOT_ENOUGH_CURRENCY_PREMIUM_VIDEO_AMOUNT.Value;
			m_incent_reward = new RewardPlayerResource(PlayerResourceType.CurrencyPremium, amount, RewardSource.VideoNEC, TierType.Bronze);
		}
		if (m_incent_reward == null)
		{
			return false;
		}
		IsPending = true;
		return true;
	}

	/// <summary>
	/// Clears the static state before flagging the offer as declined.
	/// </summary>
	public override void on_dismiss_click()
	{
		clear();
		IsDeclined = true;
		base.on_dismiss_click();
	}

	/// <summary>
	/// Clears both cooldown stamps, then moves to the next available variant after the current one.
	/// After Default it wraps back to the first entry, and from Invalid IndexOf gives -1, so the
	/// scan starts at index 0.
	/// </summary>
	public void on_debug_click()
	{
		if (DebugManager.IsReleaseBuild)
		{
			return;
		}
		foreach (KeyValuePair<Variant, string> item in SAVE_KEY_VARIANT_TIME)
		{
			SaveSystem.set_double(item.Value, 0.0);
		}
		if (CurrentVariant == VARIANT_WATERFALL.last())
		{
			CurrentVariant = Variant.Invalid;
			m_variant_debug = VARIANT_WATERFALL.first();
		}
		else
		{
			int i;
			for (i = Array.IndexOf(VARIANT_WATERFALL, CurrentVariant) + 1; i < VARIANT_WATERFALL.Length; i++)
			{
				Variant variant = VARIANT_WATERFALL[i];
				if (is_variant_available(variant))
				{
					CurrentVariant = Variant.Invalid;
					m_variant_debug = variant;
					break;
				}
			}
		}
		// The wrapped-to first variant has not been checked yet, so an unavailable pick falls back
		// to a normal waterfall pick.
		if (!is_variant_available(m_variant_debug))
		{
			m_variant_debug = Variant.Invalid;
		}
		assign_variant();
		refresh();
	}

	/// <summary>
	/// Clears the state first so a later showing does not reuse this variant or callback.
	/// </summary>
	public void on_get_premium_click()
	{
		clear();
		dismiss();
		ScreenManager.show<ScreenShop>("CurrencyPremiumVariant", UIShowSource.PopupNotEnoughCurrencyPremiumButtonPremium);
	}

	protected override void on_show_start()
	{
		base.on_show_start();
		// Kept in a local because clear() nulls the field before the reward is handed out.
		RewardPlayerResource incent_reward = m_incent_reward;
		if (incent_reward == null)
		{
			assign_variant();
			increment_variant_count();
			refresh();
			return;
		}
		clear();
		dismiss();
		PopupManager.handle_reward(incent_reward, false, UIShowSource.PopupNotEnoughCurrencyPremiumButtonIncent);
	}

	/// <summary>
	/// A stored reward forces CurrencyPremium. The waterfall runs only while CurrentVariant is
	/// Invalid, so calling this again keeps the existing choice.
	/// </summary>
	private void assign_variant()
	{
		if (m_incent_reward != null)
		{
			CurrentVariant = Variant.CurrencyPremium;
			return;
		}
		if (DebugManager.IsDebugBuild && m_variant_debug != Variant.Invalid)
		{
			CurrentVariant = m_variant_debug;
			m_variant_debug = Variant.Invalid;
		}
		if (CurrentVariant == Variant.Invalid)
		{
			// Refreshes the starter pack product before StarterPack.IsAvailable is read in the
			// loop.
			StarterPack.refresh_product();
			for (int i = 0; i < VARIANT_WATERFALL.Length; i++)
			{
				Variant variant = VARIANT_WATERFALL[i];
				if (is_variant_available(variant))
				{
					CurrentVariant = variant;
					break;
				}
			}
			if (SAVE_KEY_VARIANT_TIME.ContainsKey(CurrentVariant))
			{
				// Starts that variant's cooldown, which is measured from this stamp in
				// is_variant_available.
				SaveSystem.set_double(SAVE_KEY_VARIANT_TIME[CurrentVariant], Main.CurrentTime);
			}
		}
	}

	private void clear()
	{
		ProductVariant = ProductIAPCurrencyPremium.Variant.Invalid;
		CurrentVariant = Variant.Invalid;
		Callback = null;
		m_incent_reward = null;
	}

	/// <summary>
	/// Returns false without a quest widget. Otherwise it grants one quest token and then triggers
	/// the widget's skip.
	/// </summary>
	private bool complete_quest()
	{
		if (m_widget_quest == null)
		{
			return false;
		}
		PlayerResourceManager.add_amount(PlayerResourceType.TokenQuest, 1.0, PlayerResourceSource.VideoNEC);
		m_widget_quest.on_skip_click();
		return true;
	}

	/// <summary>
	/// Quest counts are stored under LineageType.Invalid, so they are shared across lineages. Once
	/// the stored reset time has passed, every counter is zeroed and the reset time moves to
	/// Main.Midnight before the count is read.
	/// </summary>
	private int get_variant_count(LineageType lineage_type, Variant variant)
	{
		if (variant == Variant.Quest)
		{
			lineage_type = LineageType.Invalid;
		}
		string text = null;
		if (TimeVariantReset < Main.CurrentTime)
		{
			TimeVariantReset = Main.Midnight;
			for (int i = 0; i < EnumList.LINEAGE_TYPE.Length; i++)
			{
				for (int j = 0; j < EnumList.POPUP_NOT_ENOUGH_CURRENCY_PREMIUM_VARIANT.Length; j++)
				{
					text = get_variant_save_key(EnumList.LINEAGE_TYPE[i], EnumList.POPUP_NOT_ENOUGH_CURRENCY_PREMIUM_VARIANT[j]);
					SaveSystem.set_int(text, 0);
				}
			}
		}
		text = get_variant_save_key(lineage_type, variant);
		return SaveSystem.get_int(text);
	}

	/// <summary>
	/// Builds and caches keys lazily, creating the inner map on the first use of a lineage.
	/// </summary>
	private string get_variant_save_key(LineageType lineage_type, Variant variant)
	{
		Dictionary<Variant, string> keys_by_variant = null;
		if (!s_save_keys.TryGetValue(lineage_type, out keys_by_variant))
		{
			keys_by_variant = new Dictionary<Variant, string>(5);
			s_save_keys[lineage_type] = keys_by_variant;
		}
		string save_key = null;
		if (!keys_by_variant.TryGetValue(variant, out save_key))
		{
			save_key = string.Format(SAVE_KEY_VARIANT_COUNT, EnumCache.LINEAGE_TYPE[lineage_type], EnumCache.POPUP_NOT_ENOUGH_CURRENCY_PREMIUM_VARIANT[variant]);
			keys_by_variant[variant] = save_key;
		}
		return save_key;
	}

	/// <summary>
	/// Reads the count through get_variant_count, so a pending reset happens first and the stored
	/// result is then 1.
	/// </summary>
	private void increment_variant_count()
	{
		Variant variant = CurrentVariant;
		// Uses the same quest-to-Invalid mapping as get_variant_count, so both work on the same
		// key.
		LineageType lineage_type = (variant == Variant.Quest) ? LineageType.Invalid : KingdomManager.ActiveLineage;
		string variant_save_key = get_variant_save_key(lineage_type, variant);
		SaveSystem.set_int(variant_save_key, get_variant_count(lineage_type, variant) + 1);
	}

	/// <summary>
	/// Resets the selection before base.show so on_show_start picks a fresh variant for this delta.
	/// </summary>
	private void invoke_show(PlayerResourceDelta player_resource_change_data, WidgetScrollableQuest widget_quest, params object[] args)
	{
		PriceStatus = global::PriceStatus.Invalid;
		IsDeclined = false;
		CurrentVariant = Variant.Invalid;
		s_player_resource_delta = player_resource_change_data;
		m_widget_quest = widget_quest;
		base.show(args);
	}

	/// <summary>
	/// The cooldown is checked first, then the rules for each variant. The video variants also need
	/// a delta below 10, the dynamic feature on, a video ready, fewer than VARIANT_LIMIT showings
	/// and a matching ShowSource.
	/// </summary>
	private bool is_variant_available(Variant variant)
	{
		// Stamped variants need more than 14400 elapsed on Main.CurrentTime. For example, a stamp
		// of 1000 blocks the variant at 15000 (14000 elapsed) and allows it at 15401.
		bool num = SAVE_KEY_VARIANT_TIME.ContainsKey(variant) ? Main.CurrentTime - SaveSystem.get_double(SAVE_KEY_VARIANT_TIME[variant]) > 14400.0 : true;
		if (!num)
		{
			return false;
		}
		switch (variant)
		{
		case Variant.Default:
			return true;
		case Variant.CurrencyPremium:
			return IsIncentAvailable;
		case Variant.StarterPack:
			return StarterPack.IsAvailable;
		case Variant.Festival:
			return FestivalManager.IsAvailable && FestivalManager.FeatureState == FeatureState.Active;
		default:
		{
			BuildingBase currentBuilding = PopupNotEnoughCurrencySoft.CurrentBuilding;
			bool video_variant_allowed = s_player_resource_delta != null && s_player_resource_delta.Amount < 10.0 && ABVariables.NOT_ENOUGH_CURRENCY_DYNAMIC_ENABLED.Value && IncentivizeManager.IsVideoAvailable && get_variant_count(KingdomManager.ActiveLineage, variant) < VARIANT_LIMIT;
			switch (variant)
			{
			case Variant.Building:
				return video_variant_allowed && ShowSource == UIShowSource.PopupNotEnoughCurrencySoftButtonBuilding && currentBuilding != null;
			case Variant.Milestone:
				return video_variant_allowed && ShowSource == UIShowSource.PopupNotEnoughCurrencySoftButtonMilestone && currentBuilding != null;
			case Variant.Quest:
				return video_variant_allowed && (ShowSource == UIShowSource.WidgetScrollableQuestButtonSkip || ShowSource == UIShowSource.WidgetScrollableQuestButtonSkipToken);
			case Variant.CurrencySoft:
				return video_variant_allowed && (ShowSource == UIShowSource.PopupNotEnoughCurrencySoftButtonBuilding || ShowSource == UIShowSource.PopupNotEnoughCurrencySoftButtonMilestone || ShowSource == UIShowSource.PopupNotEnoughCurrencySoftButtonExchange || ShowSource == UIShowSource.WidgetProductShopCurrencySoftOne || ShowSource == UIShowSource.WidgetProductShopCurrencySoftTwo);
			default:
				return false;
			}
		}
		}
	}

	/// <summary>
	/// Houses use their own description key, and the text is skipped when no current building
	/// exists.
	/// </summary>
	private void populate_building()
	{
		NGUITools.SetActive(m_display_building, true);
		set_building_sprite();
		BuildingBase currentBuilding = PopupNotEnoughCurrencySoft.CurrentBuilding;
		if (!(currentBuilding == null))
		{
			UIHelper.set_loc(m_label_description, (currentBuilding.BuildingType == BuildingType.House) ? "DESCRIPTION_GET_FREE_HOUSE" : "DESCRIPTION_GET_FREE", currentBuilding.DisplayName);
		}
	}

	private void populate_currency_premium()
	{
		NGUITools.SetActive(m_display_currency_premium, true);
		UIHelper.set_loc(m_label_description, "DESCRIPTION_CURRENCY_PREMIUM_VIDEO_OFFER", ABVariables.NOT_ENOUGH_CURRENCY_PREMIUM_VIDEO_AMOUNT.Value);
	}

	private void populate_currency_soft()
	{
		NGUITools.SetActive(m_display_currency_soft, true);
		PlayerResourceType playerResourceType = KingdomManager.CURRENCY_SOFT[KingdomManager.ActiveLineage];
		// Uses the same half-hour income formula as on_incent_complete, so the offer text matches
		// the payout.
		PlayerResourceDelta playerResourceDelta = new PlayerResourceDelta(playerResourceType, BuildingManager.IncomePerSecondNoTimedBonus * 3600.0 * 0.5);
		UIHelper.set_loc(m_label_description, "DESCRIPTION_GET_FREE", StringDefinitions.build_string(playerResourceDelta));
	}

	private void populate_default()
	{
		NGUITools.SetActive(m_display_default, true);
	}

	/// <summary>
	/// Records the festival product's variant in ProductVariant after refreshing the product.
	/// </summary>
	private void populate_festival()
	{
		NGUITools.SetActive(m_display_festival, true);
		PriceTier price_tier = ProductManager.get_price_tier(ProductTier.Zero);
		ProductIAPCurrencyPremium product_festival = ProductManager.get_product_festival(price_tier);
		product_festival.refresh();
		ProductVariant = product_festival.ProductVariant;
		m_widget_product_festival.populate(product_festival);
	}

	private void populate_milestone()
	{
		NGUITools.SetActive(m_display_milestone, true);
		set_building_sprite();
		BuildingBase currentBuilding = PopupNotEnoughCurrencySoft.CurrentBuilding;
		if (!(currentBuilding == null))
		{
			UIHelper.set_loc(m_label_description, "DESCRIPTION_UPGRADE_FREE", currentBuilding.DisplayName);
		}
	}

	private void populate_quest()
	{
		NGUITools.SetActive(m_display_quest, true);
		UIHelper.set_loc(m_label_description, "DESCRIPTION_QUEST_SKIP_FREE");
	}

	private void populate_starter_pack()
	{
		NGUITools.SetActive(m_display_starter_pack, true);
		m_widget_product_starter_pack.populate(StarterPack.Product);
	}

	/// <summary>
	/// Hides every panel and restores the default texts, then enables only the panel for
	/// CurrentVariant. When CurrentVariant is Invalid, only the defaults are shown.
	/// </summary>
	private void refresh()
	{
		NGUITools.SetActive(m_button_debug, DebugManager.IsDebugBuild);
		NGUITools.SetActive(m_display_building, false);
		NGUITools.SetActive(m_display_currency_premium, false);
		NGUITools.SetActive(m_display_currency_soft, false);
		NGUITools.SetActive(m_display_default, false);
		NGUITools.SetActive(m_display_festival, false);
		NGUITools.SetActive(m_display_milestone, false);
		NGUITools.SetActive(m_display_quest, false);
		NGUITools.SetActive(m_display_starter_pack, false);
		UIHelper.set_value(m_label_title, Localization.Get("TITLE_NOT_ENOUGH_CURRENCY_PREMIUM"));
		UIHelper.set_value(m_label_description, Localization.Get("DESCRIPTION_NOT_ENOUGH_CURRENCY_PREMIUM"));
		switch (CurrentVariant)
		{
		case Variant.Building:
			populate_building();
			break;
		case Variant.CurrencySoft:
			populate_currency_soft();
			break;
		case Variant.CurrencyPremium:
			populate_currency_premium();
			break;
		case Variant.Default:
			populate_default();
			break;
		case Variant.Festival:
			populate_festival();
			break;
		case Variant.Milestone:
			populate_milestone();
			break;
		case Variant.Quest:
			populate_quest();
			break;
		case Variant.StarterPack:
			populate_starter_pack();
			break;
		}
	}

	/// <summary>
	/// Clears the icon first so no earlier sprite stays when there is no building or no kingdom
	/// definition. Franchises use their own sprite, and other buildings use their kingdom's sprite.
	/// </summary>
	private void set_building_sprite()
	{
		UIHelper.set_sprite(m_icon_building, string.Empty);
		BuildingBase currentBuilding = PopupNotEnoughCurrencySoft.CurrentBuilding;
		if (currentBuilding == null)
		{
			return;
		}
		if (currentBuilding.BuildingType == BuildingType.Franchise)
		{
			UIHelper.set_sprite(m_icon_building, currentBuilding.DefinitionBase.SpriteName);
			return;
		}
		KingdomDefinition kingdom_definition = KingdomManager.get_kingdom_definition(currentBuilding.KingdomType);
		if (kingdom_definition != null)
		{
			UIHelper.set_sprite(m_icon_building, kingdom_definition.SpriteName);
		}
	}

	/// <summary>
	/// Starts from a cleared static state.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		clear();
	}

	/// <summary>
	/// The numeric values do not follow the display priority, which comes from VARIANT_WATERFALL.
	/// </summary>
	public enum Variant
	{
		Invalid = -1,
		Building = 0,
		CurrencyPremium = 1,
		CurrencySoft = 2,
		Default = 3,
		Festival = 4,
		Milestone = 5,
		Quest = 6,
		StarterPack = 7
	}
}
