#if SW_UNITY_AUTOMATION
using System;
using System.Collections.Generic;
using System.IO;
using UI.Menu3.Cards;
using UnityEngine;
using TapjoyUnity;

/// <summary>
/// Automation menu controller for the Tycoon game.  See AutomationDataRequestMenu.cs
/// for syntax definition and rules
/// </summary>
public class AutomationDataRequestMenuTycoon : AutomationDataRequestMenu
{
    private const string KEY_POLL_HUD = "PollHUD";
    private const string KEY_POLL_POPUPS = "PollPopups";
    private const string KEY_POLL_SCREENS = "PollScreens";
    private const string KEY_POLL_TOASTS = "PollToasts";
    private const string KEY_OUTPUT_LOC = "ResourcesOutputLocation";
    private const string RESOURCE_OUTPUT_FILE_NAME = "Resources.txt";

    private void Awake()
    {
        if(Singleton<Automation>.Instance.IsEnabled)
            return;

        Destroy(this);
    }

    protected override void Start()
    {
        base.Start();

        add_menu_item(KEY_POLL_HUD, AutomationDumpManager.poll_hud);
        add_menu_item(KEY_POLL_POPUPS, AutomationDumpManager.poll_popups);
        add_menu_item(KEY_POLL_SCREENS, AutomationDumpManager.poll_screens);
        add_menu_item(KEY_POLL_TOASTS, AutomationDumpManager.poll_toasts);
    }

    protected override Dictionary<string, object> on_general_status_menu()
    {
        Dictionary<string, object> settings_json = new Dictionary<string, object>
        {
            { "NotificationsEnabled" , NotificationsManager.Instance.NotificationsEnabled },
        };

        Dictionary<string, object> data = new Dictionary<string, object>
        {
            { "Settings", settings_json },
            { "TapjoyConnectivity", Tapjoy.IsConnected },
            { "GoogleConnected" , GCGooglePlayGamesManager.Instance.IsLoggedIn },
            { "NetworkConnectivity", NetworkStateManager.isConnected },
        };

        return data;
    }

    protected override Dictionary<string, object> on_resources_menu()
    {
        Dictionary<string, object> data = new Dictionary<string, object>();            
        add_general_details(data);
        add_lineage_data(data);
        add_kingdom_data(data);
        add_advisors_data(data);
        add_advisors_gacha_data(data);
        add_franchise_categories_data(data);
        add_vip_data(data);
        add_profit_boost_data(data);
        add_lucky_event_data(data);
        add_franchise_data(data);
        add_achievement_data(data);
        add_starter_pack_data(data);
        add_welcome_back_dialog_data(data);
        add_crate_keys_data(data);
        add_shop_data(data);
        add_gold_empire_data(data);
        add_offerwall_data(data);
        add_menu_notifications_data(data);

        string file_location = export_file_simple(RESOURCE_OUTPUT_FILE_NAME, data);
        
        Dictionary<string, object> menu_data = new Dictionary<string, object>
        {
            { KEY_OUTPUT_LOC, file_location },
        };

        return menu_data;
    }

    
    private string export_file_simple( string file_name, Dictionary<string, object> data_to_write)
    {
        string file_path = Path.Combine(Singleton<QAToolkit>.Instance.QAToolkitPath, file_name);
        if(!Directory.Exists(Singleton<QAToolkit>.Instance.QAToolkitPath))
        {
            try
            {
                Directory.CreateDirectory(Singleton<QAToolkit>.Instance.QAToolkitPath);
            } 
            catch(Exception) 
            {
                return string.Empty;
            }
        }

        try
        {
            File.WriteAllText(file_path, data_to_write.to_json());
        } 
        catch(Exception)
        {
            return string.Empty;
        }

        return file_path;
    }

    private void add_general_details(IDictionary<string, object> data)
    {
        data.Add("TapsThisSession", TapManager.NumHouseTapsThisSession);
        data.Add("TotalTaps", Statistics.get_num_taps_house());
        data.Add("TotalCriticalTaps", Statistics.get_num_crit_taps());
        data.Add("TotalPrestiges", Statistics.get_num_prestiges());
        data.Add("TotalBusinessesPurchased", Statistics.get_num_purchases(BuildingType.Franchise));
        data.Add("TotalHousesPurchased", Statistics.get_num_purchases(BuildingType.House));
        data.Add("IsTimeCheater", Main.IsTimeCheater);
        data.Add("NumberFormat", EnumCache.NUMBER_FORMAT[UIManager.NumberFormat]);
        
        // social
        data.Add("FacebookIsLoggedIn", GCFacebookManager.Instance.IsLoggedIn);        
        data.Add("GoogleIsLoggedIn", GCGooglePlayGamesManager.Instance.IsLoggedIn);

        // premium currency
        data.Add("AcquiredPremiumCurrency", Statistics.get_num_acquired(PlayerResourceType.CurrencyPremium));
        data.Add("SpentPremiumCurrency", Statistics.get_num_spent(PlayerResourceType.CurrencyPremium));
        data.Add("CurrentPremiumCurrency", PlayerResourceManager.get_amount(PlayerResourceType.CurrencyPremium));
        data.Add("MaxPremiumCurrency", Statistics.get_max_amount(PlayerResourceType.CurrencyPremium));

        // player level
        data.Add("PlayerLevel", PlayerManager.Level);
        
        // videos
        data.Add("VideosCompleted", Statistics.NumVideosCompleted);

        // shop
        data.Add("CompletedIAPCount", ProductManager.num_purchases<ProductIAPCurrencyPremium>());
        data.Add("HighestIAPUSD", ProductManager.HighestIAPUSD);        
        data.Add("TotalIAPUSD", ProductManager.TotalIAPUSD);
        
        // localization
        data.Add("Language", UIManager.Language);
        
        data.Add("SecondsSinceInstall", Main.SecondsSinceInstall);
        data.Add("InstallVersion", AppInfo.Instance.Version);
    }

