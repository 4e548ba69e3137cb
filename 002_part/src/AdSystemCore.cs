/*
 * Each handler parses its JSON payload with MiniJsonExtensions, reads fields through get and calls
 * the AdSystem method for the same event, where the waterfall and the public events are handled.
 * Reward payloads become a RewardInfo that is passed on by ref, and the quit-cancelled payload is
 * not read. get turns absent keys into empty strings, and to_reward_info adds defaults for the
 * amount, the offerwall flag and the failure reason.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The ad object's script: the networks' plug-ins send their callbacks here by name (the object is
/// named AdSystem.CALLBACK_HANDLER) with a JSON table, and this hands them to AdSystem. It also
/// passes the application's pause and quit on to the adapters.
/// </summary>
public class AdSystemCore : MonoBehaviour
{
    /// <summary>
    /// Listeners get the RewardInfo by ref, the same variable that the handler built and AdSystem
    /// forwards.
    /// </summary>
    public delegate void RewardGrantedAction(ref RewardInfo info);
    public delegate void RewardFailedAction(ref RewardInfo info);

    /// <summary>
    /// Payload keys set by the plug-ins; if one is misspelled on either side, its field reads as
    /// empty through get.
    /// </summary>
    const string KEY_PLACEMENT_ALIAS = "GC_PLACEMENT_ALIAS";
    const string KEY_PLACEMENT_ID = "GC_PLACEMENT_ID";
    const string KEY_PROVIDER_NAME = "GC_PROVIDER_NAME";
    const string KEY_REWARD_AMOUNT = "GC_REWARD_AMOUNT";
    const string KEY_IS_OFFERWALL = "GC_IS_OFFERWALL";
    const string KEY_FAILURE_REASON = "GC_FAILURE_REASON";

    void on_interstitial_loaded(string json)
    {
        Dictionary<string, object> table = MiniJsonExtensions.dictionary_from_json(json);
        AdSystem.interstitial_loaded(get(table, KEY_PROVIDER_NAME), get(table, KEY_PLACEMENT_ALIAS));
    }

    void on_interstitial_displayed(string json)
    {
        Dictionary<string, object> table = MiniJsonExtensions.dictionary_from_json(json);
        AdSystem.interstitial_displayed(get(table, KEY_PROVIDER_NAME), get(table, KEY_PLACEMENT_ALIAS));
    }

    void on_interstitial_dismissed(string json)
    {
        Dictionary<string, object> table = MiniJsonExtensions.dictionary_from_json(json);
        AdSystem.interstitial_dismissed(get(table, KEY_PROVIDER_NAME), get(table, KEY_PLACEMENT_ALIAS));
    }

    /// <summary>
    /// AdSystem first tries the next provider of the pending request and raises the failure event
    /// only when none are left.
    /// </summary>
    void on_interstitial_failed(string json)
    {
        Dictionary<string, object> table = MiniJsonExtensions.dictionary_from_json(json);
        AdSystem.interstitial_failed(get(table, KEY_PROVIDER_NAME), get(table, KEY_PLACEMENT_ALIAS));
    }

    void on_interstitial_quit_cancelled(string json)
    {
        AdSystem.interstitial_quit_cancelled();
    }

    void on_incentivized_displayed(string json)
    {
        Dictionary<string, object> table = MiniJsonExtensions.dictionary_from_json(json);
        AdSystem.incentivized_displayed(get(table, KEY_PLACEMENT_ALIAS));
    }

    void on_incentivized_reward_granted(string json)
    {
        RewardInfo info = to_reward_info(MiniJsonExtensions.dictionary_from_json(json));
        AdSystem.incentivized_reward_granted(ref info);
    }

    void on_incentivized_reward_failed(string json)
    {
        RewardInfo info = to_reward_info(MiniJsonExtensions.dictionary_from_json(json));
        AdSystem.incentivized_reward_failed(ref info);
    }

    /// <summary>
    /// Incentivized payloads forward the alias and id, not the provider, unlike the interstitial
    /// handlers.
    /// </summary>
    void on_incentivized_dismissed(string json)
    {
        Dictionary<string, object> table = MiniJsonExtensions.dictionary_from_json(json);
        AdSystem.incentivized_dismissed(get(table, KEY_PLACEMENT_ALIAS), get(table, KEY_PLACEMENT_ID));
    }

    void on_incentivized_failed(string json)
    {
        Dictionary<string, object> table = MiniJsonExtensions.dictionary_from_json(json);
        AdSystem.incentivized_failed(get(table, KEY_PLACEMENT_ALIAS), get(table, KEY_PLACEMENT_ID));
    }

    /// <summary>
    /// Unity sends this on pause and on resume; each interstitial or incentivized adapter gets
    /// on_pause or on_unpause.
    /// </summary>
    void OnApplicationPause(bool paused)
    {
        AdSystem.pause(paused);
    }

    void OnApplicationQuit()
    {
        AdSystem.shutdown();
    }

    /// <summary>
    /// A missing key reads as an empty string, so listeners can always test the text.
    /// </summary>
    static string get(Dictionary<string, object> table, string key)
    {
        object value;
        // A null table, an absent key or a null value all give an empty string; a number 5 gives
        // "5".
        if (table == null || !table.TryGetValue(key, out value) || value == null)
            return string.Empty;
        return value.ToString();
    }

    static RewardInfo to_reward_info(Dictionary<string, object> table)
    {
        object amount;
        object is_offerwall;
        // Absent keys leave these null, so the amount falls back to 0 and the offerwall flag to
        // false.
        table.TryGetValue(KEY_REWARD_AMOUNT, out amount);
        table.TryGetValue(KEY_IS_OFFERWALL, out is_offerwall);

        // The failure reason stays null when its key is absent, but a present key with a null
        // value gives an empty string.
        return new RewardInfo(get(table, KEY_PROVIDER_NAME),
                              get(table, KEY_PLACEMENT_ALIAS),
                              get(table, KEY_PLACEMENT_ID),
                              is_offerwall != null && Convert.ToBoolean(is_offerwall),
                              amount != null ? Convert.ToInt32(amount) : 0,
                              table.ContainsKey(KEY_FAILURE_REASON) ? get(table, KEY_FAILURE_REASON) : null);
    }
}
