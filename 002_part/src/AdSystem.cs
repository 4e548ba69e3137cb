using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's door to the ad mediation. initialize creates the ad object, whose AdSystemCore
/// receives the networks' callbacks; request_profile reads the platform's profile, adds one adapter
/// component per provider it names and keeps its placement rules. A show or cache walks the
/// providers of the first rule matching the alias (the waterfall): a provider with an ad ready goes
/// first, each failure moves on to the next, and only when all have failed is the failure reported.
/// </summary>
public static class AdSystem
{
    public const string CALLBACK_HANDLER = "AdSystem";

    const string PROFILE_PATH = "AdSystem/";
    const string ADAPTER_SUFFIX = "Adapter";
    const string TYPE_BANNER = "banner";
    const string TYPE_INTERSTITIAL = "interstitial";
    const string TYPE_INCENTIVIZED = "incentivized";

    #region Events
    public static event Action<string, string> OnInterstitialLoadedEvent;
    public static event Action<string, string> OnInterstitialDisplayedEvent;
    public static event Action<string, string> OnInterstitialDismissedEvent;
    public static event Action<string, string> OnInterstitialFailedEvent;
    public static event Action OnInterstitialQuitCancelledEvent;
    public static event Action<string, string> OnIncentivizedDismissedEvent;
    public static event Action<string, string> OnIncentivizedFailedEvent;
    public static event AdSystemCore.RewardGrantedAction OnRewardGrantedEvent;
    public static event AdSystemCore.RewardFailedAction OnRewardFailedToGrantEvent;
    #endregion

    #region Fields
    /// <summary>
    /// Where the next enable_banner puts the banner.
    /// </summary>
    public static AdSystemBannerPosition banner_position = AdSystemBannerPosition.Bottom;

    /// <summary>
    /// The alias quit_game shows before the app quits.
    /// </summary>
    public static string quit_interstitial_placement;

    static AdSystemCore s_core;
    static Dictionary<string, AdWrapperBase> s_adapters = new Dictionary<string, AdWrapperBase>();
    static List<Placement> s_placements = new List<Placement>();
    static Dictionary<string, Request> s_requests = new Dictionary<string, Request>();
    static int s_banner_refresh_seconds;
    static IBanner s_banner;
    static string s_active_interstitial;
    static string s_active_incentivized;
    static bool s_is_in_house_active;
    static bool s_is_quitting;
    #endregion

    #region Properties
    /// <summary>
    /// True once a profile is loaded and its adapters are set up.
    /// </summary>
    public static bool IsInitialized { get; private set; }

    /// <summary>
    /// True from a show request until the ad is dismissed or has failed; an in-house interstitial
    /// is a game popup, from which a video may start.
    /// </summary>
    public static bool IsBusy { get { return (s_active_interstitial != null && !s_is_in_house_active) || s_active_incentivized != null; } }

    public static bool BannerVisible { get; private set; }

    /// <summary>
    /// The position of the banner that is enabled.
    /// </summary>
    public static AdSystemBannerPosition BannerPosition { get; private set; } = AdSystemBannerPosition.Bottom;
    #endregion

    #region Public API
    public static void initialize()
    {
        if (s_core != null)
            return;

        GameObject ad_object = new GameObject(CALLBACK_HANDLER);
        UnityEngine.Object.DontDestroyOnLoad(ad_object);
        s_core = ad_object.AddComponent<AdSystemCore>();
    }

    /// <summary>
    /// Reads the profile shipped as a text resource named after the platform key (for example
    /// "GooglePlay"): the banner refresh time, the providers to set up and the placement rules.
    /// </summary>
    public static void request_profile(string profile_key)
    {
        TextAsset profile = Resources.Load<TextAsset>(PROFILE_PATH + profile_key);
        if (profile == null)
        {
            Debug.LogError("AdSystem: no ad profile named " + profile_key);
            return;
        }

        Dictionary<string, object> table = MiniJsonExtensions.dictionary_from_json(profile.text);
        s_banner_refresh_seconds = Convert.ToInt32(table["banner_refresh_seconds"]);

        foreach (object provider in (List<object>)table["providers"])
            add_adapter((string)provider);

        s_placements.Clear();
        foreach (object entry in (List<object>)table["placements"])
            s_placements.Add(new Placement((Dictionary<string, object>)entry));

        IsInitialized = true;
    }

