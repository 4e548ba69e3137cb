/*
 * Holds one configured internal interstitial (its type, revenue channel and designer weight) and
 * decides whether it can be shown right now. cache_weight turns that decision into the public
 * Weight, so a setting that cannot show carries weight 0 and drops out of weighted picks.
 * Subclasses add product checks to CanShow and override cache_values to store a chosen product in
 * a static slot of the matching interstitial class. Weight only changes when cache_weight runs, so
 * it must be called before Weight is read.
 */
using UnityEngine;

public class InternalInterstitialSetting : MonoBehaviour, IWeightedObject
{
    /// <summary>
    /// Effective weight used by weighted selection: it starts at 0 and changes only in
    /// cache_weight, so it goes stale if CanShow changes afterwards.
    /// </summary>
    public int Weight { get; private set; }

    /// <summary>
    /// Configured weight that is copied into Weight while the setting can show, e.g. 5 gives Weight
    /// 5, but 0 once capped out.
    /// </summary>
    [SerializeField] private int m_weight;
    [SerializeField] private InternalInterstitialType m_interstitial_type = InternalInterstitialType.Invalid;

    [SerializeField] private RevenueChannel m_revenue_channel = RevenueChannel.Invalid;

    /// <summary>
    /// Checks run from global to specific: the cap first, then the adapter's table, then the single
    /// interstitial; a null table or a missing identifier yields false instead of throwing.
    /// </summary>
    public virtual bool CanShow
    {
        get
        {
            if (AdManager.IsInternalInterstitialCappedOut)
                return false;

            if (InternalInterstitialAdapter.Interstitials == null)
                return false;

            InternalInterstitial interstitial = null;
            if (InternalInterstitialAdapter.Interstitials.TryGetValue(Identifier, out interstitial))
                return interstitial.can_show();

            return false;
        }
    }

    /// <summary>
    /// The tests expect the EnumCache key to equal the enum member's name, e.g. PopupCrateKeys maps
    /// to "PopupCrateKeys".
    /// </summary>
    public string Identifier { get { return EnumCache.INTERNAL_INTERSTITIAL_TYPE[m_interstitial_type]; } }
    public InternalInterstitialType InterstitialType { get { return m_interstitial_type; } }
    public RevenueChannel RevenueChannel { get { return m_revenue_channel; } }

    #region Methods

    /// <summary>
    /// Does nothing by default; subclasses pick and store the product their interstitial will
    /// display.
    /// </summary>
    public virtual void cache_values() { }

    public virtual void cache_weight()
    {
        if (CanShow)
            Weight = m_weight;
        else
            Weight = 0;
    }

    #endregion


    #region Unit Tests

    private static bool unit_test_Weight()
    {
        InternalInterstitialSetting setting = new InternalInterstitialSetting();

        Unit.test(setting.Weight == 0);

        setting.Weight = 5;
        Unit.test(setting.Weight == 5);

        return true;
    }

    private static bool unit_test_CanShow()
    {
        InternalInterstitialSetting setting = new InternalInterstitialSetting();

        Unit.test(setting.CanShow == false);

        return true;
    }

    private static bool unit_test_Identifier()
    {
        InternalInterstitialSetting setting = new InternalInterstitialSetting();

        Unit.test(setting.Identifier == InternalInterstitialType.Invalid.ToString());

        setting.m_interstitial_type = InternalInterstitialType.PopupCrateKeys;
        Unit.test(setting.Identifier == InternalInterstitialType.PopupCrateKeys.ToString());

        return true;
    }

    private static bool unit_test_InterstitialType()
    {
        InternalInterstitialSetting setting = new InternalInterstitialSetting();

        Unit.test(setting.InterstitialType == InternalInterstitialType.Invalid);

        setting.m_interstitial_type = InternalInterstitialType.PopupCrateKeys;
        Unit.test(setting.InterstitialType == InternalInterstitialType.PopupCrateKeys);

        return true;
    }

    private static bool unit_test_RevenueChannel()
    {
        InternalInterstitialSetting setting = new InternalInterstitialSetting();

        Unit.test(setting.RevenueChannel == RevenueChannel.Invalid);

        setting.m_revenue_channel = RevenueChannel.CrateKeys;
        Unit.test(setting.RevenueChannel == RevenueChannel.CrateKeys);

        return true;
    }

    private static bool unit_test_cache_values()
    {
        InternalInterstitialSetting setting = new InternalInterstitialSetting();

        setting.cache_values();

        return true;
    }

    private static bool unit_test_cache_weight()
    {
        InternalInterstitialSetting setting = new InternalInterstitialSetting();

        setting.cache_weight();
        // Expects 0 because a fresh setting reports CanShow false, as unit_test_CanShow also
        // asserts.
        Unit.test(setting.Weight == 0);

        return true;
    }

    #endregion
}
