using System;
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// A store receipt waiting for the validation server, kept in the receipts file until it answers.
/// </summary>
public class IAPReceipt {

	public string receipt_id = string.Empty;
	public string receipt = string.Empty;
	public string sku = string.Empty;
	public string usd_price = string.Empty;
	public string gc_id = string.Empty;
	public int send_count;
	public Dictionary<string, string> metrics_additional_data;

	/// <summary>
	/// create_id gives the receipt a new unique id; receipts read back from the file keep theirs.
	/// </summary>
	public IAPReceipt(bool create_id)
	{
		if (create_id)
			receipt_id = Guid.NewGuid().ToString("N");
	}

	/// <summary>
	/// A receipt can be sent only with its store receipt, its id and its product id.
	/// </summary>
	public bool validate()
	{
		return !string.IsNullOrEmpty(receipt) && !string.IsNullOrEmpty(receipt_id) && !string.IsNullOrEmpty(sku);
	}

	/// <summary>
	/// Reads the receipts file's JSON, an object whose "receipts" list holds the receipts.
	/// </summary>
	public static List<IAPReceipt> parse_receipts(string json)
	{
		Dictionary<string, List<IAPReceipt>> data = JsonConvert.DeserializeObject<Dictionary<string, List<IAPReceipt>>>(json);
		List<IAPReceipt> receipts;
		if (data == null || !data.TryGetValue("receipts", out receipts) || receipts == null)
			return new List<IAPReceipt>();
		return receipts;
	}
}
