using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

public static class AdvisorGacha
{
    public class Puddle : List<AdvisorBase>, IWeightedObject
    {
        #region OBJECT PROPERTIES
        public AdvisorRarity Rarity { get; private set; }
        public TierType TierType { get; set; }
        public int Limit { get; private set; }
        #endregion

        #region IWEIGHTED OBJECT IMPLEMENTATION
        public int Weight { get; private set; }
        #endregion

        // CONSTRUCTOR
        public Puddle(AdvisorRarity rarity) : base(ABVariables.ADVISOR_GACHA_POOL_SIZE.Value)
        {            
            this.Rarity = rarity;
            int pool_size = ABVariables.ADVISOR_GACHA_POOL_SIZE.Value;
            switch (rarity)
            {
                case AdvisorRarity.OneStar:
                case AdvisorRarity.TwoStar:
                case AdvisorRarity.ThreeStar:
                    this.Limit = pool_size;
                    break;
                case AdvisorRarity.FourStar:
                    this.Limit = (int)(pool_size * ABVariables.ADVISOR_GACHA_WEIGHT_LIMIT_FOUR_STAR.Value / 100f);
                    break;
                case AdvisorRarity.FiveStar:
                    this.Limit = (int)(pool_size * ABVariables.ADVISOR_GACHA_WEIGHT_LIMIT_FIVE_STAR.Value / 100f);
                    break;
            }
        }

        public void cache_weight()
        {
            this.Weight = 0;
            if (this.Count == 0)
            {
                return;
            }

            int spin_count = Statistics.get_num_gacha_spins(AdvisorGacha.s_lineage_type);

            // if this is a 5 star advisor we gotta check the cooldown first
            if (this.Rarity == AdvisorRarity.FiveStar)
            {
                TierType tier_type = AdvisorGacha.CurrentTierType;

                if (spin_count < AdvisorGacha.FiveStartCooldown)
                {
                    return;
                }
                if ((TierType.Bronze == tier_type) && (spin_count < ABVariables.ADVISOR_GACHA_THRESHOLD_RARITY_FIVE_BRONZE.Value))
                {
                    return;
                }
                if ((TierType.Silver == tier_type) && (spin_count < ABVariables.ADVISOR_GACHA_THRESHOLD_RARITY_FIVE_SILVER.Value))
                {
                    return;
                }
                if ((TierType.Gold == tier_type) && (spin_count < ABVariables.ADVISOR_GACHA_THRESHOLD_RARITY_FIVE_GOLD.Value))
                {
                    return;
                }
            }

            float scale = 1f;

            // premium 3-5 weights
            if (this.TierType == TierType.Gold)
            {
                scale -= AdvisorGacha.NumConsecutiveThreeStar * ABVariables.ADVISOR_GACHA_CONSECUTIVE_THREE_STAR_PERCENT.Value / 100f;
                this.Weight = Mathf.FloorToInt(ABVariables.ADVISOR_PREMIUM_THREE_TO_FIVE_WEIGHTS[(int)this.Rarity - 2].Value * scale);
                return;
            }

            // one to five
            scale -= AdvisorGacha.NumConsecutiveOneStar * ABVariables.ADVISOR_GACHA_CONSECUTIVE_ONE_STAR_PERCENT.Value / 100f;

            // premium
            if (TierType.Silver == this.TierType)
            {
                this.Weight = Mathf.FloorToInt(ABVariables.ADVISOR_PREMIUM_ONE_TO_FIVE_WEIGHTS[(int)this.Rarity].Value * scale);
            }
            // soft
            else
            {
                this.Weight = Mathf.FloorToInt(ABVariables.ADVISOR_SOFT_ONE_TO_FIVE_WEIGHTS[(int)this.Rarity].Value * scale);
            }
            return;
        }
    }

