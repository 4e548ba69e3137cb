/*
 * Models one purchasable franchise building that pays out a batch of income each time a maturation
 * cycle ends and also pays on taps of houses in the same kingdom. Income and maturation time are
 * cached in properties and recomputed lazily: listeners on many static game events only raise two
 * dirty flags, and tick consumes them before working out how many cycles have elapsed. The cycle
 * anchor, gilded level, palette and last-tick snapshot live in the save system under per-building
 * keys built by cache_save_keys, so property reads go straight to storage. Results reach other
 * code through return values and static events that pass the building as their first argument.
 */
using System;
using UnityEngine;

public class BuildingFranchise : BuildingBase
{
    /// <summary>
    /// Static events are shared by every franchise instance, so subscribers tell buildings apart by
    /// the first argument; the palette event carries the previous and the new palette.
    /// </summary>
    public static event Action<BuildingFranchise, PaletteType, PaletteType> on_franchise_palette_changed_event;
    /// <summary>
    /// Raised after a paid gilded upgrade with the currency spent and the new gilded level.
    /// </summary>
    public static event Action<BuildingFranchise, double, int> on_franchise_gilded_level_event;
    public static event Action<BuildingFranchise, TierType> on_franchise_gilded_tier_event;
    public static event Action<BuildingFranchise> on_franchise_income_changed_event;
    public static event Action<BuildingFranchise> on_franchise_maturation_changed_event;
    public static event Action<BuildingFranchise> on_franchise_maturation_event;
    public static event Action<BuildingFranchise, bool> on_franchise_tap_income_event;

    private const string SAVE_KEY_DATE_MATURE = "DateMature";
    private const string SAVE_KEY_GOLD_LEVEL = "GoldLevel";
    private const string SAVE_KEY_PREVIOUS_TICK_INCOME = "PreviousTickIncome";
    private const string SAVE_KEY_PREVIOUS_TICK_LEVEL = "PreviousTickLevel";
    private const string SAVE_KEY_PALETTE = "Palette";
    /// <summary>
    /// Seconds; IsConstant compares both the cycle length and the remaining wait against it.
    /// </summary>
    private const double CONSTANT_THRESHOLD = 0.3;
    /// <summary>
    /// Caps catch-up in tick at 84 days, which is 7,257,600 seconds, so a long absence pays at most
    /// that many seconds' worth of cycles.
    /// </summary>
    private const double MAX_EXTRA_SECONDS = 60.0 * 60.0 * 24.0 * 84;

    public BuildingDefinitionFranchise Definition
    {
        get;
        private set;
    }

    public double Income
    {
        get;
        private set;
    }

    /// <summary>
    /// Income after lucky event and profit boost but before advisor multipliers; calculate_income
    /// fills all three income values together.
    /// </summary>
    public double IncomeNoAdvisors
    {
        get;
        private set;
    }

    /// <summary>
    /// Income computed with the stored income-multiplier amount (get_income with time zero) instead
    /// of the time-based multiplier, with advisor multipliers still applied.
    /// </summary>
    public double IncomeNoTimedBonus
    {
        get;
        private set;
    }

    public double IncomePerSecond
    {
        get;
        private set;
    }

    public double IncomePerSecondNoAdvisors
    {
        get;
        private set;
    }

    public double IncomePerSecondNoTimedBonus
    {
        get;
        private set;
    }

    /// <summary>
    /// Seconds per cycle after dividing by the maturation advisor total; MaturationNoAdvisors is
    /// the definition value for the current level and kingdom.
    /// </summary>
    public double Maturation
    {
        get;
        private set;
    }

    public double MaturationNoAdvisors
    {
        get;
        private set;
    }

    public bool IsCriticalIncomeBoostedByAdvisor
    {
        get;
        private set;
    }

    public bool IsIncomeBoostedByAdvisor
    {
        get;
        private set;
    }

    /// <summary>
    /// Set whenever per-second income is recomputed and cleared by save_previous_tick, so it tells
    /// whether the saved snapshot is behind the current values.
    /// </summary>
    public bool IsPreviousDirty
    {
        get;
        private set;
    }

    public bool IsTapIncomeBoostedByAdvisor
    {
        get;
        private set;
    }

    public override bool IsAffectedByLuckyEvent
    {
        get;
        protected set;
    } = false;

    public override BuildingType BuildingType
    {
        get
        {
            return BuildingType.Franchise;
        }
    }