    private void add_lineage_data(IDictionary<string, object> data)
    {
        Dictionary<string, object> lineage_data = new Dictionary<string, object>();

        for(int i = 1; i < EnumList.LINEAGE_TYPE.Length; ++i)
        {
            LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
            lineage_data[EnumCache.LINEAGE_TYPE[lineage_type]] = get_individual_lineage_data(lineage_type);
        }

        data.Add("LineageData", lineage_data);
    }

    private Dictionary<string, object> get_individual_lineage_data(LineageType lineage_type)
    {
        Dictionary<string, object> lineage_data = new Dictionary<string, object>();
        lineage_data["ActiveLineage"] = EnumCache.LINEAGE_TYPE[lineage_type];
        lineage_data["CurrentIncomeSoft"] = Statistics.get_statistic(lineage_type, StatisticType.CurrentIncomeSoft);
        
        Dictionary<string, object> lineage_unlock_data = new Dictionary<string, object>
        {
            { "IsAvailable", KingdomManager.is_lineage_available(lineage_type) },
            { "IsUnlocked",  KingdomManager.is_kingdom_unlocked(KingdomManager.get_transition_to(lineage_type)) },
            { "IsPurchased", KingdomManager.is_lineage_unlocked(lineage_type) },
        };
        PlayerResourceType player_resource_type = KingdomManager.CURRENCY_SOFT[lineage_type];
        Dictionary<string, object> currency_soft = new Dictionary<string, object>
        {
            { "SoftCurrencyAmount", PlayerResourceManager.get_amount(player_resource_type) },
            { "SoftCurrencyMax", Statistics.get_max_amount(player_resource_type) },
        };
        
        lineage_data["Accessibility"] = lineage_unlock_data;
        lineage_data[EnumCache.PLAYER_RESOURCE_TYPE[player_resource_type]] = currency_soft;
        lineage_data["AdvisorIncomePerSecond"] = BuildingManager.IncomePerSecond - BuildingManager.IncomePerSecondNoAdvisors;
        
        List<string> prestige_potency_advisor_names = new List<string>();
        int advisors_count = AdvisorManager.get_num_active_advisors(lineage_type);
        for(int i = 0; i < advisors_count; ++i)
        {
            AdvisorBase advisor = AdvisorManager.get_active_advisor(lineage_type, i);
            if(advisor != null
                && advisor.has_perk_type(PerkType.PrestigePotency))
            {
                prestige_potency_advisor_names.Add(advisor.DisplayName);
            }
        }
        
        PlayerResourceType player_resource_prestige = KingdomManager.CURRENCY_PRESTIGE[lineage_type];
        Dictionary<string, object> currency_prestige = new Dictionary<string, object>
        {
            { "CurrencyPrestigeAmount", PlayerResourceManager.get_amount(player_resource_prestige) },
            { "PotentialCurrencyPrestige", PlayerManager.get_potential_currency_prestige(lineage_type, useDebugPerks: true, exclude_prestige_perk_eligibility: true,exclude_transition_time_requirement: true, exclude_advisors: true) },
            { "BasePrestigePotential", PlayerManager.get_potential_currency_prestige(lineage_type, useDebugPerks: false, exclude_prestige_perk_eligibility: false, exclude_transition_time_requirement: false, exclude_advisors: true) },
            { "PrestigePotencyAdvisors", prestige_potency_advisor_names },
            { "PrestigeIncomeBonus", PlayerManager.get_prestige_income_bonus(lineage_type) },
        };

        lineage_data[EnumCache.PLAYER_RESOURCE_TYPE[player_resource_prestige]] = currency_prestige;

        int soft_currency_amount_start_after_prestige = PlayerManager.calculate_soft_currency_amount_start_after_prestige(lineage_type);
        lineage_data["SoftCurrencyAfterPrestige"] = soft_currency_amount_start_after_prestige;
        lineage_data["Shop"] = get_lineage_shop_data(lineage_type);        
        return lineage_data;
    }
    
