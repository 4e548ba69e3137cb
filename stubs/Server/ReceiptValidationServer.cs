// Stands in for the receipt validation server: it reads the RC4-sealed message with the shared message key (the TYCOON_RECEIPT_MESSAGE_KEY setting; none is set by default, and then no message can be read) and accepts a receipt once, only if the store stand-in issued it for that product.
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.Json;

public static class ReceiptValidationServer
{
	const int STATUS_GOOD = 0;
	const int STATUS_BAD = 1;
	const int DETAIL_VALIDATED = 0;
	const int DETAIL_USE_COUNT_EXCEEDED = 42000;
	const int DETAIL_INVALIDATED = 42001;
	const int DETAIL_PRODUCT_MISMATCH = 42012;

	static readonly HashSet<string> s_used_receipts = new HashSet<string>();

	// The key shared with the game, as text.
	public static string MessageKey { get; set; } = Environment.GetEnvironmentVariable("TYCOON_RECEIPT_MESSAGE_KEY");

	public static Dictionary<string, object> answer(Dictionary<string, object> parameters)
	{
		object action;
		object verify;
		if (!parameters.TryGetValue("action", out action) || (action as string) != "iap/validate_receipt")
		{
			return GameServer.error("unknown action");
		}
		string message = (string.IsNullOrEmpty(MessageKey) || !parameters.TryGetValue("verify", out verify)) ? null : decrypt(MessageKey, verify as string);
		if (message == null)
		{
			return GameServer.error("message could not be read");
		}

		Dictionary<string, JsonElement> fields;
		try
		{
			fields = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(message);
		}
		catch (JsonException)
		{
			return GameServer.error("message could not be read");
		}
		string receipt = text(fields, "receipt");
		string receipt_id = text(fields, "receipt_id");
		string product_id = text(fields, "product_id");

		int status = STATUS_BAD;
		int detail;
		string issued_for = InAppStore.issued_product_id(receipt);
		if (issued_for == null)
		{
			detail = DETAIL_INVALIDATED;
		}
		else if (issued_for != product_id)
		{
			detail = DETAIL_PRODUCT_MISMATCH;
		}
		else if (!s_used_receipts.Add(receipt))
		{
			detail = DETAIL_USE_COUNT_EXCEEDED;
		}
		else
		{
			status = STATUS_GOOD;
			detail = DETAIL_VALIDATED;
		}

		var reply = new Dictionary<string, object>();
		reply["status"] = status;
		reply["status_detailed"] = detail;
		reply["receipt_id"] = receipt_id;
		reply["product_id"] = product_id;
		var data = new Dictionary<string, object>();
		data["verify"] = encrypt(MessageKey, JsonSerializer.Serialize(reply));
		return GameServer.success(data);
	}

	static string text(Dictionary<string, JsonElement> fields, string key)
	{
		JsonElement value;
		if (fields == null || !fields.TryGetValue(key, out value))
		{
			return null;
		}
		return value.ValueKind == JsonValueKind.String ? value.GetString() : value.ToString();
	}

	// RC4 over the UTF-8 text with the UTF-8 key, written as lowercase hex.
	static string encrypt(string key, string message)
	{
		byte[] data = Encoding.UTF8.GetBytes(message);
		rc4(data, Encoding.UTF8.GetBytes(key));
		return Convert.ToHexString(data).ToLowerInvariant();
	}

	static string decrypt(string key, string hex)
	{
		if (string.IsNullOrEmpty(hex))
		{
			return null;
		}
		try
		{
			byte[] data = Convert.FromHexString(hex);
			rc4(data, Encoding.UTF8.GetBytes(key));
			return Encoding.UTF8.GetString(data);
		}
		catch (FormatException)
		{
			return null;
		}
	}

	static void rc4(byte[] data, byte[] key)
	{
		byte[] s = new byte[256];
		for (int i = 0; i < 256; i++)
		{
			s[i] = (byte)i;
		}
		for (int i = 0, j = 0; i < 256; i++)
		{
			j = (j + s[i] + key[i % key.Length]) & 0xFF;
			(s[i], s[j]) = (s[j], s[i]);
		}
		for (int n = 0, i = 0, j = 0; n < data.Length; n++)
		{
			i = (i + 1) & 0xFF;
			j = (j + s[i]) & 0xFF;
			(s[i], s[j]) = (s[j], s[i]);
			data[n] ^= s[(s[i] + s[j]) & 0xFF];
		}
	}
}
