/*
 * Decides and pays what a tap on this house building earns. On a tap it resets the single shared
 * TapInfo and checks whether any franchise in the same kingdom is purchased. If one is, it tries
 * the rare rewards in a fixed order: premium currency, crate key, festival currency, gold empire.
 * It stops at the first that wins its chance roll. If none wins, it evaluates soft currency, which
 * is summed from each franchise's tap payout with a possible critical. The amount is then floored,
 * paid through PlayerResourceManager, and passed to the static tap event. Separately, the house's
 * level follows the kingdom's purchased building count and is raised by auto upgrades when a
 * franchise in the same kingdom is purchased or rebuilt.
 */
using System.Collections.Generic;

public class BuildingHouse : BuildingBase
{
    // Consts
    private const double MIN_TAP_AMOUNT = 1;

    // Vars
    private TapInfo m_tap;

    // Init
    public BuildingHouse(BuildingDefinitionHouse definition, int save_index) : base(definition, save_index)
    {
        Definition = definition;
        // One TapInfo is reused for every tap, and event handlers receive this same object. Its
        // values are overwritten on the next tap, so handlers must copy anything they keep.
        m_tap = new TapInfo(this);
    }

    // Events
    public static event System.Action<TapInfo> on_house_tap_event;

    // Properties
    public BuildingDefinitionHouse Definition { get; private set; }

    // Implement
    public override BuildingType BuildingType { get { return BuildingType.House; } }
    /// <summary>
    /// The name comes from the kingdom table indexed by KingdomType, so every house in a kingdom
    /// shows the same name.
    /// </summary>
    public override string DisplayName { get { return StringDefinitions.DISPLAY_NAMES_KINGDOM[KingdomType]; } }
    public override PlayerResourceSource UpgradeSource { get { return PlayerResourceSource.UpgradeHouse; } }
    public override ResourceID WorldObjectID { get { return Definition == null ? null : Definition.WorldObjectID; } }
    public override bool IsAffectedByLuckyEvent {
        // True only while a TapCrit or TapIncome lucky event runs. The empty setter makes any
        // assignment from the base class have no effect.
        get { return LuckyEventManager.CurrentLuckyEventType == LuckyEventType.TapCrit || LuckyEventManager.CurrentLuckyEventType == LuckyEventType.TapIncome; }
        protected set {}
    }
    public override bool IsUnlocked { get { return true; } }
    public override void clear()
    {
        // While the kingdom is in transition, clearing is skipped and the house keeps its state.
        if (KingdomManager.is_transition(KingdomType))
        {
            return;
        }
        base.clear();
    }

    // Methods
    public void on_tap()
    {
        // Ignore case
        if (!IsPurchased || KingdomManager.is_transition(KingdomType))
        {
            // An unpurchased house, or a kingdom in transition, gets no payment and raises no
            // event.
            return;
        }

        // Clear
        m_tap.reset();

        // Check if we have at least 1 franchise purchased
        bool has_franchise = false;
        // Only the first purchased franchise matters. Without one, every currency roll is skipped
        // and the tap pays just the minimum amount.
        List<BuildingFranchise> franchise_list = BuildingManager.get_franchises(KingdomType);
        for (int i = 0; i < franchise_list.Count; ++i)
        {
            BuildingFranchise franchise = franchise_list[i];
            if (franchise != null && franchise.IsPurchased)
            {
                has_franchise = true;
                break;
            }
        }

        // Evaluate currency type and amount
        if (has_franchise)
        {
            // Evaluate tap amount if has premium
            calculate_tap_currency_premium();

            // Evaluate tap amount if has crates
            if (m_tap.Amount == 0)
            {
                // Each calculator writes Amount only when its roll wins, so Amount stays 0 until
                // something wins. A later calculator therefore runs only if every earlier one
                // lost.
                calculate_tap_crate_key();
            }

            // Evaluate tap amount if festival
            if (m_tap.Amount == 0)
            {
                calculate_tap_currency_festival();
            }

            // Evaluate tap amount if has gold empire
            if (m_tap.Amount == 0)
            {
                calculate_tap_gold_empire();
            }

            // Evaluate tap amount from crit tap or towers
            if (m_tap.Amount == 0)
            {
                // Soft currency is reached only when no rare reward won. It adds franchise payouts
                // onto the zero left by reset.
                calculate_tap_currency_soft();
            }
        }

        // Ensure tap mininum amount
        m_tap.Amount = MathHelperTycoon.max(m_tap.Amount, MIN_TAP_AMOUNT);

        // Pay tap to player
        PlayerResourceManager.add_amount(m_tap.PlayerResourceType, m_tap.Amount, PlayerResourceSource.Tap);

        // Invoke event
        if (on_house_tap_event != null)
        {
            // The event fires after payment, so handlers see the amount that was actually added,
            // including the floor.
            on_house_tap_event(m_tap);
        }
    }