    private const string SAVE_KEY_CONSECUTIVE_ONE_STAR      = "AdvisorGacha::ConsecutiveOneStar";
    private const string SAVE_KEY_CONSECUTIVE_THREE_STAR    = "AdvisorGacha::ConsecutiveThreeStar";
    private const string SAVE_KEY_COOLDOWN                  = "AdvisorGacha::Cooldown{0}";
    private const string SAVE_KEY_COOLDOWN_FIVE_STAR        = "AdvisorGacha::CooldownFiveStar";
    private const string SAVE_KEY_SHOP_DATE                 = "AdvisorGacha::ShopDate{0}";
    private const char   IDS_SEPARATOR                      = ',';
    private const string RANDOM_ID                          = "random";

    private static readonly Dictionary<AdvisorRarity, double> ADVISOR_DUPLICATE_REFUND_COEFFICIENTS = new Dictionary<AdvisorRarity, double>
    {
        { AdvisorRarity.Invalid,    0 },
        { AdvisorRarity.OneStar,    21600 },
        { AdvisorRarity.TwoStar,    43200 },
        { AdvisorRarity.ThreeStar,  64800 },
        { AdvisorRarity.FourStar,   86400 },
        { AdvisorRarity.FiveStar,   172800 }
    };

    private static List<AdvisorBase> s_first_advisors_earth = new List<AdvisorBase>(6);
    private static LineageType       s_lineage_type = LineageType.Invalid;

    public static AdvisorBase DebugAdvisor { get; private set; }
    public static AdvisorBase SelectedAdvisor { get; private set; }
    public static AdvisorBase CachedNextAdvisor { get; set; }
    public static TierType CurrentTierType { get; private set; }
    public static AdvisorGacha.Puddle[] Pool { get; private set; }
    public static PlayerResourceDelta DuplicateRefund { get; private set; }

    private static int FiveStartCooldown
    {
        get
        {
            return SaveSystem.get_int(AdvisorGacha.SAVE_KEY_COOLDOWN_FIVE_STAR, 0);
        }
        set
        {
            SaveSystem.set_int(AdvisorGacha.SAVE_KEY_COOLDOWN_FIVE_STAR, value);
        }
    }

    private static int NumConsecutiveOneStar
    {
        get
        {
            return SaveSystem.get_int(AdvisorGacha.SAVE_KEY_CONSECUTIVE_ONE_STAR, 0);
        }
        set
        {
            SaveSystem.set_int(AdvisorGacha.SAVE_KEY_CONSECUTIVE_ONE_STAR, value);
        }
    }
        
    private static int NumConsecutiveThreeStar
    {
        get
        {
            return SaveSystem.get_int(AdvisorGacha.SAVE_KEY_CONSECUTIVE_THREE_STAR, 0);
        }
        set
        {
            SaveSystem.set_int(AdvisorGacha.SAVE_KEY_CONSECUTIVE_THREE_STAR, value);
        }
    }

    public static void setup()
    {
        AdvisorGacha.Pool = new Puddle[(int)AdvisorRarity.FiveStar + 1];
        for (int i = (int)AdvisorRarity.OneStar; i <= (int)AdvisorRarity.FiveStar; ++i)
        {
            AdvisorGacha.Pool[i] = new Puddle((AdvisorRarity)i);
        }
        
        string[] advisor_names = ABVariables.ADVISOR_FIRST_FEW_UNLOCKED.Value.Split(AdvisorGacha.IDS_SEPARATOR);
        for (int i = 0; i < advisor_names.Length; ++i)
        {
            string name = advisor_names[i].Trim();
            AdvisorBase advisor = null;
            bool is_random = (AdvisorGacha.RANDOM_ID == name.ToLower());
            if (!is_random)
            {
                advisor = AdvisorManager.get_advisor(name);
            }

            // the advisor may be non-existent, in which case it is skipped unless it's random
            if (!is_random && (advisor == null))
            {
                continue;
            }

            // don't want to put these in a hash since we need to go by order
            AdvisorGacha.s_first_advisors_earth.Add(advisor);
        }
    }