    public override string DisplayName
    {
        get
        {
            return StringDefinitions.DISPLAY_NAMES_FRANCHISE[FranchiseType];
        }
    }

    public override PlayerResourceSource UpgradeSource
    {
        get
        {
            return PlayerResourceSource.UpgradeFranchise;
        }
    }

    public override ResourceID WorldObjectID
    {
        get
        {
            return Definition != null ? Definition.WorldObjectID : null;
        }
    }

    public PaletteType ActivePalette
    {
        get
        {
            // Read from the save on every access; a building with no stored palette reports
            // Default.
            return SaveSystem.get_enum(m_save_key_palette, PaletteType.Default);
        }

        set
        {
            // Setting the current value again returns early, so no save write and no event happen.
            PaletteType previous = ActivePalette;

            if (previous == value)
            {
                return;
            }

            SaveSystem.set_enum(m_save_key_palette, value);

            if (on_franchise_palette_changed_event != null)
            {
                on_franchise_palette_changed_event(this, previous, value);
            }
        }
    }

    public FranchiseType FranchiseType
    {
        get
        {
            return Definition != null ? Definition.FranchiseType : FranchiseType.Invalid;
        }
    }

    public double GildedIncomeBonus
    {
        get
        {
            // Fractional bonus only; get_income applies it as a factor of one plus this amount.
            return GildedLevel * GoldEmpireManager.IncomeCoefficient;
        }
    }

    public int GildedLevel
    {
        get
        {
            return SaveSystem.get_int(m_save_key_gold_level);
        }

        private set
        {
            SaveSystem.set_int(m_save_key_gold_level, value);
        }
    }

    public bool IsConstant
    {
        get
        {
            // True only for a positive cycle of at most 0.3 seconds with at most 0.3 seconds left;
            // the 1e-308 floor keeps a zero maturation from counting.
            return Maturation >= 1e-308 && Maturation <= CONSTANT_THRESHOLD && SecondsUntilMature <= CONSTANT_THRESHOLD;
        }
    }

    public override bool IsMaxed
    {
        get
        {
            // Income is clamped to 1e+308 elsewhere, so this holds once income has reached that
            // cap and maturation has dropped to the smallest positive range.
            return Income >= 1e+308 && Maturation <= 1e-308;
        }
    }

    public bool IsMaxedGilded
    {
        get
        {
            // Dereferences Definition directly, unlike WorldObjectID and FranchiseType, which fall
            // back when it is null.
            return GildedLevel >= Definition.MaxGildedLevel;
        }
    }

    public double PreviousTickIncomePerSecond
    {
        get
        {
            return SaveSystem.get_double(m_save_key_previous_tick_income);
        }

        set
        {
            SaveSystem.set_double(m_save_key_previous_tick_income, value);
        }
    }

    public double PreviousTickLevel
    {
        get
        {
            return SaveSystem.get_double(m_save_key_previous_tick_level);
        }

        set
        {
            SaveSystem.set_double(m_save_key_previous_tick_level, value);
        }
    }

    public double SecondsUntilMature
    {
        get
        {
            return get_seconds_until_mature(Main.CurrentTime);
        }
    }

    public double TimeMatureNext
    {
        get
        {
            // The cycle anchor is stored while the end is derived, so a change to Maturation moves
            // the next payout time without touching the save.
            return TimeMaturePrevious + Maturation;
        }
    }

    public double TimeMaturePrevious
    {
        get
        {
            return SaveSystem.get_double(m_save_key_date_mature);
        }

        private set
        {
            SaveSystem.set_double(m_save_key_date_mature, value);
        }
    }

    /// <summary>
    /// Save keys are filled in by cache_save_keys; every persisted property above reads and writes
    /// through them.
    /// </summary>
    string m_save_key_date_mature;
    string m_save_key_gold_level;
    string m_save_key_palette;
    string m_save_key_previous_tick_income;
    string m_save_key_previous_tick_level;
    /// <summary>
    /// Both flags start true so the first tick computes income and maturation even if nothing has
    /// marked them.
    /// </summary>
    bool m_is_income_dirty = true;
    bool m_is_maturation_dirty = true;

    public BuildingFranchise(BuildingDefinitionFranchise definition, int save_index)
        : base(definition, save_index)
    {
        Definition = definition;
    }

    protected override void set_level_based_values()
    {
        base.set_level_based_values();

        // Maturation is updated before income so that update_income_per_second divides by the new
        // cycle length.
        double time_current = Main.CurrentTime;

        update_maturation(time_current);
        update_income(time_current);
    }