    private Dictionary<string, object> get_lineage_shop_data(LineageType lineage_type)
    {
        Dictionary<string, object> lineage_shop = new Dictionary<string, object>();

        List<ProductShop> products = ProductManager.get_available_products_shop();
        for(int i = 0; i < products.Count; ++i)
        {    
            ProductShop product = products[i];
            Dictionary<string, object> product_data = new Dictionary<string, object>{
                { "IsAvailable", product.IsAvailable && product.Amount > 0 },
                { "PremiumCurrencyCost", product.Price.Amount },
            };
            
            if(product is ProductShopAdvisor)
            {
                ProductShopAdvisor advisor_product = product as ProductShopAdvisor;
                product_data["AdvisorName"] = advisor_product.Advisor.DisplayName;
            }
            else if(product is ProductShopCurrencyPrestige)
            {
                product_data["PotentialCurrencyPrestige"] = PlayerManager.get_potential_currency_prestige(lineage_type, useDebugPerks: true, exclude_prestige_perk_eligibility: true, exclude_transition_time_requirement: true, exclude_advisors: true);
            }
            else if(product is ProductShopCurrencySoft)
            {
                ProductShopCurrencySoft soft_product = product as ProductShopCurrencySoft;
                product_data["SoftCurrencyAmount"] = soft_product.Amount;
            }
            else if(product is ProductShopMidasTap)
            {
                product_data["MidasTierCurrent"] = TapManager.MidasTierCurrent;
            }
            else if(product is ProductShopIncomeMultiplier)
            {
                ProductShopIncomeMultiplier income_multiplier_product = product as ProductShopIncomeMultiplier;
                product_data["IncomeMultiplierCurrent"] = PlayerResourceManager.get_amount(KingdomManager.INCOME_MULTIPLIER[lineage_type]);
                product_data["IncomeMultiplierIncrease"] = income_multiplier_product.Amount;
            }

            lineage_shop[product.DisplayName] = product_data;
        }

        return lineage_shop;
    }    

    private void add_kingdom_data(IDictionary<string, object> data)
    {
        Dictionary<string, object> kingdom_data = new Dictionary<string, object>();

        for(int i = 1; i < EnumList.KINGDOM_TYPE.Length; ++i)
        {
            KingdomType kingdom_type = EnumList.KINGDOM_TYPE[i];
            if(kingdom_type == KingdomType.ComingSoon)
                continue;

            kingdom_data[EnumCache.KINGDOM_TYPE[kingdom_type]] = get_individual_kingdom_data(kingdom_type);
        }

        data.Add("KingdomData", kingdom_data);
    }

    private Dictionary<string, object> get_individual_kingdom_data(KingdomType kingdom_type)
    {
        Dictionary<string, object> individual_kingdom_data = new Dictionary<string, object>();
        individual_kingdom_data["DisplayName"] = StringDefinitions.DISPLAY_NAMES_KINGDOM[kingdom_type];
        individual_kingdom_data["IncomePerSecond"] = BuildingManager.get_income_per_second(kingdom_type);

        LineageType lineage_type = KingdomManager.get_lineage_type(kingdom_type);
        individual_kingdom_data["LineageType"] = EnumCache.LINEAGE_TYPE[lineage_type];

        KingdomDefinition kingdom_def = KingdomManager.get_kingdom_definition(kingdom_type);
        Dictionary<string, object> kingdom_unlock_data = new Dictionary<string, object>
        {
            { "IsAvailable", KingdomManager.is_lineage_available(lineage_type) && !kingdom_def.IsDebugOnly },
            { "IsUnlocked",  kingdom_type <= KingdomManager.get_max_kingdom_unlocked(lineage_type) },
            { "IsPurchased", KingdomManager.is_kingdom_unlocked(kingdom_type) },
        };
        
        individual_kingdom_data["Accessibility"] = kingdom_unlock_data;

        BuildingHouse house_building = BuildingManager.get_house(kingdom_type);
        individual_kingdom_data["HouseLevel"] = house_building.Level;
        individual_kingdom_data["HouseVisualTier"] = house_building.VisualTier;

        List<BuildingFranchise> franchises = BuildingManager.get_franchises(kingdom_type);        
        int gilded_level = 0;
        int gilded_level_max = 0;
        for(int i = 0; i < franchises.Count; ++i)
        {
            gilded_level += franchises[i].GildedLevel;
            gilded_level_max += franchises[i].Definition.MaxGildedLevel;
        }
        
        AdvisorBase gold_empire_advisor = GoldEmpireManager.get_advisor(kingdom_type);
        string gold_empire_reward_id = null;
        bool is_gold_empire_claimed = false;                   
        if(gold_empire_advisor != null)
        {
            gold_empire_reward_id = gold_empire_advisor.UniqueID;                
            is_gold_empire_claimed = GoldEmpireManager.has_claimed_advisor(kingdom_type);
        }
        
        individual_kingdom_data["GildedLevel"] = gilded_level;
        individual_kingdom_data["MaxGildedLevel"] = gilded_level_max;
        individual_kingdom_data["GoldEmpireReward"] = gold_empire_reward_id;
        individual_kingdom_data["GoldEmpireCompleted"] = gilded_level >= gilded_level_max;
        individual_kingdom_data["GoldEmpireClaimed"] = is_gold_empire_claimed;
        
        // return the kingdom data node!
        return individual_kingdom_data;
    }

    private List<object> build_advisor_perks_list(AdvisorBase advisor)
    {
        AdvisorPerk[] advisor_perks = advisor.Perks;
        List<object> advisor_perk_data = new List<object>();
        for(int i = 0; i < advisor_perks.Length; ++i)
        {
            AdvisorPerk perk = advisor_perks[i];
            Dictionary<string, object> perk_data = new Dictionary<string, object> {
                { "Type", EnumCache.PERK_TYPE[perk.PerkType] },
                { "Kingdom", EnumCache.KINGDOM_TYPE[perk.KingdomType] },
                { "FranchiseCategory", EnumCache.FRANCHISE_CATEGORY[perk.FranchiseCategory] },
                { "Franchise", EnumCache.FRANCHISE_TYPE[perk.FranchiseType]},
                { "Value", perk.get_value(advisor.Level) }
            };
            advisor_perk_data.Add(perk_data);
        }

        return advisor_perk_data;
    }