    /// <summary>
    /// Asks the waterfall to have an ad ready; OnInterstitialLoadedEvent tells when one is. False
    /// when no rule or no set-up provider serves the alias.
    /// </summary>
    public static bool cache_interstitial(string placement_alias)
    {
        return start(TYPE_INTERSTITIAL, placement_alias, true);
    }

    public static void show_interstitial(string placement_alias)
    {
        s_active_interstitial = placement_alias;

        if (!start(TYPE_INTERSTITIAL, placement_alias, false))
            interstitial_failed(CALLBACK_HANDLER, placement_alias);
    }

    public static bool is_interstitial_active()
    {
        return s_active_interstitial != null;
    }

    public static void show_incentivized(string placement_alias)
    {
        s_active_incentivized = placement_alias;

        if (!start(TYPE_INCENTIVIZED, placement_alias, false))
            incentivized_failed(placement_alias, string.Empty);
    }

    /// <summary>
    /// Shows the quit placement; the app quits when it is dismissed or cannot be shown, unless
    /// the network reports the quit as cancelled first.
    /// </summary>
    public static void quit_game()
    {
        s_is_quitting = true;
        show_interstitial(quit_interstitial_placement ?? string.Empty);
    }

    /// <summary>
    /// Starts the banner on the first provider of the alias' rule that accepts it.
    /// </summary>
    public static void enable_banner(string placement_alias)
    {
        string placement_id;
        Placement placement = find_placement(TYPE_BANNER, placement_alias, out placement_id);
        if (placement != null)
        {
            foreach (AdWrapperBase adapter in providers(placement, TYPE_BANNER))
            {
                if (((IBanner)adapter).enable(s_banner_refresh_seconds, banner_position, placement_id))
                {
                    s_banner = (IBanner)adapter;
                    BannerPosition = banner_position;
                    BannerVisible = true;
                    return;
                }
            }
        }

        Debug.LogWarning("AdSystem: no network started a banner for " + placement_alias + ", skipping banners");
    }

    public static void show_banner()
    {
        if (s_banner == null)
            return;

        s_banner.show();
        BannerVisible = true;
    }

    public static void hide_banner()
    {
        if (s_banner == null)
            return;

        s_banner.hide();
        BannerVisible = false;
    }
    #endregion

    #region Callbacks (from AdSystemCore and the in-house adapter)
    internal static void interstitial_loaded(string provider, string placement_alias)
    {
        s_requests.Remove(placement_alias);

        if (OnInterstitialLoadedEvent != null)
            OnInterstitialLoadedEvent(provider, placement_alias);
    }

    internal static void interstitial_displayed(string provider, string placement_alias)
    {
        s_requests.Remove(placement_alias);
        s_active_interstitial = placement_alias;
        s_is_in_house_active = provider == InternalInterstitialAdapter.PROVIDER_NAME;

        if (OnInterstitialDisplayedEvent != null)
            OnInterstitialDisplayedEvent(provider, placement_alias);
    }

    internal static void interstitial_dismissed(string provider, string placement_alias)
    {
        s_active_interstitial = null;

        if (OnInterstitialDismissedEvent != null)
            OnInterstitialDismissedEvent(provider, placement_alias);

        quit_if_quitting(placement_alias);
    }

    internal static void interstitial_failed(string provider, string placement_alias)
    {
        if (try_next(placement_alias))
            return;

        if (s_active_interstitial == placement_alias)
            s_active_interstitial = null;

        if (OnInterstitialFailedEvent != null)
            OnInterstitialFailedEvent(provider, placement_alias);

        quit_if_quitting(placement_alias);
    }

    internal static void interstitial_quit_cancelled()
    {
        s_is_quitting = false;

        if (OnInterstitialQuitCancelledEvent != null)
            OnInterstitialQuitCancelledEvent();
    }