    public override void clear()
    {
        base.clear();

        // Deleting the anchor makes update_maturation restart the cycle at the current time on the
        // recompute below.
        SaveSystem.delete_key(m_save_key_date_mature);

        double time_current = Main.CurrentTime;

        update_maturation(time_current);
        update_income(time_current);
    }

    public override double tick(double time)
    {
        base.tick(time);

        // Also recomputes when the remaining wait exceeds a whole cycle, which happens after
        // maturation was shortened while a longer cycle was running.
        if (m_is_maturation_dirty || get_seconds_until_mature(time) > Maturation)
        {
            update_maturation(time);
        }

        if (m_is_income_dirty)
        {
            update_income(time);
        }

        // Recalculation runs even before purchase so cached values stay current; only purchased
        // buildings pay.
        if (!IsPurchased)
        {
            return 0;
        }

        // A negative value means the current cycle has not ended yet, so nothing is paid.
        double seconds_extra = Math.Min(time - TimeMatureNext, MAX_EXTRA_SECONDS);

        if (seconds_extra < 0)
        {
            return 0;
        }

        // One payout for the cycle that just ended plus one for each further whole cycle. Example:
        // Maturation 10, anchor 100, time 135 gives TimeMatureNext 110, seconds_extra 25,
        // multiplier 2, so three times Income is paid and the anchor moves to 130.
        double multiplier = Math.Floor(seconds_extra / Maturation);
        double income = Income * (1 + multiplier);

        // The leftover part of a cycle is kept by moving the anchor back by it, so the next cycle
        // ends at time minus leftover plus Maturation rather than a full cycle from now.
        double seconds_left = seconds_extra % Maturation;

        TimeMaturePrevious = time - seconds_left;

        if (on_franchise_maturation_event != null)
        {
            on_franchise_maturation_event(this);
        }

        return income;
    }

    /// <summary>
    /// Returns null when the current Tier has no entry in the definition's tier list.
    /// </summary>
    public BuildingDefinitionFranchise.TierFranchise get_tier_definition()
    {
        if (Definition.Tiers.is_index_valid(Tier))
        {
            return Definition.Tiers[Tier];
        }

        return null;
    }

    public BuildingDefinitionFranchise.TierFranchise get_tier_definition_next()
    {
        // Null here means the building is already at its last defined tier.
        int tier_next = Tier + 1;

        if (Definition.Tiers.is_index_valid(tier_next))
        {
            return Definition.Tiers[tier_next];
        }

        return null;
    }

    public override bool is_affected_by_advisor_perk(AdvisorPerk perk)
    {
        // Perk filters equal to Invalid act as wildcards; each non-Invalid filter must match this
        // building's kingdom, category and franchise type.
        if (perk == null)
        {
            return false;
        }

        if (perk.KingdomType != KingdomType.Invalid && perk.KingdomType != KingdomType)
        {
            return false;
        }

        if (perk.FranchiseCategory != FranchiseCategory.Invalid && perk.FranchiseCategory != Definition.FranchiseCategory)
        {
            return false;
        }

        if (perk.FranchiseType != FranchiseType.Invalid && perk.FranchiseType != Definition.FranchiseType)
        {
            return false;
        }

        if (perk.PerkType == PerkType.GoldEmpireIncome)
        {
            // A Platinum-tier building accepts gold-empire perks of every tier; below Platinum the
            // perk tier has to equal the building's own gilded tier.
            TierType tier = Definition.get_gilded_tier(GildedLevel);
            return tier == TierType.Platinum || perk.TierType == tier;
        }

        switch (perk.PerkType)
        {
            case PerkType.Income:
            case PerkType.Maturation:
            case PerkType.UpgradeCost:
            case PerkType.TapIncome:
            case PerkType.TapCritPotency:
            case PerkType.TapCritFrequency:
            case PerkType.MilestoneCost:
                return true;
            default:
                return false;
        }
    }

    public override bool is_relevant(AdvisorPerk perk)
    {
        if (!is_affected_by_advisor_perk(perk))
        {
            return false;
        }

        // Tier is passed as Invalid, so the perk's own check is not narrowed by gilded tier here.
        return perk.is_relevant(KingdomType, Definition, TierType.Invalid);
    }