    private void add_advisors_data(IDictionary<string, object> data)
    {
        List<AdvisorBase> advisors = AdvisorManager.Advisors;

        double advisor_passive_bonus = 0;
        List<object> advisor_data_list = new List<object>();

        for(int i = 0; i < advisors.Count; ++i)
        {
            AdvisorBase advisor = advisors[i];
            double level_bonus = AdvisorManager.get_level_bonus(advisor.Level);

            Dictionary<string, object> advisor_data = new Dictionary<string, object>{
                { "UniqueID", advisor.UniqueID },
                { "DisplayName", advisor.DisplayName },
                { "Rarity", EnumCache.ADVISOR_RARITY[advisor.Rarity] },
                { "IsDebugOnly", advisor.IsDebugOnly },
                { "UnlockType", EnumCache.ADVISOR_UNLOCK_TYPE[advisor.UnlockType] },
                { "Lineage", EnumCache.LINEAGE_TYPE[advisor.LineageType] },
                { "IsUnlocked", advisor.IsUnlocked },
                { "IsActive", LineageType.Invalid != advisor.ActiveLineage},
                { "ActiveLineage", EnumCache.LINEAGE_TYPE[advisor.ActiveLineage] },
                { "Perks", build_advisor_perks_list(advisor) },
                { "PassiveBonus", level_bonus },
                { "Level", advisor.Level },
                { "CurrentCount", advisor.CurrentCount },
                { "CountNeededToLevelUp", advisor.LevelRequirementNext - advisor.CurrentCount }
            };

            advisor_data_list.Add(advisor_data);
            
            if(advisor.IsUnlocked)
                advisor_passive_bonus += level_bonus;
        }
        
        data.Add("TotalAdvisors", advisors.Count);
        data.Add("TotalAdvisorsUnlocked", Statistics.get_num_advisors_unlocked());
        data.Add("BaseAdvisorPassiveBonus", advisor_passive_bonus);
        data.Add("Advisors", advisor_data_list);
    }

    private void add_advisors_gacha_data(IDictionary<string, object> data)
    {
        double product_advisor_gacha_bronze_seconds = 0;
        double product_advisor_gacha_silver_price = 0;
        double product_advisor_gacha_gold_price = 0;

        List<ProductAdvisorGachaSpin> product_advisor_gachas = ProductManager.ProductsAdvisorGachaSpin;
        foreach(ProductAdvisorGachaSpin product in product_advisor_gachas)
        {
            product.update_price();
            switch(product.TierType)
            {
                case TierType.None: break;
                case TierType.Bronze: product_advisor_gacha_bronze_seconds = Math.Max(0, product.SecondsRemaining); break;
                case TierType.Silver: product_advisor_gacha_silver_price = product.Price.Amount; break;
                case TierType.Gold: product_advisor_gacha_gold_price = product.Price.Amount; break;
            }        
        }

        data.Add("AdvisorGachaSaleIsAvailable", AdvisorGachaSale.IsAvailable);
        data.Add("IsEveryAdvisorMaxedAdvisorGachaSpinTypeBronze", AdvisorManager.is_every_advisor_maxed(TierType.Bronze));
        data.Add("ProductAdvisorGachaSpinBronzeSecondsRemaining", product_advisor_gacha_bronze_seconds);
        data.Add("PlayerResourceAmountTokenGachaBronze", PlayerResourceManager.get_amount(PlayerResourceType.TokenGachaBronze));
        data.Add("IsEveryAdvisorMaxedAdvisorGachaSpinTypeSilver", AdvisorManager.is_every_advisor_maxed(TierType.Silver));
        data.Add("ProductAdvisorGachaSpinSilverPrice", product_advisor_gacha_silver_price);
        data.Add("PlayerResourceAmountTokenGachaSilver", PlayerResourceManager.get_amount(PlayerResourceType.TokenGachaSilver));
        data.Add("IsEveryAdvisorMaxedAdvisorGachaSpinTypeGold", AdvisorManager.is_every_advisor_maxed(TierType.Gold));
        data.Add("ProductAdvisorGachaSpinGoldPrice", product_advisor_gacha_gold_price);
        data.Add("PlayerResourceAmountTokenGachaGold", PlayerResourceManager.get_amount(PlayerResourceType.TokenGachaGold));
    }

    private List<string> build_advisor_list(List<AdvisorBase> advisors, FranchiseCategory franchise_category, PerkType perk_type)
    {
        List<string> advisor_names = new List<string>();

        for(int i = 0; i < advisors.Count; ++i)
        {
            AdvisorBase advisor = advisors[i];
            AdvisorPerk[] advisor_perks = advisor.Perks;
            bool decay_box_temp_fix = false;
            
            for(int j = 0; j < advisor_perks.Length; ++j)
            {
                AdvisorPerk perk = advisor_perks[j];
                decay_box_temp_fix |= franchise_category == perk.FranchiseCategory && perk_type == perk.PerkType;
            }

            if(decay_box_temp_fix)
            {
                advisor_names.Add(advisor.DisplayName);
            }
        }

        return advisor_names;
    }

    private List<string> build_perk_list(List<PerkPrestige> prestige_perks, FranchiseCategory franchise_category, PerkType perk_type)
    {
        List<string> perk_names = new List<string>();
        
        for(int i = 0; i < prestige_perks.Count; ++i)
        {
            PerkPrestige prestige_perk = prestige_perks[i];
            if(franchise_category == prestige_perk.FranchiseCategory && perk_type == prestige_perk.PerkType)
            {
                perk_names.Add(prestige_perk.DisplayName);
            }
        }
    
        return perk_names;
    }

