/*
 * Manages the Gold Empire feature: a saved unlock flag, a once-per-kingdom advisor claim, and
 * settings taken from serialized fields and AB variables. Unlock state is worked out on demand.
 * Reading IsAvailable or DescriptionUnavailable runs check_unlock_requirements, which steps
 * through a chain of gates and saves the flag once any gate passes, so later reads return early.
 * Advisor lookups map a kingdom to its lineage and ask the matching GoldEmpireLineageDefinition
 * for the advisor. Claiming an advisor raises its count, saves the claim under the kingdom's key
 * and raises an event. The private unit_test methods run these paths against live save data.
 */
using System;
using System.Collections.Generic;

using UnityEngine;



public class GoldEmpireManager : MonoBehaviourSingletonTycoon<GoldEmpireManager> {

// Properties

    public static double IncomeCoefficient { get; private set; }

    public static bool IsAvailable {
        get {
            // Reading this property can write save data: the check may set the saved flag as a
            // side effect.
            check_unlock_requirements();
            return SaveSystem.get_bool(SAVE_KEY_AVAILABLE, false);
        }
    }

    public static double CurrencySoftRequirement {
        get {
            // A negative value means not yet computed. If the AB value does not parse or the
            // divisor is not positive, the cache stays at -1.0, the property returns -1.0, and the
            // next read tries again.
            if (s_currency_soft_requirement < 0.0) {

                double variable_value = 0.0;
                double coefficient    = Data.m_unlock_currency_soft_divisor;

                if (double.TryParse(ABVariables.GOLD_EMPIRE_PRODUCT_SOFT_PRICE_BASE[0].Value, out variable_value)
                &&  coefficient > 0.0
                ) {
                    // For example, a base price of "1000" and a divisor of 4 give a requirement of
                    // 250, which is cached for every later read.
                    s_currency_soft_requirement = variable_value / coefficient;
                }
            }
            return s_currency_soft_requirement;
        }
    }

    /// <summary>
    /// Runs the check with description updates on. If the saved flag is already set, the check
    /// returns before touching the text, so this returns whatever was last written (empty at
    /// startup).
    /// </summary>
    public static string DescriptionUnavailable { get { check_unlock_requirements(true); return s_description_unlock; } }

// Constants

    private const string SAVE_KEY_AVAILABLE = "GoldEmpireManager::Available";

    /// <summary>
    /// Maps a tier to the palette used to draw it; TierType.None falls back to the default palette.
    /// </summary>
    public static Dictionary<TierType, PaletteType> PALETTE_TYPE = new Dictionary<TierType, PaletteType>() {
        { TierType.Invalid,     PaletteType.Invalid     },
        { TierType.Gold,        PaletteType.Gold        },
        { TierType.Platinum,    PaletteType.Platinum    },
        { TierType.None,        PaletteType.Default     }
    };

    /// <summary>
    /// Save key for each kingdom's claimed flag. The indexers below throw KeyNotFoundException for
    /// a kingdom with no entry (the tests index KingdomType.Invalid, which is not listed), and
    /// setup hands this map to GameHelperTycoon.pad_missing_enums with "NULL" before those lookups.
    /// </summary>
    private static Dictionary<KingdomType, string> SAVE_KEY_ADVISOR_CLAIMED = new Dictionary<KingdomType, string>() {
        { KingdomType.DustValley,       "GoldEmpireManager::AdvisorClaimedKingdomA" },
        { KingdomType.MotoCity,         "GoldEmpireManager::AdvisorClaimedKingdomB" },
        { KingdomType.CapitalistHill,   "GoldEmpireManager::AdvisorClaimedKingdomC" },
        { KingdomType.MoneyWood,        "GoldEmpireManager::AdvisorClaimedKingdomD" },
        { KingdomType.Tapan,            "GoldEmpireManager::AdvisorClaimedKingdomE" },
        { KingdomType.TycoonIsland,     "GoldEmpireManager::AdvisorClaimedKingdomF" },
        { KingdomType.SkyForceOne,      "GoldEmpireManager::AdvisorClaimedKingdomG" },
        { KingdomType.Moonwaukee,       "GoldEmpireManager::AdvisorClaimedKingdomH" },
        { KingdomType.Marstropolis,     "GoldEmpireManager::AdvisorClaimedKingdomI" },
        { KingdomType.PortEuropa,       "GoldEmpireManager::AdvisorClaimedKingdomJ" },
        { KingdomType.SpaceVegas,       "GoldEmpireManager::AdvisorClaimedKingdomK" },
        { KingdomType.HomeworldZeta,    "GoldEmpireManager::AdvisorClaimedKingdomL" },
        { KingdomType.RioDeBonobo,      "GoldEmpireManager::AdvisorClaimedKingdomCA" },
        { KingdomType.Bananarock,       "GoldEmpireManager::AdvisorClaimedKingdomCB" },
        { KingdomType.Apelantis,        "GoldEmpireManager::AdvisorClaimedKingdomCC" },
        { KingdomType.Bananalot,        "GoldEmpireManager::AdvisorClaimedKingdomCD" },
        { KingdomType.Gorillondon,      "GoldEmpireManager::AdvisorClaimedKingdomCE" },
        { KingdomType.Chimpopolis,      "GoldEmpireManager::AdvisorClaimedKingdomCF" }
    };

// Delegates, Events