    // Helper
    public BuildingDefinitionHouse.TierHouse get_tier_definition()
    {
        // Check if valid (exists)
        if (Definition.Tiers.is_index_valid(Tier))
        {
            // Tier is a zero-based index. For example, with 3 tiers, a Tier of 3 is out of range
            // and returns null.
            return Definition.Tiers[Tier];
        }

        // Invalid
        return null;
    }
    public BuildingDefinitionHouse.TierHouse get_tier_definition_next()
    {
        // Check if valid (exists)
        int index = Tier + 1;
        // At the top tier there is no next entry. For example, 3 tiers with Tier 2 checks index 3,
        // which is invalid, so the method returns null.
        if (Definition.Tiers.is_index_valid(index))
        {
            return Definition.Tiers[index];
        }

        // Invalid
        return null;
    }

    public void update_level()
    {
        // Get data
        int purchased_building_count_net = BuildingManager.get_purchased_count(KingdomType);
        // Example: 5 purchased buildings and Level 3 give a difference of 2, so one auto upgrade
        // of count 2 runs. A zero or negative difference does nothing, so the level is never
        // lowered here.
        int level_difference = purchased_building_count_net - Level;

        // Set level
        if (level_difference > 0)
        {
            // New upgrade info
            UpgradeInfo upgrade_info = new UpgradeInfo();
            upgrade_info.UpgradeMode = UpgradeMode.Auto;
            // A null Cost is what validate_upgrade requires for Auto mode, so this upgrade passes
            // without any price check.
            upgrade_info.Cost = null;
            upgrade_info.Count = level_difference;
            upgrade_info.IsMilestone = true;
            upgrade_info.IsValid = true;

            // Execute
            upgrade(upgrade_info);
        }   
    }

    // Tap
    private void calculate_tap_currency_festival()
    {
        // Check if festival is active and return tapped currency type
        PlayerResourceType currency_type_tap = FestivalManager.ActiveCurrencyFestival;
        if (currency_type_tap == PlayerResourceType.Invalid)
        {
            return;
        }
        
        // Evaluate probability
        double probability = TapManager.get_tap_chance_festival();

        // Apply advisors to probability
        double advisors_performance = AdvisorManager.get_total_value(PerkType.TapFestivalFrequency, LineageType, KingdomType, null);
        // Advisor values act as multipliers only above 1. Example: chance 0.02 with advisors at
        // 1.5 becomes 0.03, while a value of 1 or below leaves the chance unchanged.
        if (advisors_performance > 1d)
        {
            probability *= advisors_performance;
        }

        // Trigger tap
        if (GameHelper.chance_check((float)probability))
        {
            // Update repo
            m_tap.PlayerResourceType = currency_type_tap;
            m_tap.Amount = 1;
            // The advisor flag is set only when the advisor multiplier was actually applied to the
            // chance.
            m_tap.IsAffectedByAdvisors = advisors_performance > 1d;
        }
    }

