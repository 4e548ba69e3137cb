// Stands in for the platform's in-app store (billing): every purchase is answered as not paid, unless a test has called test_pay_next_purchase.
using System;
using System.Collections.Generic;

public static class InAppStore
{
	public const string REASON_NOT_PAID = "payment was not made";

	static bool s_pay_next_purchase;
	static int s_order_number;
	// Every receipt issued, with its product id, for the validation server stand-in to check.
	static readonly Dictionary<string, string> s_issued_receipts = new Dictionary<string, string>();

	// Product ids asked for, in order, for tests to read.
	public static readonly List<string> Purchases = new List<string>();

	// Lists the products: each is offered at the US dollar price the game registers it with.
	public static void initialize(Dictionary<string, string> product_usd_prices, Action<Dictionary<string, string>> on_products_listed)
	{
		var prices = new Dictionary<string, string>();
		foreach (KeyValuePair<string, string> product in product_usd_prices)
		{
			prices[product.Key] = "$" + product.Value;
		}
		ServiceCallbacks.later(() => on_products_listed(prices));
	}

	// Answers on the next frame: on_failed(product_id, reason), or on_paid(product_id, receipt) after test_pay_next_purchase.
	public static void purchase(string product_id, Action<string, string> on_paid, Action<string, string> on_failed)
	{
		Purchases.Add(product_id);
		bool paid = s_pay_next_purchase;
		s_pay_next_purchase = false;
		if (!paid)
		{
			ServiceCallbacks.later(() => on_failed(product_id, REASON_NOT_PAID));
			return;
		}
		s_order_number++;
		string receipt = "{\"orderId\":\"TEST." + s_order_number + "\",\"productId\":\"" + product_id + "\",\"purchaseToken\":\"" + Guid.NewGuid().ToString("N") + "\"}";
		s_issued_receipts[receipt] = product_id;
		ServiceCallbacks.later(() => on_paid(product_id, receipt));
	}

	// Nothing was ever bought here, so there is nothing to restore.
	public static void restore_transactions(Action<string, string> on_restored)
	{
	}

	// A test's own call: the next purchase is paid.
	public static void test_pay_next_purchase()
	{
		s_pay_next_purchase = true;
	}

	// The product id the receipt was issued for, or null when this store never issued it.
	public static string issued_product_id(string receipt)
	{
		string product_id;
		return receipt != null && s_issued_receipts.TryGetValue(receipt, out product_id) ? product_id : null;
	}
}
