using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One product of the store: the game's name for it, the store's product id, its US dollar price
/// and its actions, written as "ActionName=value" (e.g. "CurrencyPremium=100").
/// </summary>
[Serializable]
public class IAPOffer {

	private const char ACTION_VALUE_SEPARATOR = '=';

	[SerializeField]
	private string m_name = string.Empty;
	[SerializeField]
	private string m_offer_id = string.Empty;
	[SerializeField]
	private string m_usd_price = string.Empty;
	[SerializeField]
	private bool m_offer_enabled = true;
	[SerializeField]
	private List<string> m_actions = new List<string>();

	private List<IAPOfferAction> m_offer_actions = new List<IAPOfferAction>();

	public string Name {
		get {
			return m_name;
		}
	}

	/// <summary>
	/// The store's product id (SKU).
	/// </summary>
	public string OfferID {
		get {
			return m_offer_id;
		}
	}

	public string USDPrice {
		get {
			return m_usd_price;
		}
	}

	/// <summary>
	/// The store's localized price text; empty until the store has listed the product.
	/// </summary>
	public string Price { get; set; }

	/// <summary>
	/// Sales turn offers off and on.
	/// </summary>
	public bool OfferEnabled {
		get {
			return m_offer_enabled;
		}
		set {
			m_offer_enabled = value;
		}
	}

	/// <summary>
	/// Amount of each consumable action, by action name.
	/// </summary>
	public Dictionary<string, int> consumable_info {
		get {
			Dictionary<string, int> info = new Dictionary<string, int>();
			foreach (IAPOfferAction action in m_offer_actions) {
				IAPOfferActionConsumable consumable = action as IAPOfferActionConsumable;
				if (consumable != null)
					info[consumable.name] = consumable.get_num_consumables();
			}
			return info;
		}
	}

	/// <summary>
	/// Creates the actions from their entries; an unknown name or a refused value leaves that entry
	/// out.
	/// </summary>
	public void setup()
	{
		Price = string.Empty;
		m_offer_actions.Clear();
		foreach (string entry in m_actions) {
			string[] parts = entry.Split(new char[] { ACTION_VALUE_SEPARATOR }, 2);
			Type type = IAPOfferAction.find_type(parts[0]);
			if (type == null) {
				Debug.LogWarning(m_name + ": no offer action named " + parts[0]);
				continue;
			}
			IAPOfferAction action = (IAPOfferAction)ScriptableObject.CreateInstance(type);
			action.name = parts[0];
			if (action.initialize(parts.Length > 1 ? parts[1] : string.Empty))
				m_offer_actions.Add(action);
		}
	}

	/// <summary>
	/// True when any action is owned once rather than consumed.
	/// </summary>
	public bool has_entitlements()
	{
		return m_offer_actions.Exists(x => !(x is IAPOfferActionConsumable));
	}

	/// <summary>
	/// Starts buying this offer in the store; metrics_data goes with the purchase's receipt.
	/// </summary>
	public void purchase(Dictionary<string, string> metrics_data)
	{
		IAPManager.Instance.purchase(this, metrics_data);
	}

	public void unlock_from_purchase()
	{
		foreach (IAPOfferAction action in m_offer_actions)
			action.unlock_from_purchase();
	}
}