    private void calculate_tap_currency_premium()
    {
        // If currency has daily limit and not affected by quest, don't even try to tap
        if (PlayerResourceManager.is_at_daily_limit_tap(PlayerResourceType.CurrencyPremium) && !QuestManager.is_active(QuestType.TapCurrencyPremium))
        {
            // Reaching the daily premium tap limit stops the roll unless a premium tap quest is
            // active, which lets taps continue past the limit.
            return;
        }

        // Evaluate probability
        double probability = TapManager.get_tap_chance_currency_premium();

        // Apply advisors to probability
        double advisors_performance = AdvisorManager.get_total_value(PerkType.TapPremiumFrequency, LineageType, KingdomType, null);
        if (advisors_performance > 1d)
        {
            probability *= advisors_performance;
        }

        // Apply perks/prestige to probability
        double perk_performance = PerkManager.get_total_value(PerkType.TapPremiumFrequency, LineageType, KingdomType, null);
        // Unlike the advisor check, the perk multiplier applies to any positive value. A perk
        // value between 0 and 1 therefore lowers the premium chance.
        if (perk_performance > 0)
        {
            probability *= perk_performance;
        }

        // Trigger tap
        if (GameHelper.chance_check((float)probability))
        {
            // Update repo
            m_tap.PlayerResourceType = PlayerResourceType.CurrencyPremium;
            m_tap.Amount = 1;
            m_tap.IsAffectedByAdvisors = advisors_performance > 1d;
        }
    }

    private void calculate_tap_crate_key()
    {
        // If currency has daily limit, don't even try to tap
        if (PlayerResourceManager.is_at_daily_limit_tap(PlayerResourceType.CrateKey))
        {
            // Crate keys have no quest bypass, so the daily limit alone blocks the roll.
            return;
        }

        // Evaluate probability
        double probability = TapManager.get_tap_chance_crate_key();

        // Apply advisors to probability
        double advisors_performance = AdvisorManager.get_total_value(PerkType.TapCrateKeyFrequency, LineageType, KingdomType, null);
        if (advisors_performance > 1d)
        {
            probability *= advisors_performance;
        }

        // Trigger tap
        if (GameHelper.chance_check((float)probability))
        {
            // Update repo
            m_tap.PlayerResourceType = PlayerResourceType.CrateKey;
            m_tap.Amount = 1;
            m_tap.IsAffectedByAdvisors = advisors_performance > 1d;
        }
    }

    private void calculate_tap_gold_empire()
    {
        // If currency has daily limit and not affected by quest, don't even try to tap
        if (PlayerResourceManager.is_at_daily_limit_tap(PlayerResourceType.CurrencyGoldEmpire) && !QuestManager.is_active(QuestType.TapCurrencyGoldEmpire))
        {
            // As with premium currency, an active gold empire tap quest lets the roll happen past
            // the daily limit.
            return;
        }

        // Evaluate probability
        double probability = TapManager.get_tap_chance_gold_empire();

        // Apply advisors to probability
        double advisors_performance = AdvisorManager.get_total_value(PerkType.TapGoldEmpireFrequency, LineageType, KingdomType, null);
        if (advisors_performance > 1d)
        {
            probability *= advisors_performance;
        }

        // Trigger tap
        if (GameHelper.chance_check((float)probability))
        {
            // Update repo
            m_tap.PlayerResourceType = PlayerResourceType.CurrencyGoldEmpire;
            m_tap.Amount = 1;
            m_tap.IsAffectedByAdvisors = advisors_performance > 1d;
        }
    }