    public static void award_advisor(LineageType lineage_type, TierType spin_type)
    {
        if (lineage_type == LineageType.Invalid)
        {
            return;
        }
        if ((spin_type < TierType.Bronze) || (spin_type > TierType.Gold))
        {
            return;
        }

        AdvisorGacha.clear_duplicate_refund();
        AdvisorGacha.CurrentTierType = spin_type;
        AdvisorGacha.SelectedAdvisor = null;
        AdvisorGacha.s_lineage_type = lineage_type;

        // there's a cached ahead of us...
        if (AdvisorGacha.CachedNextAdvisor != null)
        {
            AdvisorGacha.SelectedAdvisor = AdvisorGacha.CachedNextAdvisor;
            AdvisorGacha.CachedNextAdvisor = null;
        }
        // grant some of the favored advisors early on
        else if ((AdvisorGacha.s_lineage_type == LineageType.Earth) && (AdvisorGacha.CurrentTierType != TierType.Gold))
        {
            int spin_number = Statistics.get_num_gacha_spins(s_lineage_type, TierType.Bronze) + Statistics.get_num_gacha_spins(s_lineage_type, TierType.Silver);
            for (int i = 0; i < s_first_advisors_earth.Count; ++i)
            {
                if (i == spin_number || s_first_advisors_earth[i] != null && !s_first_advisors_earth[i].IsUnlocked)
                {
                    AdvisorGacha.SelectedAdvisor = s_first_advisors_earth[i];
                    break;
                }
            }
        }

        if(DebugManager.IsDebugBuild && AdvisorGacha.DebugAdvisor != null)
        {
            AdvisorGacha.SelectedAdvisor = AdvisorGacha.DebugAdvisor;
            AdvisorGacha.DebugAdvisor = null;
        }
        AdvisorGacha.populate();

        if (AdvisorGacha.SelectedAdvisor == null)
        {
            return;
        }

        // if it's maxed out we need to give a refund
        if (AdvisorGacha.SelectedAdvisor.IsMaxLevel)
        {
            PlayerResourceType pr_type = KingdomManager.CURRENCY_SOFT[AdvisorGacha.s_lineage_type];
            AdvisorGacha.DuplicateRefund = new PlayerResourceDelta(pr_type, AdvisorGacha.get_refund_amount(AdvisorGacha.SelectedAdvisor.Rarity));
            PlayerResourceManager.add_amount(AdvisorGacha.DuplicateRefund, PlayerResourceSource.AdvisorDuplicate);
        }
        else
        {
            AdvisorGacha.SelectedAdvisor.increment_count(1, AdvisorGacha.get_advisor_source(AdvisorGacha.CurrentTierType));
        }

        // every 3 star counter
        if (AdvisorGacha.CurrentTierType == TierType.Gold)
        {
            if (AdvisorGacha.SelectedAdvisor.Rarity == AdvisorRarity.ThreeStar)
            {
                ++AdvisorGacha.NumConsecutiveThreeStar;
            }
            else
            {
                AdvisorGacha.NumConsecutiveThreeStar = 0;
            }
        }

        // every 1 star counter
        if (AdvisorGacha.SelectedAdvisor.Rarity == AdvisorRarity.OneStar)
        {
            ++AdvisorGacha.NumConsecutiveOneStar;
        }
        else
        {
            AdvisorGacha.NumConsecutiveOneStar = 0;
        }

        AdvisorGacha.set_cooldowns();
    }

    public static void clear_duplicate_refund()
    {
        AdvisorGacha.DuplicateRefund = null;
    }

    public static AdvisorBase[] get_gacha_advisors(out int winning_index)
    {
        int count = 0;

        // obtain the count
        for (int i = 0; i < AdvisorGacha.Pool.Length; ++i)
        {
            count += AdvisorGacha.Pool[i].Count;
        }

        // populate the array
        AdvisorBase[] results = new AdvisorBase[count];
        int index = 0;
        for (int pool_i = 0; pool_i < AdvisorGacha.Pool.Length; ++pool_i)
        {
            Puddle puddle = AdvisorGacha.Pool[pool_i];
            for (int advisor_i = 0; advisor_i < puddle.Count; ++advisor_i)
            {
                results[index++] = puddle[advisor_i];
            }
        }

        // find our index
        winning_index = System.Array.IndexOf(results, AdvisorGacha.SelectedAdvisor);
        if (winning_index < 0)
        {
            return null;
        }
        return results;
    }