    public double get_seconds_until_mature(double time)
    {
        // For a flagged time cheater the time argument is ignored and the earlier of device time
        // and game time is used, which gives the longer remaining wait.
        if (Main.IsTimeCheater)
        {
            return Math.Max(0, TimeMatureNext - Math.Min(Main.CurrentTimeDevice, Main.CurrentTime));
        }

        return Math.Max(0, TimeMatureNext - time);
    }

    public double on_house_tap(BuildingHouse house, bool is_critical)
    {
        // Taps on a house of another kingdom, or on an unpurchased franchise, earn nothing and
        // raise no event.
        if (house.KingdomType != KingdomType || !IsPurchased)
        {
            return 0;
        }

        double perk_total_value = 0;
        double advisor_total_value = 0;

        double tap_income_coefficient = TapManager.TapIncomeCoefficient;

        if (is_critical)
        {
            // Critical taps stack the critical coefficient and any crit potency multipliers onto
            // the base tap coefficient; totals at or below epsilon are skipped instead of zeroing
            // the result.
            tap_income_coefficient *= TapManager.CriticalTapIncomeCoefficient;

            advisor_total_value = AdvisorManager.get_total_value(PerkType.TapCritPotency, LineageType, KingdomType, Definition);

            if (advisor_total_value > double.Epsilon)
            {
                tap_income_coefficient *= advisor_total_value;
            }

            perk_total_value = PerkManager.get_total_value(PerkType.TapCritPotency, LineageType, KingdomType, Definition);

            if (perk_total_value > double.Epsilon)
            {
                tap_income_coefficient *= perk_total_value;
            }
        }

        // Tap value is income per second of maturation scaled by the coefficient and rounded up.
        // Example: Income 100, Maturation 4, coefficient 2 gives 25 times 2, so 50.
        double base_tap_income = Math.Ceiling((Income / Maturation) * tap_income_coefficient);

        advisor_total_value = AdvisorManager.get_total_value(PerkType.TapIncome, LineageType, KingdomType, Definition);

        if (advisor_total_value > double.Epsilon)
        {
            base_tap_income *= advisor_total_value;
        }

        perk_total_value = PerkManager.get_total_value(PerkType.TapIncome, LineageType, KingdomType, Definition);

        if (perk_total_value > double.Epsilon)
        {
            base_tap_income *= perk_total_value;
        }

        // Any current timed TapIncome lucky event replaces the value with its bonus result, after
        // all multipliers.
        if (LuckyEventManager.CurrentTimedEvent is LuckyEventTimedEffect lucky_event && lucky_event.LuckyEventType == LuckyEventType.TapIncome)
        {
            base_tap_income = lucky_event.get_bonus(base_tap_income, Main.CurrentTime);
        }

        if (on_franchise_tap_income_event != null)
        {
            on_franchise_tap_income_event(this, is_critical);
        }

        return base_tap_income;
    }

    public void save_previous_tick()
    {
        // Snapshots the no-timed-bonus rate and level so later values can be compared against
        // them.
        PreviousTickIncomePerSecond = IncomePerSecondNoTimedBonus;
        PreviousTickLevel = Level;
        IsPreviousDirty = false;
    }

    public override void set_dirty()
    {
        // Only raises the flags; the recalculation happens on the next tick.
        base.set_dirty();

        m_is_income_dirty = true;
        m_is_maturation_dirty = true;
    }

    public void upgrade_gilded_level()
    {
        if (IsMaxedGilded)
        {
            return;
        }

        // The cost is for the level being bought, one above the current one; if the currency
        // cannot be removed nothing changes and no event fires.
        double cost = Definition.get_gilded_upgrade_cost(GildedLevel + 1);

        if (!PlayerResourceManager.remove_amount(PlayerResourceType.CurrencyGoldEmpire, cost, PlayerResourceSource.GoldEmpire))
        {
            return;
        }

        TierType previous_tier = Definition.get_gilded_tier(GildedLevel);
        // The pre-increment writes the new level to the save and reads it back, so new_tier is the
        // tier for the bought level.
        TierType new_tier = Definition.get_gilded_tier(++GildedLevel);

        // Income is marked dirty rather than recomputed, so the new gilded bonus shows from the
        // next tick.
        set_income_dirty();

        if (previous_tier != new_tier)
        {
            // Crossing into a new tier switches the palette to that tier's palette and refreshes
            // affecting advisors, because gold-empire perks are filtered by tier.
            ActivePalette = GoldEmpireManager.PALETTE_TYPE[new_tier];
            update_affecting_advisors();
        }

        // Level event fires before the tier event, and the tier event only on a tier change.
        if (on_franchise_gilded_level_event != null)
        {
            on_franchise_gilded_level_event(this, cost, GildedLevel);
        }

        if (previous_tier != new_tier && on_franchise_gilded_tier_event != null)
        {
            on_franchise_gilded_tier_event(this, new_tier);
        }
    }

