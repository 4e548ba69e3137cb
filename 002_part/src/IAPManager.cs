using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The purchase manager. It lists its offers with the store, hands each purchase to the store and
/// each paid purchase's receipt to IAPReceiptManager; the purchase succeeds only when the
/// validation server accepts the receipt. It also keeps one sale (IIAPSale components on its
/// object) active.
/// </summary>
public class IAPManager : MonoBehaviour {

	public event Action on_initialized_event;
	public event Action<IAPOffer> on_purchase_successful_event;
	public event Action<string> on_purchase_failed_event;
	public event Action<string> on_purchase_initiated_event;
	public event Action<IIAPSale, IIAPSale> on_active_sale_changed_event;

	[SerializeField]
	private List<IAPOffer> m_offers = new List<IAPOffer>();

	private bool m_initialized;
	private IIAPSale m_active_sale;
	private Dictionary<string, Dictionary<string, string>> m_pending_metrics = new Dictionary<string, Dictionary<string, string>>();

	/// <summary>
	/// Null until the manager's object has woken.
	/// </summary>
	public static IAPManager Instance { get; private set; }

	/// <summary>
	/// Developer switch set while gameplay automation runs. Purchases still go to the store and
	/// the validation server either way.
	/// </summary>
	public static bool DebugBypassIAP { get; set; }

	void Awake()
	{
		Instance = this;
		// The offers' actions exist before the products read them in ProductManager.setup.
		foreach (IAPOffer offer in m_offers)
			offer.setup();
	}

	public void initialize()
	{
		if (m_initialized)
			return;
		m_initialized = true;

		Dictionary<string, string> usd_prices = new Dictionary<string, string>();
		foreach (IAPOffer offer in m_offers) {
			usd_prices[offer.OfferID] = offer.USDPrice;
		}

		IAPReceiptManager.on_receipt_validated_event += on_receipt_validated_listener;
		IAPReceiptManager.on_receipt_invalidated_event += on_receipt_invalidated_listener;
		IAPReceiptManager.Instance.initialize();

		InAppStore.initialize(usd_prices, on_products_listed);
	}

	public IAPOffer get_offer_by_name(string offer_name)
	{
		return m_offers.Find(x => x.Name == offer_name);
	}

	public IAPOffer get_offer_by_offer_id(string offer_id)
	{
		return m_offers.Find(x => x.OfferID == offer_id);
	}

	public void purchase(IAPOffer offer, Dictionary<string, string> metrics_data)
	{
		m_pending_metrics[offer.OfferID] = metrics_data;

		if (on_purchase_initiated_event != null)
			on_purchase_initiated_event(offer.OfferID);

		InAppStore.purchase(offer.OfferID, on_store_purchase_paid, on_store_purchase_failed);
	}

	/// <summary>
	/// Owned purchases the store reports come back through the same receipt validation.
	/// </summary>
	public void restore_transactions()
	{
		InAppStore.restore_transactions(on_store_purchase_paid);
	}

	/// <summary>
	/// Activates the first sale that wants to be active, after deactivating the one before.
	/// </summary>
	public void process_sales()
	{
		IIAPSale new_sale = null;
		foreach (IIAPSale sale in GetComponents<IIAPSale>()) {
			if (sale.should_activate()) {
				new_sale = sale;
				break;
			}
		}

		if (new_sale == m_active_sale)
			return;

		IIAPSale old_sale = m_active_sale;
		if (old_sale != null)
			old_sale.deactivate();
		m_active_sale = new_sale;
		if (new_sale != null)
			new_sale.activate();

		if (on_active_sale_changed_event != null)
			on_active_sale_changed_event(old_sale, new_sale);
	}

	private void on_products_listed(Dictionary<string, string> prices)
	{
		foreach (IAPOffer offer in m_offers) {
			string price;
			if (prices.TryGetValue(offer.OfferID, out price))
				offer.Price = price;
		}

		if (on_initialized_event != null)
			on_initialized_event();

		process_sales();
	}

	private void on_store_purchase_paid(string product_id, string receipt)
	{
		IAPOffer offer = get_offer_by_offer_id(product_id);
		Dictionary<string, string> metrics_data;
		m_pending_metrics.TryGetValue(product_id, out metrics_data);
		m_pending_metrics.Remove(product_id);

		IAPReceipt iap_receipt = offer == null ? null : IAPReceiptManager.Instance.create_and_validate_receipt(receipt, product_id, offer, metrics_data, store_platform());
		if (iap_receipt == null && on_purchase_failed_event != null)
			on_purchase_failed_event(product_id);
	}

	private void on_store_purchase_failed(string product_id, string reason)
	{
		m_pending_metrics.Remove(product_id);

		if (on_purchase_failed_event != null)
			on_purchase_failed_event(product_id);
	}

	private void on_receipt_validated_listener(IAPReceipt receipt, IAPOffer offer)
	{
		offer.unlock_from_purchase();

		if (on_purchase_successful_event != null)
			on_purchase_successful_event(offer);
	}

	private void on_receipt_invalidated_listener(IAPReceipt receipt)
	{
		if (on_purchase_failed_event != null)
			on_purchase_failed_event(receipt.sku);
	}

	private static IAPReceiptValidator.Platforms store_platform()
	{
		if (Platforms.IsiOS)
			return IAPReceiptValidator.Platforms.Apple;
		if (Platforms.IsAmazon)
			return IAPReceiptValidator.Platforms.Amazon;
		return IAPReceiptValidator.Platforms.Google;
	}
}