    public static double get_refund_amount(AdvisorRarity rarity)
    {
        return ADVISOR_DUPLICATE_REFUND_COEFFICIENTS[rarity] * BuildingManager.MaxIncomePerSecond;
    }

    public static AdvisorBase get_shop_advisor(LineageType lineage_type, AdvisorRarity rarity, List<AdvisorBase> exclusions)
    {
        AdvisorBase advisor = null;

        s_lineage_type = lineage_type;
        switch (s_lineage_type)
        {
            // earth is special since we need to do a preset of grants
            case LineageType.Earth:
            {
                // grab the first advisors first come first serve
                advisor = s_first_advisors_earth.Find(x => x != null && !x.IsUnlocked && x.Rarity == rarity && !exclusions.Contains(x));
                if (advisor != null)
                {
                    return advisor;
                }
                break;
            }
        }

        // try to get one that's never been bought before            
        List<AdvisorBase> entries = AdvisorManager.Advisors.FindAll(x => AdvisorGacha.can_add_to_shop(x, rarity) && !exclusions.Contains(x));
        advisor = entries.get_random_entry();

        // if we can't find one that's never been bought before that means they've all been bought before so ignore save data
        if (advisor == null)
        {
            SaveSystem.delete_matching_keys(AdvisorGacha.SAVE_KEY_SHOP_DATE);
            advisor = new List<AdvisorBase>(AdvisorManager.Advisors.FindAll(x => AdvisorGacha.can_add_to_shop(x, rarity) && !exclusions.Contains(x))).get_random_entry();
        }

        // did we find one?
        if (advisor != null)
        {
            string save_key = string.Format(AdvisorGacha.SAVE_KEY_SHOP_DATE, advisor.UniqueID);
            SaveSystem.set_double(save_key, Main.CurrentTime);
        }
        return advisor;
    }    
    
    public static AdvisorSource get_advisor_source(TierType spin_type)
    {
        switch(spin_type)
        {
            case TierType.Bronze:
                return AdvisorSource.GachaBronze;
            case TierType.Silver:
                return AdvisorSource.GachaSilver;
            case TierType.Gold:
                return AdvisorSource.GachaGold;
        };
        return AdvisorSource.Invalid;
    }

    [Conditional("UNITY_EDITOR")]
    [Conditional("DEBUG")]
    public static void debug_award_random(LineageType lineage_type, TierType tier_type, int num, bool include_global = true)
    {
        for (int i = 0; i < num; ++i)
        {
            AdvisorGacha.award_advisor(lineage_type, tier_type);
        }
    }

    [Conditional("UNITY_EDITOR")]
    [Conditional("DEBUG")]
    public static void debug_force_advisor(AdvisorBase advisor)
    {
        DebugAdvisor = advisor;
         
    }

    private static void select_advisor()
    {
        // if it already is selected no need to continue
        if (AdvisorGacha.SelectedAdvisor != null)
        {
            return;
        }

        // assign each puddle to this tier type
        for(int i = 0; i < AdvisorGacha.Pool.Length; ++i)
        {
            AdvisorGacha.Pool[i].TierType = AdvisorGacha.CurrentTierType;
        }

        // get a random puddle based off our weights
        Puddle puddle = AdvisorGacha.Pool.get_random_weighted_entry();

        // we have no weights so just get a random puddle
        if (puddle == null)
        {
            puddle = System.Array.FindAll(AdvisorGacha.Pool, x => x.Count > 0).get_random_entry();            
        }
        
        // we couldn't find any puddles anywhere, this is bad...
        if (puddle == null)
        {
            return;
        }
         
        // now in this puddle look for an advisor at random
        AdvisorGacha.SelectedAdvisor = puddle.get_random_weighted_entry();

        // all advisors off weight so do the same for advisors
        if (AdvisorGacha.SelectedAdvisor == null)
        {
            AdvisorGacha.SelectedAdvisor = puddle.get_random_entry();
        }
    }