    protected override void update_advisor_properties()
    {
        base.update_advisor_properties();

        // Cached so callers read flags without walking the advisor perks each time.
        IsIncomeBoostedByAdvisor = is_income_boosted_by_advisor();
        IsTapIncomeBoostedByAdvisor = is_tap_income_boosted_by_advisor(false);
        IsCriticalIncomeBoostedByAdvisor = is_tap_income_boosted_by_advisor(true);
    }

    protected override void add_listeners()
    {
        base.add_listeners();

        // Subscribes to static events; each handler below only marks income or maturation dirty
        // when the event concerns this building's lineage or currency.
        AdvisorBase.on_advisor_count_changed_event += on_advisor_count_changed_listener;
        AdvisorManager.on_advisor_passive_bonus_changed_event += on_advisor_passive_bonus_changed_listener;
        AdvisorManager.on_advisor_preset_activated_event += on_advisor_preset_activated_listener;
        BuildingManager.on_timed_income_multiplier_added_event += on_timed_income_multiplier_added_listener;
        KingdomManager.on_lineage_changed_event += on_lineage_changed_listener;
        LuckyEventManager.on_lucky_event_accepted_event += on_lucky_event_accepted_listener;
        LuckyEventManager.on_lucky_event_complete_event += on_lucky_event_complete_listener;
        PerkPrestige.on_perk_activated_event += on_perk_activated_listener;
        PlayerManager.on_prestige_income_coefficient_changed_event += on_prestige_income_coefficient_changed_listener;
        PlayerResource.on_currency_prestige_changed_event += on_currency_prestige_changed_listener;
        PlayerResource.on_income_multiplier_changed_event += on_income_multiplier_changed_listener;
        ProfitBoostManager.on_profit_boost_activated_event += on_profit_boost_activated_listener;
        ProfitBoostManager.on_profit_boost_expired_event += on_profit_boost_expired_listener;
        ProfitBoostManager.on_profit_boost_upgraded_event += on_profit_boost_upgraded_listener;
        TimedEffectShop.on_timed_effect_shop_expired_event += on_timed_effect_shop_expired_listener;
    }

    protected override void cache_save_keys(int save_index)
    {
        base.cache_save_keys(save_index);

        // Each key is prefixed with SaveKeyBase from the base class, so values are stored per
        // building.
        m_save_key_date_mature = SaveKeyBase + SAVE_KEY_DATE_MATURE;
        m_save_key_gold_level = SaveKeyBase + SAVE_KEY_GOLD_LEVEL;
        m_save_key_palette = SaveKeyBase + SAVE_KEY_PALETTE;
        m_save_key_previous_tick_income = SaveKeyBase + SAVE_KEY_PREVIOUS_TICK_INCOME;
        m_save_key_previous_tick_level = SaveKeyBase + SAVE_KEY_PREVIOUS_TICK_LEVEL;
    }

