// Stands in for an ad network's native side: every request fills and every shown ad is watched to the end, told to the callback object; each interstitial, rewarded video and banner shown, and each banner hidden, is a line in the engine's log.
using System;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

public class AdNetwork
{
	public const string PLACEMENT_ALIAS = "GC_PLACEMENT_ALIAS";
	public const string PLACEMENT_ID = "GC_PLACEMENT_ID";
	public const string PROVIDER_NAME = "GC_PROVIDER_NAME";
	public const string REWARD_AMOUNT = "GC_REWARD_AMOUNT";
	public const string IS_OFFERWALL = "GC_IS_OFFERWALL";

	public static readonly AdNetwork AdMob = new AdNetwork("AdMob");
	public static readonly AdNetwork AppLovin = new AdNetwork("AppLovin");
	public static readonly AdNetwork Chartboost = new AdNetwork("Chartboost");
	public static readonly AdNetwork FacebookAN = new AdNetwork("FacebookAN");
	public static readonly AdNetwork IronSource = new AdNetwork("IronSource");
	public static readonly AdNetwork MoPub = new AdNetwork("MoPub");

	// The ads and offer walls shown, as requested, for tests to read.
	public readonly List<Dictionary<string, object>> Shown = new List<Dictionary<string, object>>();

	public string ProviderName { get; private set; }
	public string CallbackObject { get; set; }

	public AdNetwork(string provider_name)
	{
		ProviderName = provider_name;
	}

	public static Dictionary<string, object> from_json(string json)
	{
		var table = new Dictionary<string, object>();
		foreach (KeyValuePair<string, JsonElement> entry in JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(json))
		{
			table[entry.Key] = entry.Value.ValueKind == JsonValueKind.String ? entry.Value.GetString() : entry.Value.ToString();
		}
		return table;
	}

	public Dictionary<string, object> table(string placement_alias, string placement_id)
	{
		var table = new Dictionary<string, object>();
		table[PLACEMENT_ALIAS] = placement_alias;
		table[PLACEMENT_ID] = placement_id;
		table[PROVIDER_NAME] = ProviderName;
		return table;
	}

	public void request_interstitial(Dictionary<string, object> table, bool cache)
	{
		request(table, cache, "on_interstitial_", false);
	}

	public void request_incentivized(Dictionary<string, object> table, bool cache)
	{
		request(table, cache, "on_incentivized_", true);
	}

	// An offer wall opens and closes; credits come only from offers done, and none are done here.
	public void show_offerwall(string placement_alias)
	{
		Dictionary<string, object> payload = table(placement_alias, "offerwall");
		Shown.Add(payload);
		send("on_incentivized_displayed", payload, () => send("on_incentivized_dismissed", payload, null));
	}

	public void show_banner(bool visible)
	{
		Debug.Log(ProviderName + (visible ? ": banner shown" : ": banner hidden"));
		if (visible)
		{
			send("on_banner_loaded", table(string.Empty, string.Empty), null);
		}
	}

	void request(Dictionary<string, object> table, bool cache, string prefix, bool is_rewarded)
	{
		var payload = new Dictionary<string, object>(table);
		if (!payload.ContainsKey(PROVIDER_NAME))
		{
			payload[PROVIDER_NAME] = ProviderName;
		}
		if (cache)
		{
			send(prefix + "loaded", payload, null);
			return;
		}
		Shown.Add(payload);
		Debug.Log(ProviderName + (is_rewarded ? ": rewarded video shown, placement " : ": interstitial shown, placement ") + payload.GetValueOrDefault(PLACEMENT_ALIAS));
		send(prefix + "displayed", payload, () =>
		{
			if (is_rewarded)
			{
				var reward = new Dictionary<string, object>(payload);
				reward[REWARD_AMOUNT] = 1;
				reward[IS_OFFERWALL] = false;
				send("on_incentivized_reward_granted", reward, null);
			}
			send(prefix + "dismissed", payload, null);
		});
	}

	// As a plug-in does: a message with a JSON payload to the named object on the next frame; then the next step.
	void send(string method, Dictionary<string, object> payload, Action then)
	{
		string target = CallbackObject;
		string json = JsonSerializer.Serialize(payload);
		ServiceCallbacks.later(() =>
		{
			GameObject receiver = string.IsNullOrEmpty(target) ? null : GameObject.Find(target);
			if (receiver != null)
			{
				receiver.SendMessage(method, json, SendMessageOptions.DontRequireReceiver);
			}
			if (then != null)
			{
				then();
			}
		});
	}
}