    private static void clear_pool()
    {
        for (int i = (int)AdvisorRarity.OneStar; i <= (int)AdvisorRarity.FiveStar; ++i)
        {
            AdvisorGacha.Pool[i].Clear();
        }
    }

    private static void populate()
    {
        AdvisorGacha.clear_pool();

        // bronze/silver
        if (AdvisorGacha.CurrentTierType != TierType.Gold)
        {
            AdvisorGacha.populate_one_to_five();
        }
        // gold
        else
        {
            AdvisorGacha.populate_three_to_five();
        }

        if (AdvisorGacha.SelectedAdvisor == null)
        {
            AdvisorGacha.select_advisor();
        }
    }

    private static void populate_one_to_five()
    {
        int num_expected_advisors = ABVariables.ADVISOR_GACHA_POOL_SIZE.Value;
        float weight_one_star = ABVariables.ADVISOR_GACHA_WEIGHT_ONE_STAR.Value / 100f;
        float weight_two_star = ABVariables.ADVISOR_GACHA_WEIGHT_TWO_STAR.Value / 100f;
        int count_one_star = Mathf.RoundToInt(num_expected_advisors * weight_one_star);
        int count_two_star = Mathf.RoundToInt(num_expected_advisors * weight_two_star);
        count_two_star = Mathf.Min(count_two_star, num_expected_advisors - count_one_star); // it's possible a config value is overriden and causes more advisors to be decided 
        
        if (AdvisorGacha.SelectedAdvisor != null)
        {
            AdvisorGacha.Pool[(int)AdvisorGacha.SelectedAdvisor.Rarity].Add(AdvisorGacha.SelectedAdvisor);
            --num_expected_advisors;
            if(AdvisorGacha.SelectedAdvisor.Rarity == AdvisorRarity.OneStar)
            {
                --count_one_star;
            }
            else if(AdvisorGacha.SelectedAdvisor.Rarity == AdvisorRarity.TwoStar)
            {
                --count_two_star;
            }
        }

        // 1 star
        num_expected_advisors -= AdvisorGacha.add_advisors_to_pool(count_one_star, AdvisorRarity.OneStar, AdvisorRarity.OneStar);

        // 2 star
        num_expected_advisors -= AdvisorGacha.add_advisors_to_pool(count_two_star, AdvisorRarity.TwoStar, AdvisorRarity.TwoStar);

        // 3 - 5
        AdvisorRarity rare_rarity = (AdvisorRarity)UnityEngine.Random.Range((int)AdvisorRarity.ThreeStar, (int)AdvisorRarity.FiveStar + 1);
        num_expected_advisors -= AdvisorGacha.add_advisors_to_pool(1, rare_rarity, rare_rarity);

        // fill the rest of the pool with 1 - 5
        num_expected_advisors -= AdvisorGacha.add_advisors_to_pool(num_expected_advisors, AdvisorRarity.OneStar, AdvisorRarity.FiveStar);

        // final selection        
        AdvisorGacha.select_advisor();

        // we've awarded an advisor (due to the whole weighting system) now fill everything not filled so far
        AdvisorGacha.add_advisors_to_pool(num_expected_advisors, AdvisorRarity.OneStar, AdvisorRarity.FiveStar, true);
    }

    private static void populate_three_to_five()
    {
        int num_expected_advisors = ABVariables.ADVISOR_GACHA_POOL_SIZE.Value;

        if (AdvisorGacha.SelectedAdvisor != null)
        {
            AdvisorGacha.Pool[(int)AdvisorGacha.SelectedAdvisor.Rarity].Add(AdvisorGacha.SelectedAdvisor);
            --num_expected_advisors;
        }

        // 3 - 5
        num_expected_advisors -= AdvisorGacha.add_advisors_to_pool(num_expected_advisors, AdvisorRarity.ThreeStar, AdvisorRarity.FiveStar);

        // final selection        
        AdvisorGacha.select_advisor();

        // we've awarded an advisor (due to the whole weighting system) now fill everything not filled so far
        AdvisorGacha.add_advisors_to_pool(num_expected_advisors, AdvisorRarity.ThreeStar, AdvisorRarity.FiveStar, true);

    }