    void calculate_income(double time)
    {
        // Unpurchased buildings report zero income in all three values, and the lucky-event flag
        // is left as it was.
        if (!IsPurchased)
        {
            IncomeNoTimedBonus = IncomeNoAdvisors = Income = 0;

            return;
        }

        // The 1e+308 clamp keeps values within a double range that later multiplications and the
        // IsMaxed check rely on.
        IncomeNoTimedBonus = Math.Min(get_income(0), 1e+308);
        IncomeNoAdvisors = Math.Min(get_income(time), 1e+308);

        IsAffectedByLuckyEvent = false;

        // A maturation-income lucky event for this lineage is only taken when it raises income,
        // and only then is the building flagged as affected.
        if (LuckyEventManager.CurrentTimedEvent is LuckyEventTimedEffect lucky_event)
        {
            if (lucky_event.LineageType == LineageType && lucky_event.LuckyEventType == LuckyEventType.MaturationIncome)
            {
                double lucky_event_value = lucky_event.get_bonus(IncomeNoAdvisors, time);

                if (lucky_event_value > IncomeNoAdvisors)
                {
                    IncomeNoAdvisors = lucky_event_value;
                    IsAffectedByLuckyEvent = true;
                }
            }
        }

        // Profit boosts apply after the lucky event and before advisors, so they stay part of
        // IncomeNoAdvisors.
        IncomeNoAdvisors = ProfitBoostManager.get_income_bonus(LineageType, IncomeNoAdvisors, time);

        double advisor_total_value = AdvisorManager.get_total_value(PerkType.Income, LineageType, KingdomType, Definition);

        TierType tier = Definition.get_gilded_tier(GildedLevel);

        // The gold-tier gold-empire perk applies from Gold upward. The platinum-tier perk applies
        // only from Platinum upward. The two multiply together.
        if (tier == TierType.Gold || tier == TierType.Platinum)
        {
            advisor_total_value *= AdvisorManager.get_total_value(PerkType.GoldEmpireIncome, LineageType, KingdomType, Definition, TierType.Gold);
        }

        if (tier == TierType.Platinum)
        {
            advisor_total_value *= AdvisorManager.get_total_value(PerkType.GoldEmpireIncome, LineageType, KingdomType, Definition, TierType.Platinum);
        }

        // An advisor total at or below epsilon is treated as no advisor effect, leaving Income
        // equal to IncomeNoAdvisors and IncomeNoTimedBonus untouched.
        if (advisor_total_value > double.Epsilon)
        {
            Income = IncomeNoAdvisors * advisor_total_value;

            IncomeNoTimedBonus *= advisor_total_value;
        }
        else
        {
            Income = IncomeNoAdvisors;
        }

        // All three results are floored to whole numbers and clamped again after the
        // multiplications.
        Income = Math.Min(Math.Floor(Income), 1e+308);
        IncomeNoAdvisors = Math.Min(Math.Floor(IncomeNoAdvisors), 1e+308);
        IncomeNoTimedBonus = Math.Min(Math.Floor(IncomeNoTimedBonus), 1e+308);
    }

    double get_income(double time)
    {
        // Base per-level income plus the prestige bonus as a fraction of it. Example: IncomeBase
        // 5, Level 4, bonus 0.5 gives 20 plus 10, so 30.
        double income = Definition.IncomeBase * Level;

        income += income * PlayerManager.get_prestige_income_bonus(LineageType);

        double perk_total_value = PerkManager.get_total_value(PerkType.Income, LineageType, KingdomType, Definition);

        // A perk total at or below epsilon is skipped so a missing perk leaves income unchanged.
        if (perk_total_value > double.Epsilon)
        {
            income *= perk_total_value;
        }

        PlayerResourceType income_multiplier_resource_type = KingdomManager.INCOME_MULTIPLIER[LineageType];

        // A time of zero selects the stored multiplier amount; any other time asks BuildingManager
        // for the multiplier in effect at that time. Multipliers of 1 or less are ignored in both
        // branches.
        if (time != 0)
        {
            double multiplier = BuildingManager.get_income_multiplier(income_multiplier_resource_type, time);

            if (multiplier > 1)
            {
                income *= multiplier;
            }
        }
        else
        {
            double multiplier = PlayerResourceManager.get_amount(income_multiplier_resource_type);

            if (multiplier > 1)
            {
                income *= multiplier;
            }
        }

        if (GildedLevel > 0)
        {
            // Gilded levels scale income by one plus level times the coefficient; with a
            // coefficient of 0.1, level 3 gives a factor of 1.3.
            income *= 1 + GildedLevel * GoldEmpireManager.IncomeCoefficient;
        }

        return income;
    }

