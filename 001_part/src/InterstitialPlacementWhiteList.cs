/*
 * Collects the internal interstitial settings allowed for one placement, plus whether external
 * interstitials are allowed, and derives revenue channels from them. RevenueChannels records every
 * channel ever added, whatever its weight. get_active_channels reports only channels that can
 * serve right now. That report depends on cache_weight having run first, because it reads each
 * setting's cached Weight and never calls CanShow itself.
 */
using System;
using System.Collections.Generic;

public class InterstitialPlacementWhiteList
{
    /// <summary>
    /// Duplicates are kept; the same setting added twice appears twice.
    /// </summary>
    public List<InternalInterstitialSetting> InternalInterstitials { get; private set; }
    public bool IsExternalAvailable { get; private set; }
    /// <summary>
    /// Configured channels without repeats, including External once set_external_available is
    /// called; the list is not filtered by weight.
    /// </summary>
    public List<RevenueChannel> RevenueChannels { get; private set; }

    public InterstitialPlacementWhiteList()
    {
        InternalInterstitials = new List<InternalInterstitialSetting>();
        RevenueChannels = new List<RevenueChannel>();
    }

    #region Methods

    /// <summary>
    /// The setting is always appended, but its channel is only added if it is not already listed,
    /// e.g. two CrateKeys settings give one CrateKeys entry.
    /// </summary>
    public void add(InternalInterstitialSetting setting)
    {
        InternalInterstitials.Add(setting);
        RevenueChannels.add_unique(setting.RevenueChannel);
    }

    /// <summary>
    /// Refreshes every setting's Weight from its current CanShow; call this before
    /// get_active_channels so that result is not based on stale weights.
    /// </summary>
    public void cache_weight()
    {
        foreach (InternalInterstitialSetting setting in InternalInterstitials)
        {
            setting.cache_weight();
        }
    }

    /// <summary>
    /// Builds a new list each call: External first if allowed, then each distinct channel with a
    /// positive cached weight. For example, external allowed with settings CrateKeys 5, CrateKeys 3
    /// and IAP 0 gives [External, CrateKeys].
    /// </summary>
    public List<RevenueChannel> get_active_channels()
    {
        List<RevenueChannel> active_channels = new List<RevenueChannel>();

        if (IsExternalAvailable)
            active_channels.Add(RevenueChannel.External);

        foreach (InternalInterstitialSetting setting in InternalInterstitials)
        {
            if (setting.Weight > 0)
                active_channels.add_unique(setting.RevenueChannel);
        }

        return active_channels;
    }

    /// <summary>
    /// One-way switch with no matching call to turn it off; it also records External among the
    /// configured channels.
    /// </summary>
    public void set_external_available()
    {
        IsExternalAvailable = true;
        RevenueChannels.add_unique(RevenueChannel.External);
    }

    #endregion


    #region Unit Tests

    private static bool unit_test_InternalInterstitials()
    {
        InterstitialPlacementWhiteList white_list = new InterstitialPlacementWhiteList();

        Unit.test(white_list.InternalInterstitials.Count == 0);

        InternalInterstitialSettingFlashDeal setting = new InternalInterstitialSettingFlashDeal();
        white_list.InternalInterstitials.Add(setting);
        Unit.test(white_list.InternalInterstitials.Count == 1);
        Unit.test(white_list.InternalInterstitials.Contains(setting) == true);

        return true;
    }

    private static bool unit_test_IsExternalAvailable()
    {
        bool v = true;

        InterstitialPlacementWhiteList white_list = new InterstitialPlacementWhiteList();

        Unit.test(white_list.IsExternalAvailable == false);

        white_list.IsExternalAvailable = v;
        Unit.test(white_list.IsExternalAvailable == v);

        return true;
    }

    private static bool unit_test_RevenueChannels()
    {
        InterstitialPlacementWhiteList white_list = new InterstitialPlacementWhiteList();

        Unit.test(white_list.RevenueChannels.Count == 0);

        RevenueChannel channel = RevenueChannel.External;
        white_list.RevenueChannels.Add(channel);
        Unit.test(white_list.RevenueChannels.Count == 1);
        Unit.test(white_list.RevenueChannels.Contains(channel) == true);

        return true;
    }

    private static bool unit_test_InterstitialPlacementWhiteList()
    {
        InterstitialPlacementWhiteList white_list = new InterstitialPlacementWhiteList();

        Unit.test(white_list.InternalInterstitials != null);
        Unit.test(white_list.RevenueChannels != null);

        return true;
    }

    private static bool unit_test_add()
    {
        InterstitialPlacementWhiteList white_list = new InterstitialPlacementWhiteList();

        Unit.test(white_list.InternalInterstitials.Count == 0);

        InternalInterstitialSettingFlashDeal setting = new InternalInterstitialSettingFlashDeal();
        white_list.add(setting);

        Unit.test(white_list.InternalInterstitials.Contains(setting) == true);

        return true;
    }

    private static bool unit_test_cache_weight()
    {
        InterstitialPlacementWhiteList white_list = new InterstitialPlacementWhiteList();

        InternalInterstitialSettingFlashDeal setting = new InternalInterstitialSettingFlashDeal();
        white_list.add(setting);

        white_list.cache_weight();
        Unit.test(setting.Weight == 0);

        return true;
    }

    private static bool unit_test_get_active_channels()
    {
        InterstitialPlacementWhiteList white_list = new InterstitialPlacementWhiteList();

        Unit.test(white_list.get_active_channels().Count == 0);

        // Setting the flag directly skips RevenueChannels, which is enough here because
        // get_active_channels reads only the flag.
        white_list.IsExternalAvailable = true;
        Unit.test(white_list.get_active_channels().Count == 1);

        return true;
    }

    private static bool unit_test_set_external_available()
    {
        bool v = true;
        InterstitialPlacementWhiteList white_list = new InterstitialPlacementWhiteList();

        Unit.test(white_list.IsExternalAvailable == false);
        Unit.test(white_list.RevenueChannels.Count == 0);

        white_list.set_external_available();
        Unit.test(white_list.IsExternalAvailable == v);
        Unit.test(white_list.RevenueChannels.Count == 1);

        return true;
    }

    #endregion
}