    public static event Action<KingdomType, AdvisorBase> on_gold_empire_advisor_claimed_event = null;

// Variables

    [SerializeField]
    private double                          m_income_coefficient                = 0.0;
    [SerializeField]
    private double                          m_unlock_currency_soft_divisor      = 1.0;
    [SerializeField]
    private List<GoldEmpireLineageDefinition>  m_advisor_definitions            = null;

    /// <summary>
    /// Cache for CurrencySoftRequirement; -1.0 is the not-computed sentinel.
    /// </summary>
    private static double                   s_currency_soft_requirement         = -1.0;
    /// <summary>
    /// Text written only by check_unlock_requirements when asked to update it; empty means no
    /// locked message.
    /// </summary>
    private static string                   s_description_unlock                = string.Empty;

// Static Functions


    public static void setup() {
        IncomeCoefficient = Data.m_income_coefficient;

        // Pads the claim key map so that lookups for kingdoms without a listed key go through the
        // padded map.
        GameHelperTycoon.pad_missing_enums(SAVE_KEY_ADVISOR_CLAIMED, "NULL", false);
    }

    public static void claim_advisor(KingdomType kingdom_type) {
        // Invalid, ComingSoon and transition kingdoms have no advisor to claim, so they are
        // skipped before any save key is read.
        if (   kingdom_type == KingdomType.Invalid
            || kingdom_type == KingdomType.ComingSoon
            || KingdomManager.is_transition(kingdom_type)
        ) {
            return;
        }

        AdvisorBase advisor = get_advisor(kingdom_type);

        if (advisor == null) {
            return;
        }

        // The claimed flag is not checked first, so calling this again for the same kingdom
        // increments the count again.
        advisor.increment_count(AdvisorManager.AdvisorCountForMaxLevel, AdvisorSource.GoldEmpire);

        // The flag is saved only after the count changes, so has_claimed_advisor turns true only
        // for a claim that found an advisor.
        SaveSystem.set_bool(SAVE_KEY_ADVISOR_CLAIMED[kingdom_type], true);

        // Listeners get the kingdom and the advisor that was just incremented.
        if (on_gold_empire_advisor_claimed_event != null) {
            on_gold_empire_advisor_claimed_event(kingdom_type, advisor);
        }
    }

    public static AdvisorBase get_advisor(KingdomType kingdom_type) {
        if (   kingdom_type == KingdomType.Invalid
            || kingdom_type == KingdomType.ComingSoon
            || KingdomManager.is_transition(kingdom_type)
        ) {
            return null;
        }

        // Finds the kingdom's lineage, then does a linear scan. The first definition with that
        // lineage wins and decides the result, even if it returns null.
        LineageType lineage_type = KingdomManager.get_lineage_type(kingdom_type);
        List<GoldEmpireLineageDefinition> advisor_definitions = Data.m_advisor_definitions;
        for (int i = 0, cnt = advisor_definitions.Count; i < cnt; ++i) {
            GoldEmpireLineageDefinition lineage_definition = advisor_definitions[i];
            if (lineage_definition.LineageType == lineage_type) {
                return lineage_definition.get_advisor(kingdom_type);
            }
        }

        return null;
    }

    public static bool has_claimed_advisor(KingdomType kingdom_type) {
        if (   kingdom_type == KingdomType.Invalid
            || kingdom_type == KingdomType.ComingSoon
            || KingdomManager.is_transition(kingdom_type)
        ) {
            return false;
        }

        // Defaults to false when nothing has been saved for the kingdom.
        return SaveSystem.get_bool(SAVE_KEY_ADVISOR_CLAIMED[kingdom_type], false);
    }