    bool is_income_boosted_by_advisor()
    {
        for (int i = 0; i < AffectingAdvisors.Count; i++)
        {
            if (AffectingAdvisors[i] == null)
            {
                continue;
            }

            // The tier rules below match calculate_income: gold-tier gold-empire perks count from
            // Gold upward, platinum-tier ones only at Platinum.
            TierType tier = Definition.get_gilded_tier(GildedLevel);

            for (int j = 0; j < AffectingAdvisors[i].Perks.Length; j++)
            {
                AdvisorPerk perk = AffectingAdvisors[i].Perks[j];

                if (!is_affected_by_advisor_perk(perk))
                {
                    continue;
                }

                if (perk.PerkType == PerkType.Income || perk.PerkType == PerkType.Maturation)
                {
                    return true;
                }

                if (tier == TierType.Gold || tier == TierType.Platinum)
                {
                    if (perk.PerkType == PerkType.GoldEmpireIncome && perk.TierType == TierType.Gold)
                    {
                        return true;
                    }
                }

                if (tier == TierType.Platinum)
                {
                    if (perk.PerkType == PerkType.GoldEmpireIncome && perk.TierType == TierType.Platinum)
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    bool is_tap_income_boosted_by_advisor(bool is_critical)
    {
        // Anything that boosts income also counts as boosting taps, because tap value is derived
        // from Income.
        if (is_income_boosted_by_advisor())
        {
            return true;
        }

        for (int i = 0; i < AffectingAdvisors.Count; i++)
        {
            if (AffectingAdvisors[i] == null)
            {
                continue;
            }

            for (int j = 0; j < AffectingAdvisors[i].Perks.Length; j++)
            {
                AdvisorPerk perk = AffectingAdvisors[i].Perks[j];

                if (!is_affected_by_advisor_perk(perk))
                {
                    continue;
                }

                if (perk.PerkType == PerkType.TapIncome)
                {
                    return true;
                }

                // Crit potency counts only when asked about critical taps.
                if (is_critical && perk.PerkType == PerkType.TapCritPotency)
                {
                    return true;
                }
            }
        }

        return false;
    }

    void process_lucky_event(LuckyEventType lucky_event_type)
    {
        // Clears the flag for every event type; calculate_income sets it again if a
        // maturation-income event still applies when income is next computed.
        IsAffectedByLuckyEvent = false;

        switch (lucky_event_type)
        {
            case LuckyEventType.MaturationIncome:
                set_income_dirty();
                break;
        }
    }

    void set_income_dirty()
    {
        m_is_income_dirty = true;
    }

    void set_maturation_dirty()
    {
        m_is_maturation_dirty = true;
    }

    void update_income(double time)
    {
        // The flag is cleared before computing, so a listener that marks income dirty during the
        // event below is kept for the next tick.
        m_is_income_dirty = false;

        double previous = Income;
        double previous_no_advisors = IncomeNoAdvisors;
        double previous_no_timed_bonus = IncomeNoTimedBonus;

        calculate_income(time);

        // When none of the three values changed, per-second rates are left alone and no event is
        // raised.
        if (Income == previous && IncomeNoAdvisors == previous_no_advisors && IncomeNoTimedBonus == previous_no_timed_bonus)
        {
            return;
        }

        update_income_per_second();

        if (on_franchise_income_changed_event != null)
        {
            on_franchise_income_changed_event(this);
        }
    }

    void update_income_per_second()
    {
        // With no positive cycle length the per-second values keep their previous contents.
        if (Maturation <= 0)
        {
            return;
        }

        IncomePerSecond = IsPurchased ? Math.Min(Income / Maturation, 1e+308) : 0;
        // The no-advisor rate divides by the no-advisor maturation so advisors are excluded from
        // both parts.
        IncomePerSecondNoAdvisors = IsPurchased ? Math.Min(IncomeNoAdvisors / MaturationNoAdvisors, 1e+308) : 0;
        IncomePerSecondNoTimedBonus = IsPurchased ? Math.Min(IncomeNoTimedBonus / Maturation, 1e+308) : 0;

        IsPreviousDirty = true;
    }

    void update_maturation(double time)
    {
        // Returns before clearing the dirty flag, so an unpurchased building is re-examined on
        // every tick.
        if (!IsPurchased)
        {
            return;
        }

        m_is_maturation_dirty = false;

        double previous = Maturation;
        double previous_no_advisors = MaturationNoAdvisors;

        // A building with no stored anchor starts its first cycle at the given time.
        if (!SaveSystem.has_key(m_save_key_date_mature))
        {
            TimeMaturePrevious = time;
        }

        Maturation = MaturationNoAdvisors = Definition.get_maturation(Level, KingdomType);

        double advisor_total_value = AdvisorManager.get_total_value(PerkType.Maturation, LineageType, KingdomType, Definition);

        // A maturation advisor total divides the cycle length; a total of 2 halves a 10-second
        // cycle to 5 seconds.
        if (advisor_total_value > 0)
        {
            Maturation = MaturationNoAdvisors / advisor_total_value;
        }

        double seconds_until_mature = get_seconds_until_mature(time);

        // A remaining wait longer than the new cycle restarts the cycle now, except for a flagged
        // time cheater who is at least an hour out of sync; the flag stays set so the next tick
        // checks again.
        if (seconds_until_mature > Maturation)
        {
            if (Main.SecondsOutOfSync < TimeUtilities.SECONDS_IN_AN_HOUR || !Main.IsTimeCheater)
            {
                TimeMaturePrevious = time;
            }

            m_is_maturation_dirty = true;
        }

        // Only a change in the advised maturation updates per-second rates and raises the event; a
        // change in MaturationNoAdvisors alone does not.
        if (Maturation == previous)
        {
            return;
        }

        update_income_per_second();

        if (on_franchise_maturation_changed_event != null)
        {
            on_franchise_maturation_changed_event(this);
        }
    }

    protected override void on_advisor_activated_listener(LineageType lineage_type, int slot, AdvisorBase new_advisor, AdvisorBase old_advisor)
    {
        base.on_advisor_activated_listener(lineage_type, slot, new_advisor, old_advisor);

        set_income_dirty();
        set_maturation_dirty();
    }

    protected override void on_advisor_count_changed_listener(AdvisorBase advisor, bool is_new_level, bool is_new_unlock, AdvisorSource source)
    {
        base.on_advisor_count_changed_listener(advisor, is_new_level, is_new_unlock, source);

        // Only a new advisor level changes perk values, so other count changes leave the cached
        // values alone.
        if (is_new_level)
        {
            set_income_dirty();
            set_maturation_dirty();
        }
    }

    protected override void on_advisor_preset_activated_listener(LineageType lineage_type)
    {
        base.on_advisor_preset_activated_listener(lineage_type);

        set_income_dirty();
        set_maturation_dirty();
    }

    void on_advisor_passive_bonus_changed_listener()
    {
        set_income_dirty();
    }

    void on_currency_prestige_changed_listener(PlayerResource player_resource, double delta, PlayerResourceSource source)
    {
        if (player_resource.PlayerResourceType == KingdomManager.CURRENCY_PRESTIGE[LineageType])
        {
            set_income_dirty();
        }
    }

    void on_income_multiplier_changed_listener(PlayerResource player_resource, double delta, PlayerResourceSource source)
    {
        if (player_resource.PlayerResourceType == KingdomManager.INCOME_MULTIPLIER[LineageType])
        {
            set_income_dirty();
        }
    }

    void on_lineage_changed_listener(LineageType previous_lineage_type, LineageType new_lineage_type)
    {
        set_income_dirty();
        set_maturation_dirty();
    }

    void on_lucky_event_accepted_listener(LuckyEvent lucky_event)
    {
        if (lucky_event.LineageType != LineageType)
        {
            return;
        }

        // Accepting and completing an event for this lineage both go through the same reset and
        // recalculation.
        process_lucky_event(lucky_event.LuckyEventType);
    }

    void on_lucky_event_complete_listener(LuckyEventTimedEffect lucky_event_effect)
    {
        if (lucky_event_effect.LineageType != LineageType)
        {
            return;
        }

        process_lucky_event(lucky_event_effect.LuckyEventType);
    }

    void on_perk_activated_listener(PerkPrestige perk)
    {
        switch (perk.PerkType)
        {
            // Prestige perks of other types are ignored here.
            case PerkType.Income:
                set_income_dirty();
                break;
            case PerkType.Maturation:
                set_maturation_dirty();
                break;
        }
    }

    void on_prestige_income_coefficient_changed_listener(LineageType lineage_type)
    {
        if (lineage_type == LineageType)
        {
            set_income_dirty();
        }
    }

    void on_profit_boost_activated_listener(LineageType lineage_type, ProfitBoostSource source)
    {
        if (lineage_type == LineageType)
        {
            set_income_dirty();
        }
    }

    void on_profit_boost_expired_listener(LineageType lineage_type)
    {
        if (lineage_type == LineageType)
        {
            set_income_dirty();
        }
    }

    void on_profit_boost_upgraded_listener(LineageType lineage_type)
    {
        if (lineage_type == LineageType)
        {
            set_income_dirty();
        }
    }

    void on_timed_income_multiplier_added_listener(PlayerResourceType player_resource_type)
    {
        if (KingdomManager.INCOME_MULTIPLIER[LineageType] == player_resource_type)
        {
            set_income_dirty();
        }
    }

    void on_timed_effect_shop_expired_listener(ProductShop product)
    {
        // Only the expiry of a timed income-multiplier product for this lineage affects income.
        ProductShopTimedIncomeMultiplier income_multiplier_product = product as ProductShopTimedIncomeMultiplier;

        if (income_multiplier_product != null && income_multiplier_product.LineageType == LineageType)
        {
            set_income_dirty();
        }
    }
}