    private static int add_advisors_to_pool(int count, AdvisorRarity rarity_min, AdvisorRarity rarity_max, bool ignore_cooldowns = false)
    {
        if (count <= 0)
        {
            return 0;
        }

        int rv = 0;
        List<AdvisorBase> advisors = AdvisorManager.get_advisors(AdvisorGacha.s_lineage_type, true);
        List<AdvisorBase> full_pool = advisors.FindAll(x => AdvisorGacha.can_add_to_pool(x, rarity_min, rarity_max, ignore_cooldowns));
        
        for (int i = 0; i < count; ++i)
        {
            AdvisorBase advisor = full_pool.get_random_weighted_entry();
            if (advisor == null)
            {
                break;
            }
            
            AdvisorGacha.Pool[(int)advisor.Rarity].Add(advisor);
            full_pool.Remove(advisor); // so we don't pull it out again
            ++rv;
        }

        return rv;
    }

    private static bool can_add_to_pool(AdvisorBase advisor, AdvisorRarity rarity_min, AdvisorRarity rarity_max, bool ignore_cooldowns = false)
    {
        if (advisor == null)
        {
            return false;
        }
        if (!advisor.IsGacha)
        {
            return false;
        }

        // cache this value so we don't recalc it
        advisor.cache_weight();
        if (advisor.Weight <= 0)
        {
            return false;
        }

        // some advisors are festival gacha only
        if (advisor.FestivalType != FestivalType.Invalid)
        {
            // not active skip
            if (FestivalManager.FeatureState != FeatureState.Active) {
                return false;
            }
            // not the right festival skip
            if (advisor.FestivalType != FestivalManager.ActiveFestival) {
                return false;
            }
        }

        // if it's a festival advisor, check if it's max levels
        if (advisor.FestivalType != FestivalType.Invalid && advisor.IsMaxLevel) {
            return false;
        }

        if (rarity_min > advisor.Rarity ||
            rarity_max < advisor.Rarity)
        {
            return false;
        }
        // it can only appear once in the pool
        if (advisor == AdvisorGacha.SelectedAdvisor)
        {
            return false;
        }

        // there can be no duplicates in a pool
        Puddle puddle = AdvisorGacha.Pool[(int)advisor.Rarity];
        if( puddle.Contains(advisor) )
        {
            return false;
        }

        if (!advisor.IsAvailable)
        {
            return false;
        }
        if (puddle.Count >= puddle.Limit)
        {
            return false;
        }

        // if it's an advisor we don't own don't check cooldown or limit duplicates
        if (!advisor.IsUnlocked)
        {
            return true;
        }
        if (!ignore_cooldowns && AdvisorGacha.is_on_cooldown(advisor))
        {
            return false;
        }
        if( AdvisorGacha.are_duplicates_banned() )
        {
            return false;
        }
        return true;
    }

    private static bool are_duplicates_banned()
    {
        if (AdvisorGacha.CurrentTierType == TierType.Bronze)
        {
            return false;
        }

        float percent_owned = AdvisorGacha.get_percent_owned();

        // silver
        if (AdvisorGacha.CurrentTierType == TierType.Silver && percent_owned < ABVariables.ADVISOR_GACHA_THRESHOLD_OWNERSHIP_SILVER.Value / 100f)
        {
            return (Statistics.get_num_gacha_spins(AdvisorGacha.s_lineage_type, TierType.Silver) < ABVariables.ADVISOR_GACHA_THRESHOLD_SPIN_COUNT_SILVER.Value);
        }
        // gold
        else if (AdvisorGacha.CurrentTierType == TierType.Gold && percent_owned < ABVariables.ADVISOR_GACHA_THRESHOLD_OWNERSHIP_GOLD.Value / 100f)
        {
            return (Statistics.get_num_gacha_spins(AdvisorGacha.s_lineage_type, TierType.Gold) < ABVariables.ADVISOR_GACHA_THRESHOLD_SPIN_COUNT_GOLD.Value);
        }

        return false;
    }