    private void add_franchise_categories_data(IDictionary<string, object> data)
    {
        // build a list of the active advisors first
        List<AdvisorBase> active_advisors = new List<AdvisorBase>();
        List<PerkPrestige> active_prestige_perks = new List<PerkPrestige>();
        for(int i = 1; i < EnumList.LINEAGE_TYPE.Length; ++i)
        {
            LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
            if(!KingdomManager.is_lineage_available(lineage_type))
                continue;

            int advisors_count = AdvisorManager.get_num_active_advisors(lineage_type);
            for(int j = 0; j < advisors_count; ++j)
            {
                AdvisorBase advisor = AdvisorManager.get_active_advisor(lineage_type, j);
                active_advisors.Add(advisor);
            }

            List<PerkPrestige> prestige_perks = PerkManager.get_perks(lineage_type);
            for(int j = 0; j < prestige_perks.Count; ++j)
            {
                PerkPrestige perk = prestige_perks[j];
                if(!perk.IsActive)
                    continue;

                active_prestige_perks.Add(perk);
            }
        }

        List<object> franchise_categories_data = new List<object>();
        for(int i = 1; i < EnumList.FRANCHISE_CATEGORY.Length; ++i)
        {
            FranchiseCategory franchise_category = EnumList.FRANCHISE_CATEGORY[i];
            Dictionary<string, object> franchise_type_data = new Dictionary<string, object>{
                {"FranchiseCategory", EnumCache.FRANCHISE_CATEGORY[franchise_category] },
                {"ActiveAdvisorsAffectingIncome", build_advisor_list(active_advisors, franchise_category, PerkType.Income) },
                {"ActivePrestigePerksAffectingIncome", build_perk_list(active_prestige_perks, franchise_category, PerkType.Income) },
                {"ActiveAdvisorsAffectingMaturation", build_advisor_list(active_advisors, franchise_category, PerkType.Maturation) },
                {"ActivePrestigePerksAffectingMaturation", build_perk_list(active_prestige_perks, franchise_category, PerkType.Maturation) },
                {"ActiveAdvisorsAffectingUpgradeCost", build_advisor_list(active_advisors, franchise_category, PerkType.UpgradeCost) },
                {"ActivePrestigePerksAffectingUpgradeCost", build_perk_list(active_prestige_perks, franchise_category, PerkType.UpgradeCost) },
                {"ActiveAdvisorsAffectingMilestoneCost", build_advisor_list(active_advisors, franchise_category, PerkType.MilestoneCost) },
                {"ActivePrestigePerksAffectingMilestoneCost", build_perk_list(active_prestige_perks, franchise_category, PerkType.MilestoneCost) },
            };

            franchise_categories_data.Add(franchise_type_data);
        }

        data.Add("FranchiseCategories", franchise_categories_data);
    }

    private void add_vip_data(IDictionary<string, object> data)
    {
        int vip_level = VIPManager.Level;
        double player_reesource_amount_vip = PlayerResourceManager.get_amount(PlayerResourceType.VIP);
        
        data.Add("PlayerResourceAmountVIP", player_reesource_amount_vip);
        data.Add("VIPLevel", vip_level);
        data.Add("VIPPointsNeededToLevelUp", VIPManager.get_required_points(vip_level + 1) - player_reesource_amount_vip);
        data.Add("VIPSecondsRemaining", VIPManager.SecondsRemaining);
    }

    private void add_profit_boost_data(IDictionary<string, object> data)
    {
        List<object> profit_boost_data_list = new List<object>();
        for(int i = 1; i < EnumList.LINEAGE_TYPE.Length; ++i)
        {
            LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
            if(!KingdomManager.is_lineage_available(lineage_type))
                continue;

            double seconds_remaining = ProfitBoostManager.get_seconds_remaining(lineage_type);
            Dictionary<string, object> profit_boost_data = new Dictionary<string, object>
            {
                { "Lineage", EnumCache.LINEAGE_TYPE[lineage_type] },
                { "IsActive", seconds_remaining > 0 },
                { "SecondsRemaining", seconds_remaining},
            };

            profit_boost_data_list.Add(profit_boost_data);
        }

        data.Add("IsProfitBoostUnlocked", KingdomManager.get_max_kingdom_unlocked(LineageType.Earth) > KingdomType.Invalid );
        data.Add("PlayerResourceAmountTokenProfitBoost", PlayerResourceManager.get_amount(PlayerResourceType.TokenProfitBoost));
        data.Add("ProfitBoostPerLineage", profit_boost_data_list);
    }

