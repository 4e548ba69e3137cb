/*
 * Offers the player ways to cover a shortfall of the active soft currency: pay premium currency
 * for the missing amount, take a fixed video reward, or switch to the profit boost popup. A caller
 * shows it with a PlayerResourceDelta and optionally a WidgetMapBuildingInfo, and invoke_show
 * stores these in statics that CurrencyShortfall, CurrentBuilding and populate_default read.
 * on_show_start then picks a variant, counts it and fills the UI. Variants are tried in waterfall
 * order, and daily counters per lineage kept in SaveSystem cap the video variant. A finished video
 * stores the reward and sets IsPending, so the next show_if_pending reopens the popup and
 * on_show_start hands the reward off and closes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//--------------------------------------------------------------------------
public class PopupNotEnoughCurrencySoft : PopupBase
{
   //-----------------------------------------------------------------------
   public enum Variant
   {
      /// <summary>
      /// Invalid means no variant is chosen yet; assign_variant only runs the waterfall while
      /// CurrentVariant is Invalid, so resetting to it forces a fresh choice.
      /// </summary>
      Invalid = -1,
      Default,
      Incent
   }

   /// <summary>
   /// Order of preference: assign_variant takes the first entry that is_variant_available accepts.
   /// Default is accepted unconditionally, so ending the list with it means the search always finds
   /// a variant.
   /// </summary>
   private static readonly Variant[] VARIANT_WATERFALL = { Variant.Incent, Variant.Default };

   /// <summary>
   /// Formatted with the lineage and variant names from EnumCache, giving one daily counter per
   /// lineage and variant pair; get_variant_save_key caches the results.
   /// </summary>
   private const string SAVE_KEY_VARIANT_COUNT = "PopupNotEnoughCurrencySoft::VariantCount{0}{1}";
   private const string SAVE_KEY_VARIANT_TIME_RESET = "PopupNotEnoughCurrencySoft::TimeVariantReset";
   /// <summary>
   /// Daily cap for variants other than Default: one is offered only while its count is 0, 1 or 2,
   /// and the showing that raises the count to 3 is the last one until the reset.
   /// </summary>
   private const int VARIANT_LIMIT = 3;

   [SerializeField] WidgetStarRarity m_widget_star_rarity;
   [SerializeField] UIButton m_button_debug;
   [SerializeField] UILabel m_label_incent;
   [SerializeField] UILabel m_label_price;
   [SerializeField] UILabel m_label_profit_boost;
   [SerializeField] UILabel m_label_profit_boost_duration;
   [SerializeField] UILabel m_label_profit_boost_multiplier;
   [SerializeField] UILabel m_label_title;
   [SerializeField] GameObject m_display_profit_boost_bonus;
   [SerializeField] GameObject m_display_profit_boost_none;
   [SerializeField] GameObject m_display_profit_boost_bronze;
   [SerializeField] GameObject m_display_profit_boost_silver;
   [SerializeField] GameObject m_display_profit_boost_gold;
   [SerializeField] GameObject m_display_profit_boost_platinum;
   [SerializeField] GameObject m_display_incent_offer;
   [SerializeField] UILabel[] m_label_description;

   /// <summary>
   /// Premium cost of the full requested soft amount, set by populate_default and charged by
   /// purchase.
   /// </summary>
   PlayerResourceDelta m_exchange_price;
   /// <summary>
   /// Set by a finished video; while it is non-null, the next showing hands it to PopupManager
   /// instead of displaying offers.
   /// </summary>
   RewardPlayerResource m_incent_reward;
   /// <summary>
   /// Variant picked with the debug button, used once by assign_variant and then put back to
   /// Invalid.
   /// </summary>
   Variant m_variant_debug = Variant.Invalid;

   /// <summary>
   /// Cache of formatted save keys, from lineage to variant to key, shared by every instance.
   /// </summary>
   private static Dictionary<LineageType, Dictionary<Variant, string>> s_save_keys = new Dictionary<LineageType, Dictionary<Variant, string>>(4);
   /// <summary>
   /// The requested change passed to show. It is static so CurrencyShortfall and the purchase flow
   /// can read it, and it stays set across a reshow with no arguments.
   /// </summary>
   private static PlayerResourceDelta s_player_resource_delta = null;
   /// <summary>
   /// Building widget the shortfall came from, or null; upgrade_building clears it after a free
   /// upgrade succeeds.
   /// </summary>
   private static WidgetMapBuildingInfo s_widget_building_info = null;

   //-----------------------------------------------------------------------
   public static Action Callback
   {
      // Run by purchase after the shortfall is covered; clear sets it to null, so a dismiss or the
      // profit boost route never runs it.
      get; set;
   }

   //-----------------------------------------------------------------------
   public static BuildingBase CurrentBuilding
   {
      get { return (s_widget_building_info != null) ? s_widget_building_info.Building : null; }
   }

   //-----------------------------------------------------------------------
   public static Variant CurrentVariant
   {
      // Static so other code can read which offer is on screen; clear and invoke_show reset it to
      // Invalid.
      get; private set;
   }

   //-----------------------------------------------------------------------
   public static double CurrencyShortfall
   {
      // Requested amount minus what the player holds of that resource; for example 500 requested
      // with 320 held gives 180. It is zero or negative when the player has enough, and 0 when no
      // request is stored.
      get { return (s_player_resource_delta != null) ? s_player_resource_delta.Amount - PlayerResourceManager.get_amount(s_player_resource_delta.PlayerResourceType) : 0; }
   }

   //------------------------------------------------------------------------------
   private double TimeVariantReset
   {
      // get_variant_count compares this against Main.CurrentTime to zero the counters once it has
      // passed.
      get { return SaveSystem.get_double(SAVE_KEY_VARIANT_TIME_RESET); }
      set { SaveSystem.set_double(SAVE_KEY_VARIANT_TIME_RESET, value); }
   }

   //-----------------------------------------------------------------------
   public static PriceStatus PriceStatus
   {
      // populate_default sets this to Affordable or NotAffordable from the premium price;
      // invoke_show resets it to Invalid.
      get;
      private set;
   }

   //-----------------------------------------------------------------------
   public static bool IsPending
   {
      // Set when a video completes, so that show_if_pending can reopen the popup to deliver the
      // reward.
      get; set;
   }

   //-----------------------------------------------------------------------
   public static bool IsDeclined
   {
      // True once the player closes with the dismiss button; reset on every show that carries
      // arguments.
      get; private set;
   }

   //------------------------------------------------------------------------------
   public static bool upgrade_building()
   {
      // Returns false when no building was passed or when this method has already upgraded it.
      if (CurrentBuilding == null)
      {
         return false;
      }

      if (!s_widget_building_info.upgrade_building_for_free())
      {
         return false;
      }

      // Dropping the widget makes CurrentBuilding null, so a second call returns false instead of
      // upgrading again.
      s_widget_building_info = null;
      return true;
   }

   //-----------------------------------------------------------------------
   public static bool show_if_pending(UIShowSource source)
   {
      if (!IsPending)
      {
         return false;
      }

      PopupManager.show<PopupNotEnoughCurrencySoft>(source);
      // The flag is cleared only after the show is requested, so each request is consumed once.
      IsPending = false;
      return true;
   }

   //-----------------------------------------------------------------------
   public override void show(params object[] args)
   {
      // Arguments mean a fresh request: the delta and the building widget are pulled out by type
      // and the static state is reset. With no arguments the earlier statics are kept, which is
      // how show_if_pending reopens the popup to deliver a video reward.
      if(args.Length > 0)
      {
         invoke_show(GameHelperTycoon.get<PlayerResourceDelta>(args), GameHelperTycoon.get<WidgetMapBuildingInfo>(args), args);
      }
      else
      {
         base.show(args);
      }
   }

   //-----------------------------------------------------------------------
   public override bool on_incent_complete(int points = 0)
   {
      // A video reward is accepted only when the incent offer was the one showing and points are
      // positive.
      if (CurrentVariant != Variant.Incent)
      {
         return false;
      }

      if (points <= 0)
      {
         return false;
      }

      // Uses the same 1800 amount and bronze tier that populate_incent advertises; on_show_start
      // consumes it on the next showing.
      m_incent_reward = new RewardPlayerResource(KingdomManager.ActiveCurrencySoft, 1800f, RewardSource.VideoNEC, TierType.Bronze);
      IsPending = true;

      return true;
   }

   //-----------------------------------------------------------------------
   public override void on_dismiss_click()
   {
      // clear runs before the base dismiss, so Callback is dropped and never fires for a declined
      // offer.
      clear();

      IsDeclined = true;

      base.on_dismiss_click();
   }

   //-----------------------------------------------------------------------
   public void on_debug_click()
   {
      if(DebugManager.IsReleaseBuild)
      {
         return;
      }

      // Debug cycle: from the last waterfall entry it wraps to the first, otherwise it searches
      // forward for the next available variant. When CurrentVariant is Invalid, IndexOf gives -1,
      // so the search starts at index 0.
      if (VARIANT_WATERFALL.last() == CurrentVariant)
      {
         CurrentVariant = Variant.Invalid;
         m_variant_debug = VARIANT_WATERFALL.first();
      }
      else
      {
         int current_index = Array.IndexOf(VARIANT_WATERFALL, CurrentVariant) + 1;

         for(int i = current_index; i < VARIANT_WATERFALL.Length; ++i)
         {
            Variant variant = VARIANT_WATERFALL[i];

            if (is_variant_available(variant))
            {
               // Resetting CurrentVariant stops assign_variant from returning early, so it chooses
               // again.
               CurrentVariant = Variant.Invalid;
               m_variant_debug = variant;
               break;
            }
         }
      }

      // The wrapped-to first entry was not checked above. An unavailable pick is dropped, and
      // assign_variant then falls back to the waterfall; for example a wrap from Default to Incent
      // with no video ready ends on Default.
      if(!is_variant_available(m_variant_debug))
      {
         m_variant_debug = Variant.Invalid;
      }

      assign_variant();
      refresh();
   }

   //-----------------------------------------------------------------------
   public void on_profit_boost_bonus_click()
   {
      // Drops the callback and the pending reward before switching to the profit boost popup.
      clear();
      dismiss();
      PopupManager.show<PopupProfitBoost>(UIShowSource.PopupNotEnoughCurrencySoftButtonProfitBoostBonus);
   }

   //-----------------------------------------------------------------------
   public void on_soft_for_premium_click()
   {
      // Source passed to the follow-up popup: exchange when there is no building or no upgrade
      // info, convert-purchase for a level 0 building, and convert-upgrade otherwise.
      BuildingBase.UpgradeInfo upgrade_info = (CurrentBuilding != null) ? CurrentBuilding.get_upgrade_info(UpgradeMode.One) : null;
      UIShowSource source = UIShowSource.PopupNotEnoughCurrencySoftButtonExchange;

      if (upgrade_info != null)
      {
         source = (CurrentBuilding.Level == 0) ? UIShowSource.PopupNotEnoughCurrencySoftButtonConvertPurchase : UIShowSource.PopupNotEnoughCurrencySoftButtonConvertUpgrade;
      }

      // Without enough premium currency the player is sent to the premium shortfall popup with the
      // same price, and this popup closes.
      if (!PlayerResourceManager.has_amount(m_exchange_price))
      {
         PopupManager.show<PopupNotEnoughCurrencyPremium>(m_exchange_price, source);
         dismiss();
         return;
      }

      // Prices of 30 premium or more go through a confirmation popup whose confirm calls purchase;
      // cheaper prices buy at once.
      if (m_exchange_price.Amount >= 30)
      {
         confirm_purchase();
      }
      else
      {
         purchase();
      }
   }

   //-----------------------------------------------------------------------
   protected override void on_show_start()
   {
      base.on_show_start();

      // Copied before clear, which nulls the field.
      RewardPlayerResource incent_reward = m_incent_reward;

      // With no pending video reward, a normal showing picks the variant, counts it toward the
      // daily limit, then fills the UI. The order matters because increment_variant_count counts
      // CurrentVariant.
      if(incent_reward == null)
      {
         assign_variant();
         increment_variant_count();
         refresh();
         return;
      }

      // Delivering a video reward: state is cleared and the popup closes before PopupManager
      // handles the reward.
      clear();
      dismiss();
      PopupManager.handle_reward(incent_reward, false, source:UIShowSource.PopupNotEnoughCurrencySoftButtonIncent);
   }

   //-----------------------------------------------------------------------
   protected override void purchase()
   {
      // Add any Soft Currency shortage 
      if (CurrencyShortfall > 0)
      {
         PlayerResourceType soft_currency_type = KingdomManager.CURRENCY_SOFT[KingdomManager.ActiveLineage];
         // The shortfall is read before add_amount changes the balance, so exactly the missing
         // amount is granted and the premium price is then removed; for example 180 short grants
         // 180 soft. When nothing is short, no currency moves, but Callback still runs.
         PlayerResourceManager.add_amount(soft_currency_type, CurrencyShortfall, PlayerResourceSource.NotEnoughCurrency);
         PlayerResourceManager.remove_amount(m_exchange_price, PlayerResourceSource.NotEnoughCurrency);
      }

      // Runs the caller's continuation before clear drops it.
      Callback?.Invoke();
      clear();
      dismiss();
   }

   //-----------------------------------------------------------------------
   void assign_variant()
   {
      // A stored video reward forces Incent ahead of every other rule.
      if (m_incent_reward != null)
      {
         CurrentVariant = Variant.Incent;
         return;
      }

      // With the dynamic test off only Default is used, and debug picks are ignored.
      if(!ABVariables.NOT_ENOUGH_CURRENCY_DYNAMIC_ENABLED.Value)
      {
         CurrentVariant = Variant.Default;
         return;
      }

      // A debug pick applies once and is then cleared.
      if (DebugManager.IsDebugBuild && (m_variant_debug != Variant.Invalid))
      {
         CurrentVariant = m_variant_debug;
         m_variant_debug = Variant.Invalid;
      }

      // A variant that is already chosen is kept; the waterfall only runs after CurrentVariant has
      // been reset to Invalid, as invoke_show, clear and on_debug_click do.
      if (CurrentVariant != Variant.Invalid)
      {
         return;
      }

      for (int i = 0; i < VARIANT_WATERFALL.Length; ++i)
      {
         Variant variant = VARIANT_WATERFALL[i];

         if (is_variant_available(variant))
         {
            CurrentVariant = variant;
            break;
         }
      }
   }

   //-----------------------------------------------------------------------
   void clear()
   {
      // Resets the shared static state and the pending reward together; Awake, the dismiss paths
      // and purchase call it.
      CurrentVariant = Variant.Invalid;
      Callback = null;
      m_incent_reward = null;
   }

   //-----------------------------------------------------------------------
   void confirm_purchase()
   {
      PlayerResourceType currency = KingdomManager.CURRENCY_SOFT[KingdomManager.ActiveLineage];
      // The message shows the soft amount gained and the premium price.
      string message = Localization.Format("DESCRIPTION_CONFIRM_PURCHASE", StringDefinitions.build_string(currency, CurrencyShortfall), StringDefinitions.build_string(m_exchange_price));

      PopupManager.show<PopupConfirmationPremium>(Localization.Get("TITLE_PURCHASE"), message, UIShowSource.PopupNotEnoughCurrencySoftButtonExchange);
      // Assigned after the show call; the confirmation popup runs purchase on confirm.
      PopupConfirmationPremium.OnConfirm = purchase;
   }

   //-----------------------------------------------------------------------
   int get_variant_count(LineageType lineage_type, Variant variant)
   {
      string save_key = null;

      // Daily reset: once the stored reset time has passed, it moves to Main.Midnight and the
      // counter of every lineage and variant is zeroed before the requested one is read.
      if (TimeVariantReset < Main.CurrentTime)
      {
         TimeVariantReset = Main.Midnight;

         for (int i = 0; i < EnumList.LINEAGE_TYPE.Length; ++i)
         {
            for (int j = 0; j < EnumList.POPUP_NOT_ENOUGH_CURRENCY_SOFT_VARIANT.Length; ++j)
            {
               save_key = get_variant_save_key(EnumList.LINEAGE_TYPE[i], EnumList.POPUP_NOT_ENOUGH_CURRENCY_SOFT_VARIANT[j]);
               SaveSystem.set_int(save_key, 0);
            }
         }
      }

      save_key = get_variant_save_key(lineage_type, variant);
      return SaveSystem.get_int(save_key, 0);
   }

   //-----------------------------------------------------------------------
   string get_variant_save_key(LineageType lineage_type, Variant variant)
   {
      Dictionary<Variant, string> lineage_save_keys = null;
      // Keys are built once per lineage and variant and then reused, so string.Format runs only on
      // first use.
      if (!s_save_keys.TryGetValue(lineage_type, out lineage_save_keys))
      {
         lineage_save_keys = new Dictionary<Variant, string>(5);
         s_save_keys[lineage_type] = lineage_save_keys;
      }

      string save_key = null;
      if (!lineage_save_keys.TryGetValue(variant, out save_key))
      {
         save_key = string.Format(SAVE_KEY_VARIANT_COUNT, EnumCache.LINEAGE_TYPE[lineage_type], EnumCache.POPUP_NOT_ENOUGH_CURRENCY_SOFT_VARIANT[variant]);
         lineage_save_keys[variant] = save_key;
      }

      return save_key;
   }

   //-----------------------------------------------------------------------
   void increment_variant_count()
   {
      LineageType lineage_type = KingdomManager.ActiveLineage;
      Variant variant = CurrentVariant;

      // The key is taken before get_variant_count, which may zero all counters on a daily reset.
      // The write then stores count plus one, for example 2 becomes 3, or 1 on a new day.
      string save_key = get_variant_save_key(lineage_type, variant);

      SaveSystem.set_int(save_key, get_variant_count(lineage_type, variant) + 1);
   }

   //-----------------------------------------------------------------------
   void invoke_show(PlayerResourceDelta player_resource_change_data, WidgetMapBuildingInfo widget_building_info, params object[] args)
   {
      // Resets the shared static state before base.show, because on_show_start reads
      // CurrentVariant, the delta and the building.
      CurrentVariant = Variant.Invalid;
      PriceStatus = PriceStatus.Invalid;
      IsDeclined = false;
      s_player_resource_delta = player_resource_change_data;
      s_widget_building_info = widget_building_info;

      base.show(args);
   }

   //-----------------------------------------------------------------------
   bool is_variant_available(PopupNotEnoughCurrencySoft.Variant variant)
   {
      // Default is always offered. Other variants need the dynamic test on, a video ready, no
      // profit boost bonus shown, and today's count under VARIANT_LIMIT.
      if (variant == Variant.Default)
      {
         return true;
      }

      if (!ABVariables.NOT_ENOUGH_CURRENCY_DYNAMIC_ENABLED.Value || !IncentivizeManager.IsVideoAvailable)
      {
         return false;
      }

      // The incent offer is withheld while the profit boost bonus display would be visible.
      if(is_profit_boost_bonus_visible())
      {
         return false;
      }

      return get_variant_count(KingdomManager.ActiveLineage, variant) < VARIANT_LIMIT;
   }

   //-----------------------------------------------------------------------
   bool is_profit_boost_visible()
   {
      LineageType lineage_type = KingdomManager.ActiveLineage;
      bool time_remaining = ProfitBoostManager.get_seconds_remaining(lineage_type) > 0;

      // Shown when no boost time remains, or when time remains but more additions can still be
      // made.
      return (!time_remaining || (ProfitBoostManager.get_num_additions_remaining(lineage_type) > 0));
   }

   //-----------------------------------------------------------------------
   bool is_profit_boost_bonus_visible()
   {
      ProfitBoostBonus.State state = ProfitBoostManager.get_bonus_state(KingdomManager.ActiveLineage);
      // Invalid counts as visible, as does Available.
      return ((state == ProfitBoostBonus.State.Invalid) || (state == ProfitBoostBonus.State.Available));
   }

   //-----------------------------------------------------------------------
   void populate_default()
   {
      // With no stored request, the labels and m_exchange_price keep their earlier values.
      if (s_player_resource_delta == null)
      {
         return;
      }

      // Assign variables
      PlayerResourceType soft_currency_type = KingdomManager.CURRENCY_SOFT[KingdomManager.ActiveLineage];
      // The premium price is converted from the full requested amount, not from the shortfall.
      double soft_currency_premium_amount = ProductManager.get_currency_premium_conversion(s_player_resource_delta.Amount);
      m_exchange_price = new PlayerResourceDelta(PlayerResourceType.CurrencyPremium, soft_currency_premium_amount);
      PriceStatus = (PlayerResourceManager.has_amount(m_exchange_price)) ? PriceStatus.Affordable : PriceStatus.NotAffordable;

      UIHelper.set_loc(m_label_title, "TITLE_NOT_ENOUGH", StringDefinitions.DISPLAY_NAMES_PLAYER_RESOURCE_PLURAL[soft_currency_type]);
      // The description shows the player's current soft balance and the premium price.
      UIHelper.set_loc(m_label_description, "DESCRIPTION_NOT_ENOUGH_CURRENCY_SOFT", StringDefinitions.build_string(soft_currency_type, PlayerResourceManager.get_amount(soft_currency_type)), StringDefinitions.double_to_string(soft_currency_premium_amount));
      UIHelper.set_value(m_label_price, soft_currency_premium_amount);
   }

   //-----------------------------------------------------------------------
   void populate_incent()
   {
      // Runs after refresh has hidden the offer, so the panel is on only for the Incent variant.
      NGUITools.SetActive(m_display_incent_offer, true);
      PlayerResourceType soft_currency_type = KingdomManager.CURRENCY_SOFT[KingdomManager.ActiveLineage];

      // Built only to format the advertised amount; on_incent_complete creates the reward that is
      // actually granted.
      RewardPlayerResource reward = new RewardPlayerResource(soft_currency_type, 1800f, RewardSource.VideoNEC, TierType.Bronze);
      UIHelper.set_loc(m_label_incent, "DESCRIPTION_GET_FREE", StringDefinitions.build_string(reward.PlayerResourceDelta));
   }

   //-----------------------------------------------------------------------
   void refresh()
   {
      // The debug button is hidden outside debug builds, and the incent panel is reset on each
      // refresh before the variant decides.
      NGUITools.SetActive(m_button_debug, DebugManager.IsDebugBuild);
      NGUITools.SetActive(m_display_incent_offer, false);
      populate_default();

      if(CurrentVariant == Variant.Incent)
      {
         populate_incent();
      }

      refresh_profit_boost();
   }

   //-----------------------------------------------------------------------
   void refresh_profit_boost()
   {
      // All tier displays are hidden first, so only the one that matches the current tier is left
      // on.
      NGUITools.SetActive(m_display_profit_boost_bonus, false);
      NGUITools.SetActive(m_display_profit_boost_none, false);
      NGUITools.SetActive(m_display_profit_boost_bronze, false);
      NGUITools.SetActive(m_display_profit_boost_silver, false);
      NGUITools.SetActive(m_display_profit_boost_gold, false);
      NGUITools.SetActive(m_display_profit_boost_platinum, false);

      if (!is_profit_boost_visible())
      {
         return;
      }

      bool visible = is_profit_boost_bonus_visible();
      NGUITools.SetActive(m_display_profit_boost_bonus, visible);
      // The tier falls to None when the bonus is not visible or there is no bonus object, which
      // turns on the none display.
      TierType tier = (visible && (ProfitBoostManager.ProfitBoostBonus != null)) ? ProfitBoostManager.ProfitBoostBonus.TierType : TierType.None;

      switch (tier)
      {
         case TierType.None: NGUITools.SetActive(m_display_profit_boost_none, true); break;
         case TierType.Bronze: NGUITools.SetActive(m_display_profit_boost_bronze, visible); break;
         case TierType.Silver: NGUITools.SetActive(m_display_profit_boost_silver, visible); break;
         case TierType.Gold: NGUITools.SetActive(m_display_profit_boost_gold, visible); break;
         case TierType.Platinum: NGUITools.SetActive(m_display_profit_boost_platinum, visible); break;
      }

      // Labels are filled in every visible case, keyed by tier, including None.
      UIHelper.set_value(m_label_profit_boost, StringDefinitions.DISPLAY_NAMES_PROFIT_BOOST_BONUS[tier]);
      UIHelper.set_value(m_label_profit_boost_duration, StringDefinitions.build_timer(ProfitBoostManager.get_duration(KingdomManager.ActiveLineage)));
      UIHelper.set_loc(m_label_profit_boost_multiplier, "LABEL_PROFIT_MULTIPLIER", StringDefinitions.double_to_string(ProfitBoostManager.get_multiplier(KingdomManager.ActiveLineage, true)));

      if (m_widget_star_rarity != null)
      {
         m_widget_star_rarity.populate(tier);
      }
   }

   //-----------------------------------------------------------------------
   protected override void Awake()
   {
      base.Awake();
      // Starts each instance with no variant, no callback and no pending reward.
      clear();
   }
}