    private static float get_percent_owned()
    {
        AdvisorRarity rarity_min = (AdvisorGacha.CurrentTierType == TierType.Gold ? AdvisorRarity.ThreeStar : AdvisorRarity.OneStar);
        return AdvisorManager.get_percent_owned(AdvisorGacha.s_lineage_type, rarity_min, AdvisorRarity.FiveStar, true);
    }

    private static bool is_on_cooldown(AdvisorBase advisor)
    {
        return (Statistics.get_num_gacha_spins(AdvisorGacha.s_lineage_type) < SaveSystem.get_int(string.Format(AdvisorGacha.SAVE_KEY_COOLDOWN, advisor.UniqueID), 0));
    }

    private static void set_cooldowns()
    {
        // five star cooldown
        int num_spins = 0;
        if (AdvisorGacha.SelectedAdvisor.Rarity == AdvisorRarity.FiveStar)
        {
            switch (AdvisorGacha.CurrentTierType)
            {
                case TierType.Bronze:
                    num_spins = ABVariables.ADVISOR_GACHA_COOLDOWN_RARITY_FIVE_BRONZE.Value;
                    break;
                case TierType.Silver:
                    num_spins = ABVariables.ADVISOR_GACHA_COOLDOWN_RARITY_FIVE_SILVER.Value;
                    break;
                case TierType.Gold:
                    num_spins = ABVariables.ADVISOR_GACHA_COOLDOWN_RARITY_FIVE_GOLD.Value;
                    break;
            }
        }
        if (AdvisorGacha.SelectedAdvisor.Rarity == AdvisorRarity.FiveStar)
        {
            AdvisorGacha.FiveStartCooldown = (Statistics.get_num_gacha_spins(AdvisorGacha.s_lineage_type) + num_spins);
        }

        // cooldowns
        num_spins = 0;
        switch (AdvisorGacha.CurrentTierType)
        {
            case TierType.Bronze:
                num_spins = ABVariables.ADVISOR_GACHA_COOLDOWN_BRONZE.Value;
                break;
            case TierType.Silver:
                num_spins = ABVariables.ADVISOR_GACHA_COOLDOWN_SILVER.Value;
                break;
            case TierType.Gold:
                num_spins = ABVariables.ADVISOR_GACHA_COOLDOWN_GOLD.Value;
                break;
        }
        string save_key = string.Format(AdvisorGacha.SAVE_KEY_COOLDOWN, AdvisorGacha.SelectedAdvisor.UniqueID);
        SaveSystem.set_int(save_key, (Statistics.get_num_gacha_spins(AdvisorGacha.s_lineage_type) + num_spins));
    }

    private static bool can_add_to_shop(AdvisorBase advisor, AdvisorRarity rarity)
    {
        if (advisor == null)
        {
            return false;
        }
        if (advisor.UnlockType != AdvisorUnlockType.Gacha)
        {
            return false;
        }
        if (advisor.Rarity != rarity)
        {
            return false;
        }
        if (advisor.IsMaxLevel)
        {
            return false;
        }
        if (!advisor.IsAvailable)
        {
            return false;
        }
        if (advisor.LineageType != LineageType.Invalid && advisor.LineageType != s_lineage_type)
        {
            return false;
        }

        // has it been more than 7 days since it's appeared in the shop?
        string save_key = string.Format(AdvisorGacha.SAVE_KEY_SHOP_DATE, advisor.UniqueID);
        double time_since_seen = SaveSystem.get_double(save_key, 0);
        if (time_since_seen + 604800 > Main.CurrentTime)
        {
            return false;
        }

        return true;
    }
}