    private void add_lucky_event_data(IDictionary<string, object> data)
    {
        ToastBase lucky_event_toast = UIManager.Toaster.get<ToastLuckyEvent>();

        // ### basic states
        double seconds_until_next_event = LuckyEventManager.SecondsUntilNextEvent;
        double seconds_remaining_for_effect = LuckyEventManager.SecondsRemaining;
        float lucky_event_toast_seconds_remaining = lucky_event_toast.RemainingWait;

        // ### pending event
        LuckyEventType pending_event_type = LuckyEventType.Invalid;
        double pending_event_value = 0;
        bool pending_event_is_instant = false;
        double pending_event_seconds = 0;
        LuckyEventDoubling pending_event_doubling_type = LuckyEventDoubling.None;
        LuckyEvent pending_event = LuckyEventManager.PendingLuckyEvent;
        if(pending_event != null)
        {
            pending_event_type = pending_event.LuckyEventType;
            pending_event_value = pending_event.Value;
            pending_event_is_instant = pending_event.IsInstant;
            pending_event_seconds = pending_event.Duration;
            pending_event_doubling_type = pending_event.DoublingType;
        }
        
        // ### current timed effect event
        LuckyEventType timed_event_type = LuckyEventType.Invalid;
        double timed_event_multiplier = 0;
        LuckyEventTimedEffect timed_event = LuckyEventManager.CurrentTimedEvent;
        if(timed_event != null)
        {
            timed_event_type = timed_event.LuckyEventType;
            timed_event_multiplier = timed_event.Multiplier;
        }

        // ### AB variables
        data.Add("AreLuckyEventsEnabled", ABVariables.LUCKY_EVENTS_ENABLED.Value);
        data.Add("AreLuckyEventsUnlocked", BuildingManager.get_purchased_count(KingdomManager.ActiveLineage, BuildingType.Franchise) >= ABVariables.LUCKY_EVENTS_INTRO_BUILDING.Value);

        // ### Data
        data.Add("LuckyEventIsIncentAvailable", LuckyEventManager.IsIncentAvailable);
        
        data.Add("LuckyEventIsCoolingDown", seconds_until_next_event > 0);
        data.Add("SecondsUntilNextLuckyEvent", seconds_until_next_event);
        data.Add("CanTapLuckyEventToast", lucky_event_toast_seconds_remaining > 0);
        data.Add("LuckyEventToastWaitSeconds", ABVariables.LUCKY_EVENTS_TOAST_TIME_MAX.Value);
        data.Add("LuckyEventToastRemainingWaitSeconds", lucky_event_toast_seconds_remaining);
        data.Add("PendingLuckyEventType", EnumCache.LUCKY_EVENT_TYPE[pending_event_type]);
        data.Add("PendingLuckyEventValue", pending_event_value);
        data.Add("PendingLuckyEventIsInstant", pending_event_is_instant);
        data.Add("PendingLuckyEventDurationSeconds", pending_event_seconds);
        data.Add("PendingLuckyEventDoubling", EnumCache.LUCKY_EVENT_DOUBLING[pending_event_doubling_type]);

        data.Add("TimedLuckyEventIsActive", seconds_remaining_for_effect > 0);
        data.Add("TimedLuckyEventSecondsRemaining", seconds_remaining_for_effect);
        data.Add("TimedLuckyEventType", EnumCache.LUCKY_EVENT_TYPE[timed_event_type]);
        data.Add("TimedLuckyEventMultiplier", timed_event_multiplier);
        
    }

    private void add_franchise_data(IDictionary<string, object> data)
    {
        List<object> franchise_data_list = new List<object>();
        foreach(KeyValuePair<LineageType, List<KingdomType>> kingdom_kvp in KingdomManager.KINGDOMS)
        {
            LineageType lineage_type = kingdom_kvp.Key;
            if(!KingdomManager.is_lineage_available(lineage_type))
                continue;

            List<KingdomType> kingdoms_list = kingdom_kvp.Value;
            for(int i = 0; i < kingdoms_list.Count; ++i)
            {
                KingdomType kingdom_type = kingdoms_list[i];
                KingdomDefinition kingdom_def = KingdomManager.get_kingdom_definition(kingdom_type);

                List<BuildingFranchise> franchise_building_list = BuildingManager.get_franchises(kingdom_type);
                for(int j = 0; j < franchise_building_list.Count; ++j)
                {
                    BuildingFranchise franchise_building = franchise_building_list[j];
                    
                    int gilded_level = franchise_building.GildedLevel;
                    TierType gilded_tier = franchise_building.Definition.get_gilded_tier(gilded_level);
                    bool is_gold_palette_unlocked = false;
                    bool is_platinum_palette_unlocked = false;
                    if(gilded_tier != TierType.None)
                    {
                        is_gold_palette_unlocked = TierType.Tier2 <= gilded_tier;
                        is_platinum_palette_unlocked = TierType.Tier3 <= gilded_tier;
                    }

                    Dictionary<string, object> franchise_data = new Dictionary<string, object>{
                        {"Identifier", EnumCache.FRANCHISE_TYPE[franchise_building.FranchiseType] },
                        {"DisplayName", franchise_building.DisplayName },
                        {"IncomePerSecond", franchise_building.IncomePerSecond },
                        {"Lineage", EnumCache.LINEAGE_TYPE[franchise_building.LineageType] },
                        {"Kingdom", EnumCache.KINGDOM_TYPE[franchise_building.KingdomType] },
                        {"FranchiseCategory", EnumCache.FRANCHISE_CATEGORY[franchise_building.Definition.FranchiseCategory] },
                        {"ActivePalette", EnumCache.PALETTE_TYPE[franchise_building.ActivePalette] },
                        {"IsDebugOnly", kingdom_def.IsDebugOnly },
                        {"IsUnlocked", franchise_building.IsUnlocked },
                        {"IsPurchased", franchise_building.IsPurchased },
                        {"Level", franchise_building.Level },
                        {"VisualTier", franchise_building.VisualTier },
                        {"IsMilestone", franchise_building.get_upgrade_info().IsMilestone },
                        {"GildedLevel", gilded_level },
                        {"MaxGildedLevel", franchise_building.Definition.MaxGildedLevel },
                        {"GildedIncomeBonus", franchise_building.GildedIncomeBonus},
                        {"IsGoldPaletteUnlocked", is_gold_palette_unlocked },
                        {"IsPlatinumPaletteUnlocked", is_platinum_palette_unlocked },                        
                    };
                    franchise_data_list.Add(franchise_data);
                }
            }
        }

        data.Add("Franchises", franchise_data_list);
    }

