/*
 * Tracks the player's level and runs prestige. It computes how much prestige currency the player
 * could earn, exchanges currencies and clears buildings when prestiging, and keeps per-lineage
 * prestige income coefficients current. setup must run before the income bonus is read: it hooks
 * advisor, building and perk events, then calls load, which fills the coefficient table and lifts
 * the saved level. perform_prestige runs as a coroutine that raises start and complete events
 * around the exchange, with IsPrestigeOccuring set in between.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class Player : MonoBehaviourSingletonVersioned<Player>
{
    private const string SAVE_KEY_LEVEL = "Player::Level";
    
    public static event Action on_player_level_changed_event;
    public static event Action<bool>                      on_player_prestige_start_event;
    public static event Action<bool, PlayerResourceChangeData> on_player_prestige_complete_event;
    public static event Action<LineageType>               on_prestige_income_coefficient_changed_event;

    /// <summary>
    /// Passed to the scroll-back coroutine, and also used as the length in seconds of the final
    /// wait of a reset prestige.
    /// </summary>
    [SerializeField] int m_prestige_event_delay;

    /// <summary>
    /// Premium-currency prestige cost per lineage, created on first read and kept afterwards.
    /// </summary>
    private Dictionary<LineageType, PlayerResourceChangeData> m_prestige_premium_currency_cost = new Dictionary<LineageType, PlayerResourceChangeData>();
    private PlayerResourceChangeData m_prestige_without_reset = new PlayerResourceChangeData(PlayerResourceType.PrestigeWithoutReset, 1);
    /// <summary>
    /// Filled for every defined lineage by update_prestige_income_coefficients.
    /// get_prestige_income_bonus reads it with the indexer, so a lineage not yet filled throws.
    /// </summary>
    private Dictionary<LineageType, double> m_prestige_income_coefficients = new Dictionary<LineageType, double>();


    public bool IsPrestigeOccuring { get; private set; }

    public override int SystemVersion { get { return 1; } }
    protected override string SystemSaveKey { get { return "Player"; } }

    /// <summary>
    /// Read and written straight through SaveSystem, so every change is persisted and nothing is
    /// cached here. A missing key reads as 0.
    /// </summary>
    public int Level
    {
        get
        {
            return SaveSystem.get_int(SAVE_KEY_LEVEL, 0);
        }

        private set
        {
            SaveSystem.set_int(SAVE_KEY_LEVEL, value);
        }
    }
   
    public bool IsPrestigeAvailable
    {
        get
        {
            // Once any Earth prestige has happened, the option stays available regardless of the
            // current potential amount.
            return (Statistics.get_num_prestiges(LineageType.Earth) > 0 ||
                get_potential_currency_prestige() >= get_min_currency_prestige());
        }
    }

    public PlayerResourceChangeData PrestigePremiumCurrencyCost
    {
        get
        {
            // A held PrestigeWithoutReset resource of amount 1 takes precedence over paying
            // premium currency.
            if (MonoBehaviourSingleton<PlayerResourceManager>.Instance.has_amount(m_prestige_without_reset))
                return m_prestige_without_reset;
            LineageType lineage_type = KingdomManager.ActiveLineage;
            // Built from SHOP_PRESTIGE_COST on the first read for each lineage, so later changes
            // to that value don't reach a lineage that is already cached.
            if (!m_prestige_premium_currency_cost.ContainsKey(lineage_type))
                m_prestige_premium_currency_cost[lineage_type] = new PlayerResourceChangeData(PlayerResourceType.CurrencyPremium, ABVariables.SHOP_PRESTIGE_COST.Value);
            return m_prestige_premium_currency_cost[lineage_type];
        }
    }

    public void setup()
    {
        this.add_listeners();
        this.load();
    }

    public double get_min_currency_prestige(LineageType lineage_type = LineageType.Invalid)
    {
        if (lineage_type == LineageType.Invalid)
            lineage_type = KingdomManager.ActiveLineage;
        return GameHelperTycoon.get_float(ABVariables.RESTIGE_MINIMUM_AMOUNT, lineage_type);
    }

    public double get_potential_currency_prestige(LineageType lineage_type = LineageType.Invalid)
    {
        if (lineage_type == LineageType.Invalid)
            lineage_type = KingdomManager.ActiveLineage;

        double soft_currency_amount          = (double) MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_amount_since_prestige(KingdomManager.CURRENCY_SOFT[lineage_type]);
        double prestige_currency_amount      = (double) MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_amount(KingdomManager.CURRENCY_PRESTIGE[lineage_type]);
        // Despite the names, exponent holds 10 raised to the configured exponent and is used as a
        // divisor, and root holds the reciprocal of the configured root.
        double exponent                      = Math.Pow(10f, ABVariables.PRESTIGE_EARNED_EXPONENT[(int)lineage_type].Value);
        double root                          = 1f / ABVariables.PRESTIGE_EARNED_ROOT[(int)lineage_type].Value;
        // Example: coefficient 1, configured exponent 2 (divisor 100), configured root 2, 10000
        // soft currency earned since the last prestige, 4 prestige currency held and reduction 0.5
        // give 1 * (10000 / 100)^(1/2) - 4 * 0.5 = 10 - 2 = 8.
        double potential_prestige_unrounded  = ABVariables.PRESTIGE_EARNED_COEFFICIENT[(int)lineage_type].Value * Math.Pow(soft_currency_amount / exponent, root);
        potential_prestige_unrounded -= prestige_currency_amount * ABVariables.PRESTIGE_EARNED_REDUCTION_COEFFICIENT[(int)lineage_type].Value;
        
        // A zero or negative result returns 0 before any multiplier is applied.
        if (potential_prestige_unrounded <= 0f)
            return 0.0;
        
        double second_chance_coefficient = MonoBehaviourSingleton<PerkManager>.Instance.get_total_value(PerkType.PrestigePotency, lineage_type, KingdomType.Invalid, null);
        // The perk total multiplies directly, while the advisor total below has 1 added first. A
        // total at or below epsilon leaves the value unchanged in both cases.
        if (second_chance_coefficient > Double.Epsilon)
            potential_prestige_unrounded *= second_chance_coefficient;
        
        double advisor_coefficient = MonoBehaviourSingleton<AdvisorManager>.Instance.get_total_value(PerkType.PrestigePotency, lineage_type, KingdomType.Invalid, null);
        if (advisor_coefficient > Double.Epsilon)
            potential_prestige_unrounded *= (advisor_coefficient + 1f);

        // The VIP coefficient is a bonus fraction: 0.2 turns 8 into 9.6.
        potential_prestige_unrounded += potential_prestige_unrounded * MonoBehaviourSingleton<VIPManager>.Instance.CoefficientCurrencyPrestige;

        // Results at or above 1e308 return 1e308 minus the held amount, so the held amount plus
        // the result equals 1e308. Smaller results are floored, so 9.6 becomes 9.
        if (potential_prestige_unrounded >= 1e308)
            return 1e308 - prestige_currency_amount;
        return Math.Min(Math.Floor(potential_prestige_unrounded), 1e308);
    }

    public double get_prestige_income_bonus(LineageType lineage_type)
    {
        PlayerResourceType currency_prestige_type = KingdomManager.CURRENCY_PRESTIGE[lineage_type];
        // Rounds the held amount up before applying the coefficient: with coefficient 0.02 and
        // 150.3 held, the bonus is 151 * 0.02 = 3.02.
        double prestige_currency_amount = Math.Ceiling(MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_amount(currency_prestige_type));
        return get_prestige_income_bonus(lineage_type, prestige_currency_amount);
    }

    public double get_prestige_income_bonus(LineageType lineage_type, double prestige_currency_amount)
    {
        // Capped at 1e306. This throws if load has not yet filled a coefficient for the lineage.
        return Math.Min(m_prestige_income_coefficients[lineage_type] * prestige_currency_amount, 1e306);
    }

    public double get_required_currency_soft_for_prestige(double desired_prestige, LineageType lineage_type)
    {
        double soft_currency_amount     = (double) MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_amount_since_prestige(KingdomManager.CURRENCY_SOFT[lineage_type]);
        double prestige_currency_amount = (double) MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_amount(KingdomManager.CURRENCY_PRESTIGE[lineage_type]);
        double exponent                 = Math.Pow(10f, ABVariables.PRESTIGE_EARNED_EXPONENT[(int)lineage_type].Value);
        double root                     = 1f / ABVariables.PRESTIGE_EARNED_ROOT[(int)lineage_type].Value;
        // Inverts the base formula of get_potential_currency_prestige, without the perk, advisor
        // and VIP multipliers. Using the earlier example, desired 8 plus 4 * 0.5 gives 10;
        // dividing by coefficient 1 and squaring gives 100; multiplying by the divisor 100 gives
        // 10000. With 6000 already earned, the result is 4000, and it never goes below 0.
        double soft_currency_amount_desired = exponent * Math.Pow((desired_prestige + (prestige_currency_amount * ABVariables.PRESTIGE_EARNED_REDUCTION_COEFFICIENT[(int)lineage_type].Value)) / ABVariables.PRESTIGE_EARNED_COEFFICIENT[(int)lineage_type].Value, (1f / root));
        soft_currency_amount_desired -= soft_currency_amount;
        return Math.Max(soft_currency_amount_desired, 0.0);
    }

    public bool is_prestige_premature(LineageType lineage_type = LineageType.Invalid, double suggested_coefficient = 1)
    {
        if (lineage_type == LineageType.Invalid)
            lineage_type = KingdomManager.ActiveLineage;

        bool prestige_premature = false;
        bool perks_preserved = false;

        double prestige_currency_amount = (double)MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_amount(KingdomManager.CURRENCY_PRESTIGE[lineage_type]);
        double potential_prestige = get_potential_currency_prestige(lineage_type);

        // Premature when the potential gain is below the held amount times the suggested ratio and
        // coefficient, or below the lineage minimum. For example, 50 held with a ratio of 0.5
        // needs a gain of at least 25.
        prestige_premature = potential_prestige < prestige_currency_amount * ABVariables.PRESTIGE_SUGGESTED_AMOUNT.Value * suggested_coefficient || potential_prestige < get_min_currency_prestige(lineage_type);
        // The perk-cost test is skipped before the first Earth prestige and whenever perks are
        // preserved. Otherwise it flags the prestige when buying all perks plus one would cost
        // more than the potential gain.
        if (Statistics.get_num_prestiges(LineageType.Earth) == 0 || ABVariables.PRESTIGE_PRESERVE_PERKS.Value)
            perks_preserved = false;
        else
            perks_preserved = MonoBehaviourSingleton<PerkManager>.Instance.calculate_cost_purchase_all_plus_one(KingdomManager.CURRENCY_PRESTIGE[lineage_type], prestige_currency_amount) > potential_prestige;
        return prestige_premature || perks_preserved;
    }

    public double get_suggested_prestige(LineageType lineage_type = LineageType.Invalid, double suggested_coefficient = 1)
    {
        if (lineage_type == LineageType.Invalid)
            lineage_type = KingdomManager.ActiveLineage;

        double prestige_currency_amount = (double) MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_amount(KingdomManager.CURRENCY_PRESTIGE[lineage_type]);

        double suggested_prestige = Math.Max(prestige_currency_amount * ABVariables.PRESTIGE_SUGGESTED_AMOUNT.Value * suggested_coefficient, get_min_currency_prestige(lineage_type));
        // When perks are not preserved, the suggestion rises to the cost of buying all perks plus
        // one, even before the first Earth prestige, a case is_prestige_premature does not test.
        if (!ABVariables.PRESTIGE_PRESERVE_PERKS.Value)
            suggested_prestige = Math.Max(suggested_prestige, MonoBehaviourSingleton<PerkManager>.Instance.calculate_cost_purchase_all_plus_one(KingdomManager.CURRENCY_PRESTIGE[lineage_type], prestige_currency_amount));
        
        return suggested_prestige;
    }

    public override void load()
    {
        base.load();

        this.update_prestige_income_coefficients();

        int max_franchise_tier = Statistics.get_max_franchise_tier(LineageType.Earth);
        // The saved level only rises here: it is lifted to at least one above the highest Earth
        // franchise tier.
        if (this.Level < max_franchise_tier + 1)
            this.Level = max_franchise_tier + 1;
    }

    public void perform_prestige(bool reset)
    {
        // Returns at once. The prestige finishes over later frames, signalled by
        // on_player_prestige_complete_event.
        StartCoroutine(perform_prestige_coroutine(reset));
    }

    private void add_listeners()
    {
        AdvisorManager.on_advisor_activated_event += this.on_advisor_activated_listener;
        AdvisorBase.on_advisor_count_changed_event += this.on_advisor_count_changed_listener;
        BuildingBase.on_building_upgraded_event += this.on_building_upgraded_listener;
        PerkPrestige.on_perk_activated_event += this.on_perk_activated_listener;
        PerkPrestige.on_perk_deactivated_event += this.on_perk_deactivated_listener;
    }

    private double calculate_soft_currency_amount_start_after_prestige(LineageType lineage_type)
    {
        double prestige_currency_amount = (double) MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_amount(KingdomManager.CURRENCY_PRESTIGE[lineage_type]);
        double soft_currency_amount = MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_amount_start(KingdomManager.CURRENCY_SOFT[lineage_type]);
        // This runs after the gain has been credited, so the held amount already includes it.
        // Example: a start amount of 100, 20 held and coefficient 0.05 give 100 + 100 * 20 * 0.05
        // = 200, plus the fixed bonus for Earth.
        soft_currency_amount += soft_currency_amount * prestige_currency_amount * ABVariables.PRESTIGE_CURRENCY_SOFT_COEFFICIENT[(int)lineage_type].Value;
        if (lineage_type == LineageType.Earth)
            soft_currency_amount += ABVariables.PRESTIGE_BONUS_CURRENCY_SOFT.Value;
        return soft_currency_amount;
    }

    private void exchange_currencies_for_prestige(bool reset)
    {
        LineageType lineage = KingdomManager.ActiveLineage;
        PlayerResourceType currency_prestige = KingdomManager.ActiveCurrencyPrestige;
        
        double potential_prestige_currency_amount = get_potential_currency_prestige();

        // The gain is always credited; without a reset nothing else changes here.
        MonoBehaviourSingleton<PlayerResourceManager>.Instance.add_amount(currency_prestige, potential_prestige_currency_amount, PlayerResourceSource.Prestige);
        if (!reset)
            return;

        PlayerResourceType currency_soft = KingdomManager.CURRENCY_SOFT[lineage];
        double soft_currency_amount = this.calculate_soft_currency_amount_start_after_prestige(lineage);
        // The soft currency balance is replaced by the computed start amount, not added to.
        MonoBehaviourSingleton<PlayerResourceManager>.Instance.set_amount(currency_soft, soft_currency_amount, PlayerResourceSource.Prestige);
    }

    private void update_prestige_income_coefficients()
    {
        for (int index = 0; index < MonoBehaviourSingleton<KingdomManager>.Instance.LineageDefinitions.Count; ++index)
        {
            LineageType lineage_type = MonoBehaviourSingleton<KingdomManager>.Instance.LineageDefinitions[index].LineageType;

            double coefficient_advisor = MonoBehaviourSingleton<AdvisorManager>.Instance.get_total_value(PerkType.CurrencyPrestigePotency, lineage_type, KingdomType.Invalid, null);
            double coefficient_perk    = MonoBehaviourSingleton<PerkManager>.Instance.get_total_value(PerkType.CurrencyPrestigePotency, lineage_type, KingdomType.Invalid, null);

            double coefficient_prestige = ABVariables.PRESTIGE_INCOME_COEFFICIENT[(int)lineage_type].Value + coefficient_advisor + coefficient_perk;
            // Unchanged coefficients are skipped, so the change event fires only for lineages
            // whose value moved or that are seen for the first time. Example: base 0.02 plus
            // advisor 0.01 plus perk 0.005 gives 0.035.
            if (m_prestige_income_coefficients.ContainsKey(lineage_type) && m_prestige_income_coefficients[lineage_type] == coefficient_prestige)
                continue;

            m_prestige_income_coefficients[lineage_type] = coefficient_prestige;
            if (on_prestige_income_coefficient_changed_event != null)
                on_prestige_income_coefficient_changed_event(lineage_type);
        }
    }

    private IEnumerator perform_prestige_coroutine(bool reset)
    {
        if (on_player_prestige_start_event != null)
            on_player_prestige_start_event(reset);

        this.IsPrestigeOccuring = true;
        MonoBehaviourSingleton<SoundManager>.Instance.play_sound(SoundType.EventActivateBizbots, 0f);
        if (reset)
            yield return StartCoroutine(MonoBehaviourSingleton<UIManager>.Instance.scroll_to_beginning(m_prestige_event_delay));

        PlayerResourceType currency_prestige_type = KingdomManager.ActiveCurrencyPrestige;
        double currency_prestige_previous = MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_amount(currency_prestige_type);

        this.exchange_currencies_for_prestige(reset);

        // The delta is measured around the exchange, so it is the amount actually credited rather
        // than a separately computed potential.
        PlayerResourceChangeData currency_prestige_delta = new PlayerResourceChangeData(currency_prestige_type, MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_amount(currency_prestige_type) - currency_prestige_previous);

        if (reset)
        {
            // Buildings are cleared only for the active lineage. Perks tied to its prestige
            // currency are deactivated unless the preserve-perks variable is set.
            MonoBehaviourSingleton<BuildingManager>.Instance.clear_buildings(KingdomManager.ActiveLineage);
            if (!ABVariables.PRESTIGE_PRESERVE_PERKS.Value)
                MonoBehaviourSingleton<PerkManager>.Instance.deactivate_all_perks(currency_prestige_type);
            yield return new WaitForSeconds(0.1f);
            MonoBehaviourSingleton<SoundManager>.Instance.play_sound(SoundType.EventPrestigeChoir, 0f);
            yield return new WaitForSeconds(m_prestige_event_delay);
        }

        // One more frame passes before IsPrestigeOccuring clears and the complete event delivers
        // the reset flag and the measured delta.
        yield return null;
        this.IsPrestigeOccuring = false;

        if (on_player_prestige_complete_event != null)
            on_player_prestige_complete_event(reset, currency_prestige_delta);
    }

    private void on_advisor_activated_listener(LineageType lineage_type, int slot, AdvisorBase new_advisor, AdvisorBase old_advisor)
    {
        this.update_prestige_income_coefficients();
    }

    private void on_advisor_count_changed_listener(AdvisorBase advisor, bool is_new_level, AdvisorSource source)
    {
        // Only advisor level-ups recompute coefficients; other count changes are ignored.
        if (is_new_level)
            this.update_prestige_income_coefficients();
    }

    private void on_building_upgraded_listener(BuildingBase building, BuildingBase.UpgradeInfo upgrade_info)
    {
        // Only milestone upgrades of franchise buildings can raise the level.
        if (building.BuildingType != BuildingType.Franchise || !upgrade_info.IsMilestone)
            return;

        BuildingFranchise building_franchise = building as BuildingFranchise;
        // Example: franchise type value 2 at tier 3 gives level 6. This replaces a saved level of
        // 5 and raises on_player_level_changed_event; a saved level of 6 or more stays unchanged.
        int level = (int)building_franchise.FranchiseType + building_franchise.Tier + 1;
        if (level <= this.Level)
            return;

        this.Level = level;
        if (on_player_level_changed_event != null)
            on_player_level_changed_event();
    }

    private void on_perk_activated_listener(PerkPrestige perk, PerkPrestige.ActivateSource source)
    {
        this.update_prestige_income_coefficients();
    }

    private void on_perk_deactivated_listener(PerkPrestige perk)
    {
        this.update_prestige_income_coefficients();
    }

    #region Cached MonoBehavior Methods
    private void Awake()
    {
        MonoBehaviourSingleton<Player>.Instance = this;
    }
    #endregion
}