    public override void editor_validate() {
        m_advisor_definitions.ForEach(delegate (GoldEmpireLineageDefinition x) {
        });
    }

// Update

    private static void check_unlock_requirements(bool update_description = false) {
        // Once the flag is saved, every gate below is skipped, and the description is neither
        // rebuilt nor cleared.
        if (SaveSystem.get_bool(SAVE_KEY_AVAILABLE, false)) {
            return;
        }

        // Any Gold Empire currency ever acquired unlocks the feature at once, whatever the other
        // gates say.
        if (Statistics.get_num_acquired(PlayerResourceType.CurrencyGoldEmpire) > 0.0) {
            SaveSystem.set_bool(SAVE_KEY_AVAILABLE, true);
            if (update_description) {
                s_description_unlock = string.Empty;
            }
            return;
        }

        // When the requirement could not be computed it is -1.0, so an acquired amount of zero or
        // more passes this gate.
        if (Statistics.get_num_acquired(PlayerResourceType.CurrencySoftA) < CurrencySoftRequirement) {
            if (update_description) {
                // Builds the locked text from the required soft currency amount, formatted by
                // StringDefinitions.build_string.
                s_description_unlock = Localization.Format(
                    "DESCRIPTION_LOCKED_CURRENCY_SOFT"
                ,   new object[] {
                        StringDefinitions.build_string(
                            PlayerResourceType.CurrencySoftA
                        ,   CurrencySoftRequirement
                        ,   0
                        ,   2
                        ,   true
                        )
                    }
                );
            }
            return;
        }

        // The franchise that gates the unlock is chosen by an AB variable holding a FranchiseType
        // value.
        int franchise_id = ABVariables.GOLD_EMPIRE_UNLOCK_FRANCHISE.Value;
        BuildingFranchise franchise = BuildingManager.get_franchise((FranchiseType)franchise_id);
        // With no such franchise, the method returns without unlocking and leaves the description
        // as it was.
        if (franchise == null) {
            return;
        }

        // Any one of these unlocks it: the franchise has levels, it has been bought at least once,
        // or the player has unlocked a kingdom later than the franchise's own.
        if (   franchise.Level > 0
            || Statistics.get_num_purchases(franchise.FranchiseType) > 0
            || KingdomManager.get_max_kingdom_unlocked() > franchise.KingdomType
        ) {
            SaveSystem.set_bool(SAVE_KEY_AVAILABLE, true);
            if (update_description) {
                s_description_unlock = string.Empty;
            }
            return;
        }

        if (update_description) {
            // The message key comes from the franchise's lineage. The index is shown 1-based, so
            // the first franchise in a lineage shows as 1.
            s_description_unlock = Localization.Format(
                StringDefinitions.KEYS_DESCRIPTION_LOCKED_FRANCHISE[franchise.LineageType]
            ,   new object[] { franchise.Definition.IndexInLineage + 1 }
            );
        }
    }

// Events

    protected override void Awake() {
        base.Awake();
        if (m_unlock_currency_soft_divisor <= 0.0) {
        }
    }

// Unit Tests

    private static bool unit_test_IsAvailable() {
        // Expects a fresh save with no unlock; the test then forces the flag and expects the
        // property to report it.
        Unit.test(     !IsAvailable);
        SaveSystem.set_bool(SAVE_KEY_AVAILABLE, true);
        Unit.test(      IsAvailable);

        return true;
    }

    private static bool unit_test_CurrencySoftRequirement() {
        Unit.test(   !ABVariables.GOLD_EMPIRE_PRODUCT_SOFT_PRICE_BASE.is_null_or_empty());
        Unit.test((  double.Parse(ABVariables.GOLD_EMPIRE_PRODUCT_SOFT_PRICE_BASE[0].Value) > 0.0));
        Unit.test((Data.m_unlock_currency_soft_divisor > 0.0));
        // Checks that the cached property equals base price divided by divisor, the same formula
        // the getter uses.
        Unit.test(
            CurrencySoftRequirement
        ==  double.Parse(ABVariables.GOLD_EMPIRE_PRODUCT_SOFT_PRICE_BASE[0].Value) / Data.m_unlock_currency_soft_divisor
        );

        return true;
    }

    private static bool unit_test_DescriptionUnavailable() {
        Unit.test(!string.IsNullOrEmpty(DescriptionUnavailable));

        return true;
    }

    private static bool unit_test_setup() {
        setup();
        Unit.test(IncomeCoefficient > 0.0);

        return true;
    }