    private void add_achievement_data(IDictionary<string, object> data)
    {
        List<object> achievements = new List<object>();
        List<Achievement> achievement_list = AchievementManager.Achievements;

        for(int i = 0; i < achievement_list.Count; ++i)
        {
            Achievement achievement = achievement_list[i];
            List<Dictionary<string, object>> achievement_tiers_data = new List<Dictionary<string,object>>();
            AchievementTier[] achievement_tiers = null;
            AutomationHelper.try_get_non_public_field(typeof(Achievement), achievement, "m_tiers", out achievement_tiers);
            if(achievement_tiers == null)
                achievement_tiers = new AchievementTier[0];

            for(int j = 0; j < achievement_tiers.Length; ++j)
            {
                AchievementTier achievement_tier = achievement_tiers[j];
                achievement_tiers_data.Add(new Dictionary<string, object>{
                    {"UniqueID", achievement_tier.UniqueID },
                    {"SortWeight", achievement_tier.SortWeight },
                    {"Progress", achievement_tier.Progress },
                    {"GoalValue", achievement_tier.GoalValue },
                    {"Description", achievement_tier.Description },
                });
            }

            Dictionary<string, object> achievement_node = new Dictionary<string, object>{
                {"DisplayName", achievement.DisplayName },
                {"Lineage", EnumCache.LINEAGE_TYPE[achievement.LineageType] },
                {"Tiers", achievement_tiers_data },
                {"TierCurrent", achievement.TierCurrent },
                {"TiersCompleted", achievement.TiersCompleted },
            };
            achievements.Add(achievement_node);
        }

        data.Add("Achievements", achievements);
    }

    private void add_starter_pack_data(IDictionary<string, object> data)
    {
        ToastStarterPack starter_pack_toast = UIManager.Toaster.get<ToastStarterPack>();
        data.Add("StarterPackIsAvailable", StarterPack.IsAvailable);
        data.Add("StarterPackIsCoolingDown", starter_pack_toast.RemainingCooldownSeconds > 0);
        data.Add("StarterPackRemainingCooldownSeconds", starter_pack_toast.RemainingCooldownSeconds);
        data.Add("CanTapStarterPackToast", starter_pack_toast.RemainingWait > 0);
        data.Add("StarterPackSystemIsDisabledByPurchase", ProductManager.HasPurchasedProductIAP);
    }

    private void add_welcome_back_dialog_data(IDictionary<string, object> data)
    {
        List<object> offline_income_per_lineage = new List<object>();
        for(int i = 0; i < EnumList.LINEAGE_TYPE.Length; ++i)
        {
            LineageType lineage_type = EnumList.LINEAGE_TYPE[i];
            if(!KingdomManager.is_lineage_available(lineage_type))
                continue;

            Dictionary<string, object> lineage_offline_income = new Dictionary<string, object>{
                { "Lineage", EnumCache.LINEAGE_TYPE[lineage_type]},
                { "OfflineIncome", BuildingManager.get_offline_income(lineage_type) },
            };

            offline_income_per_lineage.Add(lineage_offline_income);
        }

        data.Add("OfflineIncomePerLineage", offline_income_per_lineage);
    }

    private void add_crate_keys_data(IDictionary<string, object> data)
    {
        string crate_key_identififer = EnumCache.PLAYER_RESOURCE_TYPE[PlayerResourceType.CrateKey];
        int num_requests_sent = FacebookRewardManager.get_num_requests_sent(crate_key_identififer);
        int num_requests_remaining = FacebookRewardManager.get_num_requests_remaining(crate_key_identififer);
        int social_request_limit_per_day = num_requests_sent + num_requests_remaining;

        // get pending requests
        int num_requests_pending_crate_key = 0;        
        ScreenFacebookInboxAutomation data_retriever = gameObject.AddComponent<ScreenFacebookInboxAutomation>();
        AutomationHelper.try_set_non_public_property(typeof(UIBase), data_retriever, "IsShowing", true);

        ISortable[] exchangeDataSorted;
        if(AutomationHelper.try_invoke_non_public_method(typeof(ScreenFacebookInbox), data_retriever, "fetch_data", out exchangeDataSorted))
        {
            for(int i = 0; i < exchangeDataSorted.Length; ++i)
            {
                FacebookExchangeData fetched_exchange_data = exchangeDataSorted[i] as FacebookExchangeData;
                if(fetched_exchange_data == null)
                    continue;

                PlayerResourceDelta premium_resource = fetched_exchange_data.PlayerResources.value_or_default(0);
                if(premium_resource == null)
                    continue;

                if(premium_resource.PlayerResourceType != PlayerResourceType.CrateKey)
                    continue;

                num_requests_pending_crate_key += 1;
            }
        }

        Destroy(data_retriever);

        data.Add("PlayerResourceAmountCrateKey", PlayerResourceManager.get_amount(PlayerResourceType.CrateKey));
        data.Add("NumDailyInvitesSent", FacebookRewardManager.NumDailyInviteSent);
        data.Add("NumSentRequestsCrateKey", Statistics.NumSentRequestsCrateKey);
        data.Add("SocialRequestLimitPerDay", social_request_limit_per_day);
        data.Add("NumSentDailyRequestsCrateKey", num_requests_sent);
        data.Add("NumAcquiredCrateKeyFacebook", Statistics.NumAcquiredCrateKeyFacebook);
        data.Add("NumRequestsPendingCrateKey", num_requests_pending_crate_key);     
    }