    internal static void incentivized_displayed(string placement_alias)
    {
        s_requests.Remove(placement_alias);
        s_active_incentivized = placement_alias;
    }

    internal static void incentivized_reward_granted(ref RewardInfo info)
    {
        if (OnRewardGrantedEvent != null)
            OnRewardGrantedEvent(ref info);
    }

    internal static void incentivized_reward_failed(ref RewardInfo info)
    {
        if (OnRewardFailedToGrantEvent != null)
            OnRewardFailedToGrantEvent(ref info);
    }

    internal static void incentivized_dismissed(string placement_alias, string placement_id)
    {
        s_active_incentivized = null;

        if (OnIncentivizedDismissedEvent != null)
            OnIncentivizedDismissedEvent(placement_alias, placement_id);
    }

    internal static void incentivized_failed(string placement_alias, string placement_id)
    {
        if (try_next(placement_alias))
            return;

        if (s_active_incentivized == placement_alias)
            s_active_incentivized = null;

        if (OnIncentivizedFailedEvent != null)
            OnIncentivizedFailedEvent(placement_alias, placement_id);
    }

    internal static void pause(bool paused)
    {
        foreach (AdWrapperBase adapter in s_adapters.Values)
        {
            IInterstitial interstitial = adapter as IInterstitial;
            IIncentivized incentivized = adapter as IIncentivized;

            if (interstitial != null)
            {
                if (paused) interstitial.on_pause(); else interstitial.on_unpause();
            }
            if (incentivized != null)
            {
                if (paused) incentivized.on_pause(); else incentivized.on_unpause();
            }
        }
    }

    internal static void shutdown()
    {
        foreach (AdWrapperBase adapter in s_adapters.Values)
        {
            if (adapter is IInterstitial)
                ((IInterstitial)adapter).on_quit();
            if (adapter is IIncentivized)
                ((IIncentivized)adapter).on_quit();

            adapter.shutdown();
        }
    }
    #endregion

    #region Waterfall
    /// <summary>
    /// Adapters are found by name: provider "AdMob" is the component type AdMobAdapter.
    /// </summary>
    static void add_adapter(string provider)
    {
        if (s_adapters.ContainsKey(provider))
            return;

        Type type = Type.GetType(provider + ADAPTER_SUFFIX);
        if (type == null || !type.IsSubclassOf(typeof(AdWrapperBase)))
        {
            Debug.LogError(provider + ADAPTER_SUFFIX + " was missing");
            return;
        }

        AdWrapperBase adapter = (AdWrapperBase)s_core.gameObject.AddComponent(type);
        adapter.initialize(CALLBACK_HANDLER);
        // Development builds ask the networks for test ads.
        if (Debug.isDebugBuild)
            adapter.enable_test_mode();

        s_adapters[provider] = adapter;
    }

    static Placement find_placement(string ad_type, string placement_alias, out string placement_id)
    {
        foreach (Placement placement in s_placements)
        {
            if (placement.AdType == ad_type && placement.matches(placement_alias, out placement_id))
                return placement;
        }

        placement_id = null;
        return null;
    }

    /// <summary>
    /// The rule's providers that are set up and serve the ad type, in the rule's order.
    /// </summary>
    static List<AdWrapperBase> providers(Placement placement, string ad_type)
    {
        List<AdWrapperBase> result = new List<AdWrapperBase>();
        foreach (string provider in placement.Providers)
        {
            AdWrapperBase adapter;
            if (!s_adapters.TryGetValue(provider, out adapter))
                continue;

            if ((ad_type == TYPE_BANNER && adapter is IBanner) ||
                (ad_type == TYPE_INTERSTITIAL && adapter is IInterstitial) ||
                (ad_type == TYPE_INCENTIVIZED && adapter is IIncentivized))
                result.Add(adapter);
        }
        return result;
    }

