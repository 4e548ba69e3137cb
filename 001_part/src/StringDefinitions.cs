/*
 * Turns game enums and numbers into display text. When the class is first used, the static
 * initializers build tables of localization keys from enum names. setup() then looks each key up
 * through Localization and writes the results into the text tables, clearing each table first so a
 * later call replaces the texts in place. Until setup() runs, the text tables are empty and
 * s_number_names has no entries, so the dictionary lookups in build_plurality and the league
 * build_string throw KeyNotFoundException, and every amount from a million up prints in scientific
 * form. double_to_string is the core formatter; the build_* helpers add signs, resource symbols or
 * names and colour tags to its output.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Display text and number formatting. KEYS_* tables hold localization keys; the other tables hold
/// text looked up from keys in setup(), which runs again on every language change. Keys follow
/// one scheme: a prefix plus the enum name, e.g. "KINGDOM_NAME_MotoCity"; Invalid maps to "".
/// </summary>
public static class StringDefinitions
{
    /// <summary>
    /// These are localization keys, not text. LABEL_FREE replaces a zero amount when
    /// displayZeroAsWord is set, PHRASE_BONUS is formatted with one argument, and
    /// DISPLAY_NAME_TOURNAMENT is looked up and lower-cased in setup().
    /// </summary>
    private const string LABEL_FREE = "LABEL_FREE";
    private const string PHRASE_BONUS = "PHRASE_BONUS";
    private const string DISPLAY_NAME_TOURNAMENT = "DISPLAY_NAME_TOURNAMENT";

    /// <summary>
    /// Each index from 0 up to this count minus one becomes a two-digit key suffix, so 3 gives
    /// LOADING_HINT_00 to LOADING_HINT_02.
    /// </summary>
    private const int NUM_LOADING_HINTS = 3;
    /// <summary>
    /// Each lucky event gets this many texts, with suffixes _00 to _02 for 3.
    /// </summary>
    private const int NUM_LUCKY_EVENT_FLAVOR_TEXTS = 3;

    // Named number groups run from million (10^6) to decillion (10^33); larger values use
    // scientific format.
    private const int NUMBER_NAME_EXPONENT_MIN = 6;
    /// <summary>
    /// Both bounds must be multiples of 3, because setup() steps by 3 and double_to_string maps
    /// exponent / 3 to a name slot. Here (33 - 6) / 3 + 1 gives 10 names.
    /// </summary>
    private const int NUMBER_NAME_EXPONENT_MAX = 33;

    // Names a user name may not contain, compared in lower case.
    public static readonly string[] BANNED_WORDS = new string[] { "admin", "moderator", "official" };

    /// <summary>
    /// The key tables are built once during static initialization and do not depend on the
    /// language; only the text tables below change when setup() runs.
    /// </summary>
    public static readonly Dictionary<PlayerResourceType, string> KEYS_AGREEMENT_PLAYER_RESOURCE = build_keys<PlayerResourceType>("AGREEMENT_PLAYER_RESOURCE_");
    public static readonly Dictionary<PlayerResourceType, string> KEYS_REQUEST_PLAYER_RESOURCE = build_keys<PlayerResourceType>("REQUEST_PLAYER_RESOURCE_");
    public static readonly Dictionary<LineageType, string> KEYS_DESCRIPTION_LOCKED_FRANCHISE = build_keys<LineageType>("DESCRIPTION_LOCKED_FRANCHISE_");
    public static readonly Dictionary<LuckyEventType, string> KEYS_DESCRIPTION_LUCKY_EVENT = build_keys<LuckyEventType>("DESCRIPTION_LUCKY_EVENT_");
    public static readonly Dictionary<LuckyEventType, string> KEYS_DESCRIPTION_LUCKY_EVENT_SHORT = build_keys<LuckyEventType>("DESCRIPTION_LUCKY_EVENT_SHORT_");
    public static readonly Dictionary<PerkType, string> KEYS_DISPLAY_NAME_ADVISOR_PERK = build_keys<PerkType>("ADVISOR_PERK_NAME_");
    public static readonly Dictionary<PerkType, string> KEYS_DISPLAY_NAME_ADVISOR_PERK_VERBOSE = build_keys<PerkType>("ADVISOR_PERK_NAME_VERBOSE_");
    public static readonly Dictionary<PerkType, string> KEYS_DISPLAY_NAME_ADVISOR_PERK_FRANCHISE_CATEGORY = build_keys<PerkType>("ADVISOR_PERK_NAME_FRANCHISE_CATEGORY_");
    public static readonly Dictionary<PerkType, string> KEYS_DISPLAY_NAME_ADVISOR_PERK_FRANCHISE_CATEGORY_VERBOSE = build_keys<PerkType>("ADVISOR_PERK_NAME_FRANCHISE_CATEGORY_VERBOSE_");
    public static readonly Dictionary<PerkType, string> KEYS_DISPLAY_NAME_ADVISOR_PERK_FRANCHISE_TYPE = build_keys<PerkType>("ADVISOR_PERK_NAME_FRANCHISE_TYPE_");
    public static readonly Dictionary<PerkType, string> KEYS_DISPLAY_NAME_ADVISOR_PERK_FRANCHISE_TYPE_VERBOSE = build_keys<PerkType>("ADVISOR_PERK_NAME_FRANCHISE_TYPE_VERBOSE_");
    public static readonly Dictionary<PerkType, string> KEYS_DISPLAY_NAME_ADVISOR_PERK_KINGDOM = build_keys<PerkType>("ADVISOR_PERK_NAME_KINGDOM_");
    public static readonly Dictionary<PerkType, string> KEYS_DISPLAY_NAME_ADVISOR_PERK_KINGDOM_VERBOSE = build_keys<PerkType>("ADVISOR_PERK_NAME_KINGDOM_VERBOSE_");
    public static readonly Dictionary<AdvisorRarity, string> KEYS_DISPLAY_NAME_ADVISOR_RARITY = build_keys<AdvisorRarity>("ADVISOR_RARITY_NAME_");
    public static readonly Dictionary<Percentile, string> KEYS_DISPLAY_NAME_PERCENTILE = build_keys<Percentile>("PERCENTILE_NAME_");
    public static readonly Dictionary<PerkType, string> KEYS_DISPLAY_NAME_PERK = build_keys<PerkType>("PERK_NAME_");
    /// <summary>
    /// Festival packs name the festival ({0}); every other variant holds "NULL" and keeps its
    /// own name.
    /// </summary>
    public static readonly Dictionary<ProductIAPCurrencyPremium.Variant, string> KEYS_DISPLAY_NAME_PRODUCT_CURRENCY_PREMIUM = build_keys_product_currency_premium();

    /// <summary>
    /// The text tables are readonly references that setup() clears and refills in place, so a
    /// caller holding a table keeps seeing current text. Each one stays empty until setup() runs.
    /// </summary>
    public static readonly Dictionary<AdvisorRarity, string> DISPLAY_NAMES_ADVISOR_RARITY = new Dictionary<AdvisorRarity, string>();
    public static readonly Dictionary<FestivalType, string> DISPLAY_NAMES_FESTIVAL = new Dictionary<FestivalType, string>();
    /// <summary>
    /// Derived from DISPLAY_NAMES_FESTIVAL in setup(), so it is only correct after that table has
    /// been filled.
    /// </summary>
    public static readonly Dictionary<FestivalType, string> DISPLAY_NAMES_FESTIVAL_LOWER = new Dictionary<FestivalType, string>();
    public static readonly Dictionary<FranchiseType, string> DISPLAY_NAMES_FRANCHISE = new Dictionary<FranchiseType, string>();
    public static readonly Dictionary<FranchiseCategory, string> DISPLAY_NAMES_FRANCHISE_CATEGORY = new Dictionary<FranchiseCategory, string>();
    public static readonly Dictionary<KingdomType, string> DISPLAY_NAMES_KINGDOM = new Dictionary<KingdomType, string>();
    public static readonly Dictionary<LineageType, string> DISPLAY_NAMES_LINEAGE = new Dictionary<LineageType, string>();
    public static readonly Dictionary<PaletteType, string> DISPLAY_NAMES_PALETTE = new Dictionary<PaletteType, string>();
    public static readonly Dictionary<PlayerResourceType, string> DISPLAY_NAMES_PLAYER_RESOURCE = new Dictionary<PlayerResourceType, string>();
    public static readonly Dictionary<PlayerResourceType, string> DISPLAY_NAMES_PLAYER_RESOURCE_PLURAL = new Dictionary<PlayerResourceType, string>();
    public static readonly Dictionary<TierType, string> DISPLAY_NAMES_PROFIT_BOOST_BONUS = new Dictionary<TierType, string>();
    public static readonly Dictionary<QuestCategory, string> DISPLAY_NAMES_QUEST_CATEGORY = new Dictionary<QuestCategory, string>();
    public static readonly Dictionary<SubTier, string> DISPLAY_NAMES_SUB_TIER = new Dictionary<SubTier, string>();
    public static readonly Dictionary<TierType, string> DISPLAY_NAMES_TIER_TYPE = new Dictionary<TierType, string>();
    public static readonly Dictionary<VideoEventType, string> DISPLAY_NAMES_VIDEO_EVENT = new Dictionary<VideoEventType, string>();
    // Holds "{0}" for the amount.
    public static readonly Dictionary<PlayerResourceType, string> DESCRIPTIONS_PLAYER_RESOURCE = new Dictionary<PlayerResourceType, string>();
    /// <summary>
    /// Each value is a new array of NUM_LUCKY_EVENT_FLAVOR_TEXTS texts, replaced whole on every
    /// setup() call.
    /// </summary>
    public static readonly Dictionary<LuckyEventType, string[]> LUCKY_EVENT_FLAVOR_TEXT = new Dictionary<LuckyEventType, string[]>();
    public static readonly Dictionary<TierType, string> TITLE_PROFIT_BOOST_BONUS = new Dictionary<TierType, string>();

    // Per lineage, each one's key made by build_key.
    public static readonly Dictionary<LineageType, string> DESCRIPTIONS_ADVISOR_GACHA = new Dictionary<LineageType, string>();
    public static readonly Dictionary<LineageType, string> LABEL_VIEW_ADVISORS = new Dictionary<LineageType, string>();
    public static readonly Dictionary<LineageType, string> PHRASE_ADVISORS_TYPE = new Dictionary<LineageType, string>();
    public static readonly Dictionary<LineageType, string> PHRASE_INCOME_MULTIPLIER = new Dictionary<LineageType, string>();
    public static readonly Dictionary<LineageType, string> PHRASE_MIDAS_TAP_MULTIPLIER = new Dictionary<LineageType, string>();
    public static readonly Dictionary<LineageType, string> TITLE_ADVISOR_GACHA = new Dictionary<LineageType, string>();
    public static readonly Dictionary<LineageType, string> TITLE_ADVISOR_SELECTION = new Dictionary<LineageType, string>();
    public static readonly Dictionary<LineageType, string> TITLE_EQUIPPED_ON_LINEAGE = new Dictionary<LineageType, string>();

    /// <summary>
    /// This stays null until setup() first runs.
    /// </summary>
    public static string DISPLAY_NAME_TOURNAMENT_LOWER { get; private set; }

    /// <summary>
    /// Only NumberFormat.Scientific changes double_to_string's output; any other value uses the
    /// named groups.
    /// </summary>
    private static NumberFormat s_number_format = NumberFormat.Default;
    /// <summary>
    /// Holds one name per group of three exponents, from 10^6 up. While it is empty, name_index is
    /// always past its end, so large numbers fall back to scientific form.
    /// </summary>
    private static string[] s_number_names = new string[0];

    /// <summary>
    /// Fills the text tables in the current language.
    /// </summary>
    public static void setup()
    {
        // The key tables built at class load are reused here; the others are rebuilt from their
        // prefixes on each call.
        localize(DISPLAY_NAMES_ADVISOR_RARITY, KEYS_DISPLAY_NAME_ADVISOR_RARITY);
        localize(DISPLAY_NAMES_FESTIVAL, build_keys<FestivalType>("FESTIVAL_NAME_"));
        localize(DISPLAY_NAMES_FRANCHISE, build_keys<FranchiseType>("FRANCHISE_NAME_"));
        localize(DISPLAY_NAMES_FRANCHISE_CATEGORY, build_keys<FranchiseCategory>("FRANCHISE_CATEGORY_NAME_"));
        localize(DISPLAY_NAMES_KINGDOM, build_keys<KingdomType>("KINGDOM_NAME_"));
        localize(DISPLAY_NAMES_LINEAGE, build_keys<LineageType>("LINEAGE_NAME_"));
        localize(DISPLAY_NAMES_PALETTE, build_keys<PaletteType>("PALETTE_NAME_"));
        localize(DISPLAY_NAMES_PLAYER_RESOURCE, build_keys<PlayerResourceType>("PLAYER_RESOURCE_NAME_"));
        localize(DISPLAY_NAMES_PLAYER_RESOURCE_PLURAL, build_keys<PlayerResourceType>("PLAYER_RESOURCE_NAME_PLURAL_"));
        localize(DISPLAY_NAMES_PROFIT_BOOST_BONUS, build_keys<TierType>("PROFIT_BOOST_BONUS_NAME_"));
        localize(DISPLAY_NAMES_QUEST_CATEGORY, build_keys<QuestCategory>("QUEST_CATEGORY_NAME_"));
        localize(DISPLAY_NAMES_SUB_TIER, build_keys<SubTier>("SUB_TIER_NAME_"));
        localize(DISPLAY_NAMES_TIER_TYPE, build_keys<TierType>("TIER_NAME_"));
        localize(DISPLAY_NAMES_VIDEO_EVENT, build_keys<VideoEventType>("VIDEO_EVENT_NAME_"));
        localize(DESCRIPTIONS_PLAYER_RESOURCE, build_keys<PlayerResourceType>("PLAYER_RESOURCE_DESCRIPTION_"));
        localize(TITLE_PROFIT_BOOST_BONUS, build_keys<TierType>("TITLE_PROFIT_BOOST_BONUS_"));

        localize(DESCRIPTIONS_ADVISOR_GACHA, build_keys<LineageType>("DESCRIPTION_ADVISOR_GACHA_"));
        localize(LABEL_VIEW_ADVISORS, build_keys<LineageType>("LABEL_VIEW_ADVISORS_"));
        localize(PHRASE_ADVISORS_TYPE, build_keys<LineageType>("PHRASE_ADVISORS_TYPE_"));
        localize(PHRASE_INCOME_MULTIPLIER, build_keys<LineageType>("PHRASE_INCOME_MULTIPLIER_"));
        localize(PHRASE_MIDAS_TAP_MULTIPLIER, build_keys<LineageType>("PHRASE_MIDAS_TAP_MULTIPLIER_"));
        localize(TITLE_ADVISOR_GACHA, build_keys<LineageType>("TITLE_ADVISOR_GACHA_"));
        localize(TITLE_ADVISOR_SELECTION, build_keys<LineageType>("TITLE_ADVISOR_SELECTION_"));
        localize(TITLE_EQUIPPED_ON_LINEAGE, build_keys<LineageType>("TITLE_EQUIPPED_ON_LINEAGE_"));

        // Must run after the festival table above is filled. ToLower uses the current culture's
        // casing rules.
        DISPLAY_NAMES_FESTIVAL_LOWER.Clear();
        foreach (KeyValuePair<FestivalType, string> pair in DISPLAY_NAMES_FESTIVAL)
        {
            DISPLAY_NAMES_FESTIVAL_LOWER[pair.Key] = pair.Value.ToLower();
        }
        DISPLAY_NAME_TOURNAMENT_LOWER = Localization.Get(DISPLAY_NAME_TOURNAMENT).ToLower();

        LUCKY_EVENT_FLAVOR_TEXT.Clear();
        // For a member named Jackpot, the loop looks up LUCKY_EVENT_FLAVOR_TEXT_Jackpot_00 through
        // LUCKY_EVENT_FLAVOR_TEXT_Jackpot_02.
        foreach (LuckyEventType lucky_event_type in Enum.GetValues(typeof(LuckyEventType)))
        {
            string[] texts = new string[NUM_LUCKY_EVENT_FLAVOR_TEXTS];
            for (int i = 0; i < texts.Length; ++i)
            {
                texts[i] = Localization.Get(string.Format("LUCKY_EVENT_FLAVOR_TEXT_{0}_{1}", lucky_event_type, i.ToString("00")));
            }
            LUCKY_EVENT_FLAVOR_TEXT[lucky_event_type] = texts;
        }

        // (33 - 6) / 3 + 1 gives 10 slots, for exponents 6, 9, …, 33.
        s_number_names = new string[(NUMBER_NAME_EXPONENT_MAX - NUMBER_NAME_EXPONENT_MIN) / 3 + 1];
        for (int i = 0; i < s_number_names.Length; ++i)
        {
            // Slot i holds the key for exponent 6 + 3i in two digits, so slot 0 is NUMBER_NAME_06
            // and slot 9 is NUMBER_NAME_33.
            s_number_names[i] = Localization.Get(string.Format("NUMBER_NAME_{0}", (NUMBER_NAME_EXPONENT_MIN + i * 3).ToString("00")));
        }
    }

    public static void set_number_format(NumberFormat number_format)
    {
        // Nothing is cached, so the new format applies from the next double_to_string call.
        s_number_format = number_format;
    }

    /// <summary>
    /// A lineage's own variant of a key, e.g. "TITLE_CONFIRM_MIDAS_TAP_Space".
    /// </summary>
    public static string build_key(string key, LineageType lineage_type)
    {
        // build_keys prefixes already end in "_", while this adds the "_" itself. For example,
        // build_key("LABEL_VIEW_ADVISORS", Space) equals the key
        // build_keys("LABEL_VIEW_ADVISORS_") makes for Space.
        return key + "_" + lineage_type;
    }

    /// <summary>
    /// Grouped digits below a million, e.g. "12,345.6"; above that a named group ("1.5 Million")
    /// or, in scientific format or past the named groups, "1.5e42". trim_zeros drops trailing
    /// decimal zeros.
    /// </summary>
    public static string double_to_string(double value, int precision = 2, bool trim_zeros = true)
    {
        // These values skip all grouping and signing and come back in the culture's own text for
        // them.
        if (double.IsNaN(value) || double.IsInfinity(value))
        {
            return value.ToString(CultureInfo.CurrentCulture);
        }

        // The sign is kept apart so the rest of the method works on a non-negative amount.
        // Negative zero compares as not below 0 and so gets no sign.
        string sign = (value < 0) ? "-" : string.Empty;
        double amount = Math.Abs(value);
        // Math.Round accepts only 0 to 15 digits and throws outside that range, so the clamp keeps
        // both rounding calls valid.
        precision = Mathf.Clamp(precision, 0, 15);

        // The test uses the rounded amount, so values that would round up to a million take the
        // named path. For example, 999999.996 at precision 2 rounds to 1000000 and becomes "1"
        // plus the first number name, not "1,000,000".
        if (Math.Round(amount, precision, MidpointRounding.AwayFromZero) < 1e6)
        {
            return sign + format_decimals(amount, "N", precision, trim_zeros);
        }

        // Tracing 999999.996 at precision 2: the exponent is 5, the mantissa 9.99999996 rounds to
        // 10, and the carry below makes it 1.0 with exponent 6.
        int exponent = (int)Math.Floor(Math.Log10(amount));
        double mantissa = Math.Round(amount / Math.Pow(10, exponent), precision, MidpointRounding.AwayFromZero);
        // Rounding may carry into the next power, e.g. 9.999e6 at two decimals.
        if (mantissa >= 10)
        {
            mantissa /= 10;
            exponent++;
        }

        // Integer division finds the group of three. For 123456789, the exponent 8 gives group 2
        // and name_index 0, which is the first name.
        int group = exponent / 3;
        int name_index = group - NUMBER_NAME_EXPONENT_MIN / 3;
        // The mantissa is already rounded, so format_decimals only sets the digits. For example,
        // 1.5e42 gives exponent 42 and name_index 12, which is past the 10 names, so the result is
        // "1.5e42".
        if (s_number_format == NumberFormat.Scientific || name_index >= s_number_names.Length)
        {
            return sign + format_decimals(mantissa, "F", precision, trim_zeros) + "e" + exponent;
        }

        // The amount is scaled to its group instead of using the mantissa. 123456789 at precision
        // 2 gives 123.46, which prints as "123.46" plus the first name.
        double group_mantissa = Math.Round(amount / Math.Pow(10, group * 3), precision, MidpointRounding.AwayFromZero);
        // This is the same carry rule as for the mantissa, applied at 1000. It moves to the next
        // name, or to scientific form when no next name exists.
        if (group_mantissa >= 1000)
        {
            group_mantissa /= 1000;
            name_index++;
            if (name_index >= s_number_names.Length)
            {
                return sign + format_decimals(mantissa, "F", precision, trim_zeros) + "e" + exponent;
            }
        }
        // "F" format is used here, so amounts with names never get group separators.
        return sign + format_decimals(group_mantissa, "F", precision, trim_zeros) + " " + s_number_names[name_index];
    }

    /// <summary>
    /// A fraction as a percentage, e.g. 0.755 gives "75.5%". A positive sign adds "+" to values of
    /// zero or more.
    /// </summary>
    public static string build_percent(this double percent, int sign = 0)
    {
        // Formatting uses percent * 100 at two decimals with zeros trimmed, but the sign test uses
        // the raw fraction. With sign 1, 0 gives "+0%" and 0.1 gives "+10%".
        return apply_sign(double_to_string(percent * 100, 2, true), percent, sign) + "%";
    }

    public static string build_progress(double current, double total)
    {
        // Both sides format separately at the default precision, so 1500000 of 2000000 prints as
        // two named amounts.
        return double_to_string(current) + "/" + double_to_string(total);
    }

    /// <summary>
    /// "1d 02:03:04", "2:03:04" or "03:04"; seconds round up so a running timer shows 0 only when
    /// done.
    /// </summary>
    public static string build_timer(double seconds)
    {
        // Negative input clamps to 0 and shows "00:00". Fractions round up, so 0.2 seconds still
        // shows "00:01".
        long total = (long)Math.Ceiling(Math.Max(0, seconds));
        // For 90061.2, the total is 90062 and the result is "1d 01:01:02". Because 86400 is a
        // multiple of 3600, total % 3600 gives the minutes within the current hour.
        long days = total / 86400;
        long hours = (total % 86400) / 3600;
        long minutes = (total % 3600) / 60;
        long secs = total % 60;

        if (days > 0)
        {
            return string.Format("{0}d {1:00}:{2:00}:{3:00}", days, hours, minutes, secs);
        }
        if (hours > 0)
        {
            return string.Format("{0}:{1:00}:{2:00}", hours, minutes, secs);
        }
        // Below an hour, both fields are padded to two digits. In the hours form, the hours are
        // left unpadded.
        return string.Format("{0:00}:{1:00}", minutes, secs);
    }

    /// <summary>
    /// The singular name for exactly 1, else the plural.
    /// </summary>
    public static string build_plurality(PlayerResourceType player_resource_type, double amount)
    {
        // The comparison is exact, so 0, -1 and 1.0001 all take the plural. Both tables must
        // already be filled by setup(), or the lookup throws.
        return (amount == 1) ? DISPLAY_NAMES_PLAYER_RESOURCE[player_resource_type] : DISPLAY_NAMES_PLAYER_RESOURCE_PLURAL[player_resource_type];
    }

    /// <summary>
    /// An amount with its resource: soft currencies as "$12", income multipliers as "2x", others
    /// as "3 Crate Keys" ("Crate Keys: 3" with put_colon). sign 1 adds "+" to a gain, -1 "-";
    /// white_symbol draws the name or symbol in white; displayZeroAsWord shows 0 as "Free".
    /// </summary>
    public static string build_string(PlayerResourceType player_resource_type, double quantity, int sign = 0, int precision = 2, bool trim_zeros = true,
        bool white_symbol = false, bool displayZeroAsWord = false, bool put_colon = false)
    {
        // This check comes before any formatting, so a zero shows the word even when a sign is
        // requested.
        if (displayZeroAsWord && quantity == 0)
        {
            return Localization.Get(LABEL_FREE);
        }

        // The sign logic uses the raw quantity. For example, quantity 5 with sign -1 gives "-5",
        // and quantity -5 with sign 1 stays "-5".
        string value = apply_sign(double_to_string(quantity, precision, trim_zeros), quantity, sign);
        string symbol = null;
        // Only these three types get a prefix symbol; every other type leaves symbol null and
        // falls through to the checks below.
        switch (player_resource_type)
        {
            case PlayerResourceType.CurrencySoftA: symbol = "$"; break;
            case PlayerResourceType.CurrencySoftB: symbol = "§"; break;
            case PlayerResourceType.CurrencySoftC: symbol = "฿"; break;
        }

        if (symbol != null)
        {
            return color_white(symbol, white_symbol) + value;
        }
        // The multiplier check comes before the Invalid check, so its result wins for any type it
        // accepts.
        if (PlayerResourceManager.is_income_multiplier(player_resource_type))
        {
            return value + color_white("x", white_symbol);
        }
        // Invalid has an empty name in every text table, so only the number is shown.
        if (player_resource_type == PlayerResourceType.Invalid)
        {
            return value;
        }

        // Plurality follows the unsigned quantity, so 1 with sign 1 gives "+1" and the singular
        // name.
        string name = color_white(build_plurality(player_resource_type, quantity), white_symbol);
        return put_colon ? name + ": " + value : value + " " + name;
    }

    public static string build_string(PlayerResourceDelta player_resource_delta, int sign = 0, int precision = 2, bool trim_zeros = true, bool put_colon = false)
    {
        // Empty for no delta, e.g. a reward's festival currency while no festival runs (PopupReward).
        if (player_resource_delta == null)
        {
            return string.Empty;
        }
        // put_colon is passed by name because the white_symbol and displayZeroAsWord parameters
        // before it are left at their defaults.
        return build_string(player_resource_delta.PlayerResourceType, player_resource_delta.Amount, sign, precision, trim_zeros, put_colon: put_colon);
    }

    /// <summary>
    /// What a shop product grants; products granting no resource show their name.
    /// </summary>
    public static string build_string(ProductShop product, LineageType lineage_type)
    {
        // The lineage_type argument plays no part in the result.
        if (product.PlayerResourceType == PlayerResourceType.Invalid)
        {
            return product.DisplayName;
        }
        return build_string(product.PlayerResourceType, product.Amount);
    }

    /// <summary>
    /// Tier and sub tier, e.g. "Gold III"; empty while no league is reached (a new game's UI caches it at start).
    /// </summary>
    public static string build_string(TournamentLeauge tournament_league)
    {
        if (tournament_league == null)
        {
            return string.Empty;
        }
        // Both tables come from setup(), so a league passed in before setup() runs makes this
        // lookup throw.
        return DISPLAY_NAMES_TIER_TYPE[tournament_league.TierType] + " " + DISPLAY_NAMES_SUB_TIER[tournament_league.SubTier];
    }

    /// <summary>
    /// The signed amount inside the bonus phrase, e.g. "Bonus +$100".
    /// </summary>
    public static string build_bonus_string(PlayerResourceType player_resource_type, double amount)
    {
        // sign 1 makes a zero amount read "+" too, for example "+$0".
        return Localization.Format(PHRASE_BONUS, build_string(player_resource_type, amount, 1, 2, true));
    }

    public static string build_version_number()
    {
        return string.Format("{0} ({1})", AppInfo.Instance.Version, AppInfo.Instance.Revision);
    }

    /// <summary>
    /// One of the loading hints, picked at random.
    /// </summary>
    public static string get_loading_screen_string()
    {
        // Random.Range with int arguments excludes the upper bound, so the index runs from 0 to
        // NUM_LOADING_HINTS - 1.
        int index = UnityEngine.Random.Range(0, NUM_LOADING_HINTS);
        return Localization.Get(string.Format("LOADING_HINT_{0}", index.ToString("00")));
    }

    private static string apply_sign(string text, double value, int sign)
    {
        // A negative value already carries "-" from double_to_string, so it passes through
        // unchanged here.
        if (sign > 0 && value >= 0)
        {
            return "+" + text;
        }
        // Zero gets no "-", so a requested loss of 0 shows plain "0".
        if (sign < 0 && value > 0)
        {
            return "-" + text;
        }
        return text;
    }

    private static string color_white(string text, bool is_white)
    {
        // The colour tags are inline markup for the UI label, and "[-]" closes the colour.
        return is_white ? "[FFFFFF]" + text + "[-]" : text;
    }

    private static string format_decimals(double value, string format, int precision, bool trim_zeros)
    {
        // Halves round up, e.g. 12.5 at no decimals gives 13.
        string text = Math.Round(value, precision, MidpointRounding.AwayFromZero).ToString(format + precision, CultureInfo.CurrentCulture);
        // With no decimals there is no separator, and trimming would eat integer zeros, turning
        // "100" into "1".
        if (!trim_zeros || precision == 0)
        {
            return text;
        }
        string separator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
        // Zeros are trimmed before the separator, so "1,000.00" becomes "1,000." and then "1,000",
        // while "12.50" becomes "12.5".
        return text.TrimEnd('0').TrimEnd(separator.ToCharArray());
    }

    private static Dictionary<T, string> build_keys<T>(string prefix) where T : struct, IConvertible
    {
        Dictionary<T, string> keys = new Dictionary<T, string>();
        // Enum.GetValues throws ArgumentException when T is not an enum; the struct and
        // IConvertible constraints do not rule that out.
        foreach (T value in Enum.GetValues(typeof(T)))
        {
            string name = value.ToString();
            // An empty key marks Invalid, and localize turns it into empty text without calling
            // Localization.
            keys[value] = (name == "Invalid") ? string.Empty : prefix + name;
        }
        return keys;
    }

    private static Dictionary<ProductIAPCurrencyPremium.Variant, string> build_keys_product_currency_premium()
    {
        Dictionary<ProductIAPCurrencyPremium.Variant, string> keys = new Dictionary<ProductIAPCurrencyPremium.Variant, string>();
        foreach (ProductIAPCurrencyPremium.Variant variant in Enum.GetValues(typeof(ProductIAPCurrencyPremium.Variant)))
        {
            // Every festival variant shares one key, so the text must take the festival's name as
            // an argument.
            if (ProductManager.is_product_festival(variant))
            {
                keys[variant] = "DISPLAY_NAME_PRODUCT_CURRENCY_PREMIUM_FESTIVAL";
            }
        }
        // This runs inside a static field initializer, so ProductManager.is_product_festival is
        // first called when this class is first touched.
        keys.pad_missing_enums();
        return keys;
    }

    private static void localize<T>(Dictionary<T, string> table, Dictionary<T, string> keys)
    {
        // Clearing first drops entries for keys no longer present. Because the dictionary object
        // stays the same, references held elsewhere stay valid.
        table.Clear();
        foreach (KeyValuePair<T, string> pair in keys)
        {
            // A null or empty key gives an empty string without calling Localization; every other
            // key is looked up in the current language on each call.
            table[pair.Key] = string.IsNullOrEmpty(pair.Value) ? string.Empty : Localization.Get(pair.Value);
        }
    }
}