    private static bool unit_test_claim_advisor() {
        claim_advisor(KingdomType.Invalid);
        // A claim for Invalid returns early, so its key must still read false.
        Unit.test(!SaveSystem.get_bool(
            SAVE_KEY_ADVISOR_CLAIMED[KingdomType.Invalid]
        ,   false
        ));

        // Starts at index 1 and checks that each claimable kingdom has its flag set after
        // claim_advisor.
        for (int i = 1, cnt = EnumList.KINGDOM_TYPE.Length; i < cnt; ++i) {
            KingdomType kingdom_type = EnumList.KINGDOM_TYPE[i];
            claim_advisor(kingdom_type);

            if (   kingdom_type == KingdomType.Invalid
                || kingdom_type == KingdomType.ComingSoon
                || KingdomManager.is_transition(kingdom_type)
            ) {
                continue;
            }

            Unit.test(SaveSystem.get_bool(
                SAVE_KEY_ADVISOR_CLAIMED[kingdom_type]
            ,   false
            ));
        }

        return true;
    }

    private static bool unit_test_get_advisor() {
        Unit.test(get_advisor(KingdomType.Invalid) == null);

        for (int i = 1, cnt = EnumList.KINGDOM_TYPE.Length; i < cnt; ++i) {
            KingdomType kingdom_type = EnumList.KINGDOM_TYPE[i];
            AdvisorBase advisor = get_advisor(kingdom_type);

            if (advisor == null) {
                // A null advisor is allowed only for transition or ComingSoon kingdoms.
                Unit.test(
                       KingdomManager.is_transition(kingdom_type)
                    || kingdom_type == KingdomType.ComingSoon
                );
            }
        }

        return true;
    }

    private static bool unit_test_has_claimed_advisor() {
        // Stops before the last enum entry. Each kingdom must read unclaimed first; for claimable
        // kingdoms the test then sets the flag directly and expects the read to follow it.
        for (int i = 1, cnt = EnumList.KINGDOM_TYPE.Length - 1; i < cnt; ++i) {
            KingdomType kingdom_type = EnumList.KINGDOM_TYPE[i];
            Unit.test(!has_claimed_advisor(kingdom_type));

            if (   kingdom_type == KingdomType.Invalid
                || kingdom_type == KingdomType.ComingSoon
                || KingdomManager.is_transition(kingdom_type)
            ) {
                continue;
            }

            SaveSystem.set_bool(SAVE_KEY_ADVISOR_CLAIMED[kingdom_type], true);
            Unit.test(has_claimed_advisor(kingdom_type));
        }

        return true;
    }

    private static bool unit_test_check_unlock_requirements() {
        // Expects a fresh save to be locked with a non-empty reason.
        check_unlock_requirements(true);
        Unit.test(!string.IsNullOrEmpty(s_description_unlock));

        PlayerResourceManager.add_amount(
            PlayerResourceType.CurrencyGoldEmpire
        ,   1.0
        ,   PlayerResourceSource.UnitTest
        );

        // Acquiring one Gold Empire currency must unlock; the flag is then cleared to test the
        // next gate.
        check_unlock_requirements();
        Unit.test(      SaveSystem.get_bool(SAVE_KEY_AVAILABLE, false));
        SaveSystem.set_bool(SAVE_KEY_AVAILABLE, false);

        PlayerResourceManager.remove_all(
            PlayerResourceType.CurrencyGoldEmpire
        ,   PlayerResourceSource.UnitTest
        );

        // Expects the unlock to be saved again after the currency is removed.
        check_unlock_requirements();
        Unit.test(      SaveSystem.get_bool(SAVE_KEY_AVAILABLE, false));

        int franchise_id = ABVariables.GOLD_EMPIRE_UNLOCK_FRANCHISE.Value;
        BuildingFranchise franchise = BuildingManager.get_franchise((FranchiseType)franchise_id);
        Unit.test(franchise != null);

        check_unlock_requirements();
        Unit.test(SaveSystem.get_bool(SAVE_KEY_AVAILABLE, false));

        return true;
    }

    private static void unit_test_add_listener() {
        // Removing before adding keeps repeated calls from subscribing the listener twice;
        // removing a handler that is not subscribed does nothing.
        UnitTestManager.on_unit_test_start_event -= on_unit_test_start_listener;
        UnitTestManager.on_unit_test_start_event += on_unit_test_start_listener;
    }

    private static void on_unit_test_start_listener() {
        // Stops the singleton's coroutines when a unit test starts.
        stop_all_coroutines();
    }
}