    private void calculate_tap_currency_soft()
    {
        // Evaluate tap amount and type
        double critical_tap_chance = TapManager.CriticalTapChance;

        // Apply advisors to critical_tap_chance
        double advisors_performance = AdvisorManager.get_total_value(PerkType.TapCritFrequency, LineageType, KingdomType, null);
        if (advisors_performance > 1d)
        {
            critical_tap_chance *= advisors_performance;
        }

        // Apply perks/prestige to critical_tap_chance
        double perk_performance = PerkManager.get_total_value(PerkType.TapCritFrequency, LineageType, KingdomType, null);
        // Here perks must exceed 1 to apply, so for crits a perk value at or below 1 is ignored.
        if (perk_performance > 1d)
        {
            critical_tap_chance *= perk_performance;
        }

        // Apply lucky event to probability
        if (LuckyEventManager.CurrentLuckyEventType == LuckyEventType.TapCrit)
        {
            // During a TapCrit lucky event, the chance is replaced by the event's bonus. That
            // bonus is computed from the already multiplied chance and the current time.
            critical_tap_chance = LuckyEventManager.CurrentTimedEvent.get_bonus(critical_tap_chance, Main.CurrentTime);
        }

        // Evaluate tap critical
        m_tap.IsCritical = GameHelper.chance_check((float)critical_tap_chance);
        // The advisor flag comes from the crit multiplier only when the crit actually happened.
        // Franchise boosts can still set it below.
        if (m_tap.IsCritical)
        {
            m_tap.IsAffectedByAdvisors = advisors_performance > 1d;
        }

        // Pay/tap towers
        List<BuildingFranchise> franchise_list = BuildingManager.get_franchises(KingdomType);
        for (int i = 0; i < franchise_list.Count; ++i)
        {
            BuildingFranchise franchise = franchise_list[i];
            if (franchise == null)
            {
                continue;
            }

            // Tap
            double tower_amount_tap = franchise.on_house_tap(this, m_tap.IsCritical);
            if (tower_amount_tap > 0)
            {
                // Update amount
                m_tap.Amount += tower_amount_tap;
                // OR keeps the flag true once any contributor was advisor-boosted.
                m_tap.IsAffectedByAdvisors |= franchise.IsTapIncomeBoostedByAdvisor;
            }
        }
    }

    // Listener
    private void on_building_purchase_listener(BuildingBase building, UpgradeInfo upgrade_info)
    {
        // Check conditions
        if (building == null || building.BuildingType != BuildingType.Franchise)
        {
            // Only franchise purchases in this house's kingdom change its level. Other building
            // types and other kingdoms are ignored.
            return;
        }

        // Check kingdom
        if (building.KingdomType != KingdomType)
        {
            return;
        }

        // Update level
        update_level();
    }
    private void on_building_rebuild_listener(BuildingBase building)
    {
        // Check conditions
        if (building == null || building.BuildingType != BuildingType.Franchise)
        {
            // Rebuilds follow the same filter as purchases, so a rebuilt franchise in this kingdom
            // also triggers update_level.
            return;
        }

        // Check kingdom
        if (building.KingdomType != KingdomType)
        {
            return;
        }

        // Update level
        update_level();
    }

    // Overrides
    protected override void add_listeners()
    {
        // Base
        base.add_listeners();

        // Buildings
        BuildingBase.on_building_purchase_event += on_building_purchase_listener;
        // These are static events, so this house is notified of building purchases and rebuilds
        // across every kingdom. The listeners then filter out the ones that do not apply.
        BuildingBase.on_building_rebuild_event += on_building_rebuild_listener;
    }
    protected override bool validate_upgrade(UpgradeInfo upgrade_info)
    {
        // Special mode
        if (upgrade_info.UpgradeMode == UpgradeMode.Auto)
        {
            // Auto upgrades skip the base validation entirely and are accepted only when no Cost
            // is attached, as update_level builds them.
            return upgrade_info.Cost == null;
        }

        // Default mode
        return base.validate_upgrade(upgrade_info);
    }

    //------------------------------------------------------------------------/
    // Class: TapInfo
    //------------------------------------------------------------------------/
    public class TapInfo
    {
        // Init
        public TapInfo(BuildingHouse house)
        {
            House = house;
        }

        // Properties
        public BuildingHouse House { get; private set; }
        public PlayerResourceType PlayerResourceType { get; set; }
        public double Amount { get; set; }
        public bool IsAffectedByAdvisors { get; set; }
        public bool IsCritical { get; set; }

        // Methods
        public void reset()
        {
            // Resetting to the house's soft currency means a tap that wins nothing is floored and
            // paid in soft currency.
            PlayerResourceType = House.CurrencySoftType;
            Amount = 0;
            IsAffectedByAdvisors = false;
            IsCritical = false;
        }
    }
}