    static bool has_cached(string ad_type, AdWrapperBase adapter, string placement_id)
    {
        if (ad_type == TYPE_INTERSTITIAL)
            return ((IInterstitial)adapter).has_cached(placement_id);
        return ((IIncentivized)adapter).has_cached(placement_id);
    }

    static bool start(string ad_type, string placement_alias, bool cache)
    {
        string placement_id;
        Placement placement = find_placement(ad_type, placement_alias, out placement_id);
        if (placement == null)
            return false;

        List<AdWrapperBase> waterfall = providers(placement, ad_type);
        if (waterfall.Count == 0)
            return false;

        AdWrapperBase ready = waterfall.Find(x => has_cached(ad_type, x, placement_id));
        if (ready != null)
        {
            waterfall.Remove(ready);
            waterfall.Insert(0, ready);
        }

        Request request = new Request(ad_type, placement_alias, placement_id, cache, waterfall);
        // Stored before the first call: the in-house adapter answers at once.
        s_requests[placement_alias] = request;
        request_next(request);
        return true;
    }

    static bool try_next(string placement_alias)
    {
        Request request;
        if (!s_requests.TryGetValue(placement_alias, out request))
            return false;

        if (request.Remaining.Count == 0)
        {
            s_requests.Remove(placement_alias);
            return false;
        }

        request_next(request);
        return true;
    }

    static void request_next(Request request)
    {
        AdWrapperBase adapter = request.Remaining[0];
        request.Remaining.RemoveAt(0);

        if (request.AdType == TYPE_INTERSTITIAL)
        {
            if (request.Cache)
                ((IInterstitial)adapter).cache(request.Alias, request.PlacementID);
            else
                ((IInterstitial)adapter).show(request.Alias, request.PlacementID);
        }
        else
        {
            if (request.Cache)
                ((IIncentivized)adapter).cache(request.Alias, request.PlacementID);
            else
                ((IIncentivized)adapter).show(request.Alias, request.PlacementID);
        }
    }

    static void quit_if_quitting(string placement_alias)
    {
        if (!s_is_quitting || placement_alias != (quit_interstitial_placement ?? string.Empty))
            return;

        s_is_quitting = false;
        Application.Quit();
    }
    #endregion

    #region Types
    /// <summary>
    /// One rule of the profile. "match" is an alias, or a pattern with one '*'; the text the '*'
    /// stands for becomes the placement id unless the rule names an "id".
    /// </summary>
    class Placement
    {
        public string AdType;
        public string Match;
        public string PlacementID;
        public List<string> Providers = new List<string>();

        public Placement(Dictionary<string, object> entry)
        {
            AdType = (string)entry["type"];
            Match = (string)entry["match"];
            object placement_id;
            if (entry.TryGetValue("id", out placement_id))
                PlacementID = (string)placement_id;
            foreach (object provider in (List<object>)entry["providers"])
                Providers.Add((string)provider);
        }

        public bool matches(string placement_alias, out string placement_id)
        {
            placement_id = null;
            int star = Match.IndexOf('*');
            if (star < 0)
            {
                if (Match != placement_alias)
                    return false;
                placement_id = PlacementID ?? placement_alias;
                return true;
            }

            string prefix = Match.Substring(0, star);
            string suffix = Match.Substring(star + 1);
            if (placement_alias.Length < prefix.Length + suffix.Length || !placement_alias.StartsWith(prefix) || !placement_alias.EndsWith(suffix))
                return false;

            placement_id = PlacementID ?? placement_alias.Substring(prefix.Length, placement_alias.Length - prefix.Length - suffix.Length);
            return true;
        }
    }

    /// <summary>
    /// A show or cache in progress and the providers not tried yet.
    /// </summary>
    class Request
    {
        public string AdType;
        public string Alias;
        public string PlacementID;
        public bool Cache;
        public List<AdWrapperBase> Remaining;

        public Request(string ad_type, string alias, string placement_id, bool cache, List<AdWrapperBase> remaining)
        {
            AdType = ad_type;
            Alias = alias;
            PlacementID = placement_id;
            Cache = cache;
            Remaining = remaining;
        }
    }
    #endregion
}