    private void add_shop_data(IDictionary<string, object> data)
    {
        List<Dictionary<string, object>> available_iap_currency_premium_products = new List<Dictionary<string, object>>();
        List<ProductIAPCurrencyPremium> iap_currency_premium_products = ProductManager.get_available_products_iap_currency_premium();
        for(int i = 0; i < iap_currency_premium_products.Count; ++i)
        {
            ProductIAPCurrencyPremium product = iap_currency_premium_products[i];
            if(product.IsPack || product.IsStarterPack)
                continue;

            string offer_name = null;
            string usd_price = string.Empty;
            AutomationHelper.try_get_non_public_property(typeof(ProductIAP), product, "OfferName", out offer_name);
            if(offer_name != null)
            {
                IAPOffer offer = IAPHelper.get_offer(offer_name);
                usd_price = offer.USDPrice;
            }
            
            Dictionary<string, object> available_product_data = new Dictionary<string, object>
            {
                { "Variant", EnumCache.PRODUCT_IAP_CURRENCY_PREMIUM_VARIANT[product.ProductVariant] },
                { "BaseUSDPrice", usd_price},
                { "USDPrice", product.Offer.USDPrice},
                { "BaseAmount", product.get_amount(PlayerResourceType.CurrencyPremium, include_mod: false, include_coupon: false )},
                { "Amount", product.get_amount(PlayerResourceType.CurrencyPremium) },
            };
            
            available_iap_currency_premium_products.Add(available_product_data);
        }

        data.Add("CouponType", EnumCache.COUPON_TYPE[ProductCoupon.CouponType] );
        data.Add("CouponTarget", EnumCache.PRODUCT_IAP_CURRENCY_PREMIUM_VARIANT[ProductCoupon.Target] );
        data.Add("CurrencyPremiumSaleIsAvailable", CurrencyPremiumSale.IsAvailable );
        data.Add("CurrencyPremiumSaleSecondsRemaining", CurrencyPremiumSale.SecondsRemaining );
        data.Add("AvailableProductsIAPCurrencyPremium", available_iap_currency_premium_products);        
    }

    private void add_gold_empire_data(IDictionary<string, object> data)
    {
        // instantiate a new screen to generate the gold empire product
        PopupCurrencyGoldEmpireOffer offer_screen = gameObject.AddComponent<PopupCurrencyGoldEmpireOffer>();

        AutomationHelper.try_invoke_non_public_method(typeof(PopupCurrencyGoldEmpireOffer), offer_screen, "fetch_products");
        ProductIAPCurrencyPremium product_pack;
        AutomationHelper.try_get_non_public_field(typeof(PopupCurrencyGoldEmpireOffer), offer_screen, "m_product_pack", out product_pack);
        
        Destroy(offer_screen);
        string display_price = string.Empty;
        double amount_currency_base = 0;
        double amount_currency_premium = 0;
        double amount_currency_gold_empire = 0;
        if(product_pack != null)
        {
            display_price = product_pack.DisplayPrice;                    
            amount_currency_base = product_pack.get_amount(PlayerResourceType.CurrencyPremium, false, false);
            amount_currency_premium = product_pack.get_amount(PlayerResourceType.CurrencyPremium, true, true);
            amount_currency_gold_empire = product_pack.get_amount(PlayerResourceType.CurrencyGoldEmpire, true, true);
        }

        data.Add("PlayerResourceAmountCurrencyGoldEmpire", PlayerResourceManager.get_amount(PlayerResourceType.CurrencyGoldEmpire));
        data.Add("GoldEmpireIsAvailable", GoldEmpireManager.IsAvailable);
        data.Add("PriceTierProductTierZero", EnumCache.PRICE_TIER[ProductManager.get_price_tier(ProductTier.Zero)]);
        data.Add("GoldEmpireOfferPackDisplayPrice", display_price);
        data.Add("GoldEmpireOfferPackAmountCurrencyPremiumBase", amount_currency_base);
        data.Add("GoldEmpireOfferPackAmountCurrencyPremium", amount_currency_premium);
        data.Add("GoldEmpireOfferPackAmountCurrencyGoldEmpire", amount_currency_gold_empire);            
    }

    private void add_offerwall_data(IDictionary<string, object> data)
    {
        data.Add("NumOfferWallsCompleted", Statistics.NumOfferWallsCompleted);
        data.Add("OfferWallCurrencyPremium", Statistics.OfferWallCurrencyPremium);
        data.Add("OfferWallShowInMenu", ABVariables.TAPJOY_SHOW_IN_MENU.Value);               
    }

    private void add_menu_notifications_data(IDictionary<string, object> data)
    {
        data.Add("NotificationsOn", Main.NotificationsOn);
    }

    private class ScreenFacebookInboxAutomation : ScreenFacebookInbox
    {
        protected override void Awake(){}
    }
}
#endif
