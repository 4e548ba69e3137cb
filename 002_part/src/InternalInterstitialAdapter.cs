/*
 * Serves the game's own pop-ups through the ad mediation as if they were a network's
 * interstitials. try_setup_internal_interstitials builds one instance per concrete type, keyed by
 * Identifier. add_placement maps a placement to an ordered list of identifiers. show, cache and
 * has_cached all pick the first listed interstitial whose can_show is true. report sends each
 * outcome as a JSON message to the scene object named in initialize, and drops it when there is no
 * name or no such object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The mediation's adapter for the game's own interstitials. Every InternalInterstitial type is
/// created once and registered by Identifier; AdManager assigns identifiers to placements, and a
/// placement has an ad ready while one of its interstitials can show.
/// </summary>
public sealed class InternalInterstitialAdapter : AdWrapperBase, IInterstitial
{
    public const string CALLBACK_DISPLAYED = "on_interstitial_displayed";
    public const string CALLBACK_DISMISSED = "on_interstitial_dismissed";
    const string CALLBACK_LOADED = "on_interstitial_loaded";
    const string CALLBACK_FAILED = "on_interstitial_failed";
    public const string PROVIDER_NAME = "InternalInterstitial";

    /// <summary>
    /// Static so that InternalInterstitial can report through the static report without holding the
    /// adapter instance.
    /// </summary>
    static string s_callback_handler;
    /// <summary>
    /// Order matters: find_showable takes the first showable identifier in each array.
    /// </summary>
    static Dictionary<string, string[]> s_placements = new Dictionary<string, string[]>();

    /// <summary>
    /// Null until try_setup_internal_interstitials has run.
    /// </summary>
    public static Dictionary<string, InternalInterstitial> Interstitials { get; private set; }

    /// <summary>
    /// Creates one of each concrete InternalInterstitial type, the first time only.
    /// </summary>
    public static void try_setup_internal_interstitials()
    {
        // Guards against building a second set of instances, which would replace those already
        // handed out.
        if (Interstitials != null)
            return;

        Interstitials = new Dictionary<string, InternalInterstitial>();
        foreach (Type type in typeof(InternalInterstitial).Assembly.GetTypes())
        {
            // CreateInstance below needs a public parameterless constructor, so types lacking one
            // are skipped rather than throwing.
            if (type.IsAbstract || !type.IsSubclassOf(typeof(InternalInterstitial)) || type.GetConstructor(Type.EmptyTypes) == null)
                continue;

            InternalInterstitial interstitial = (InternalInterstitial)Activator.CreateInstance(type);
            // If two types share an Identifier, the later one in GetTypes order replaces the
            // earlier.
            Interstitials[interstitial.Identifier] = interstitial;
        }
    }

    /// <summary>
    /// Replaces the identifiers served at a placement.
    /// </summary>
    public static void add_placement(string placement_id, string[] identifiers)
    {
        s_placements[placement_id] = identifiers;
    }

    /// <summary>
    /// Sends a callback to the ad object the way a network plug-in does.
    /// </summary>
    internal static void report(string callback, string placement_alias, string placement_id)
    {
        GameObject handler = string.IsNullOrEmpty(s_callback_handler) ? null : GameObject.Find(s_callback_handler);
        if (handler == null)
            return;

        Dictionary<string, object> table = new Dictionary<string, object>();
        table["GC_PLACEMENT_ALIAS"] = placement_alias;
        table["GC_PLACEMENT_ID"] = placement_id;
        table["GC_PROVIDER_NAME"] = PROVIDER_NAME;
        // Calls the method named by callback on the handler's components with a string such as
        // {"GC_PLACEMENT_ALIAS":"a","GC_PLACEMENT_ID":"p","GC_PROVIDER_NAME":"InternalInterstitial"}.
        handler.SendMessage(callback, MiniJsonExtensions.to_json(table));
    }

    static InternalInterstitial find_showable(string placement_id)
    {
        string[] identifiers;
        // A null id is rejected before TryGetValue, which would throw on a null key.
        if (Interstitials == null || placement_id == null || !s_placements.TryGetValue(placement_id, out identifiers))
            return null;

        foreach (string identifier in identifiers)
        {
            InternalInterstitial interstitial;
            // Identifiers with no registered interstitial are passed over, so the next one can
            // still serve the placement.
            if (Interstitials.TryGetValue(identifier, out interstitial) && interstitial.can_show())
                return interstitial;
        }
        return null;
    }

    #region IInterstitial
    void IInterstitial.show(string placement_alias, string placement_id)
    {
        InternalInterstitial interstitial = find_showable(placement_id);
        if (interstitial == null)
        {
            // The callback object still hears an outcome for this request.
            report(CALLBACK_FAILED, placement_alias, placement_id);
            return;
        }

        interstitial.show(placement_alias, placement_id);
    }

    void IInterstitial.cache(string placement_alias, string placement_id)
    {
        // Nothing is loaded; the answer only reflects can_show at this moment and can differ on a
        // later call.
        report(find_showable(placement_id) != null ? CALLBACK_LOADED : CALLBACK_FAILED, placement_alias, placement_id);
    }

    bool IInterstitial.has_cached(string placement_id)
    {
        return find_showable(placement_id) != null;
    }

    void IInterstitial.on_pause()
    {
    }

    void IInterstitial.on_unpause()
    {
    }

    void IInterstitial.on_quit()
    {
    }
    #endregion

    public override string get_identity()
    {
        return PROVIDER_NAME;
    }

    public override void initialize(string callback_handler)
    {
        // A later call replaces the handler for every report.
        s_callback_handler = callback_handler;
    }

    public override void shutdown()
    {
    }

    public override void enable_test_mode()
    {
    }

    public override void create_platform_banner(Dictionary<string, object> value_table)
    {
    }

    public override void create_platform_interstitial(Dictionary<string, object> value_table)
    {
    }
}
