using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;
using System.Security.Cryptography;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Keeps purchase receipts in an encrypted file and sends them to the server one at a time. Each
/// receipt stays queued until the server answers Good or Bad.
/// </summary>
public class IAPReceiptManager : Singleton<IAPReceiptManager>
{
	private const string RECEIPTS_SAVE_FILENAME = "receipts.txt";

	private const string RECEIPTS_FILE_ENCRYPTION_SAVE_KEY = "IAPReceiptManager::ReceiptsFileEncryptionKey";

	private const string RECEIPT_QUEUE_POLL_COROUTINE = "receipt_queue_poll_coroutine";

	/// <summary>
	/// One shared instance serves every poll iteration, so a send is attempted at most once per
	/// second.
	/// </summary>
	private static readonly YieldInstruction RECEIPT_QUEUE_POLL_YIELD = new WaitForSeconds(1.0f);

	public static event System.Action<IAPReceipt, IAPOffer> on_receipt_validated_event = null;
	public static event System.Action<IAPReceipt> on_receipt_invalidated_event = null;


	private IAPReceipt m_active_sending_receipt = null;

	private string m_save_directory = string.Empty;
	private List<IAPReceipt> m_stored_receipts = new List<IAPReceipt>();
	private Dictionary<string, object> m_receipts_data_json_object = new Dictionary<string, object>();
	private SimpleEncodedInt m_encryption_key = new SimpleEncodedInt();


	/// <summary>
	/// The value is computed once and cached, so "IAP" is appended only on the first call. In the
	/// editor this is the folder that holds Assets.
	/// </summary>
	private string IAPSaveDirectory {
		get {
			if (!string.IsNullOrEmpty(m_save_directory))
				return m_save_directory;
			if (Application.isEditor)
				m_save_directory = Path.GetDirectoryName(Application.dataPath);
			else if (Platforms.IsiOS)
				m_save_directory = Application.persistentDataPath;
			else {
				string external_storage_path = DeviceUtilities.get_internal_storage_path();
				if (!string.IsNullOrEmpty(external_storage_path))
					m_save_directory = external_storage_path;
				else
					m_save_directory = Application.persistentDataPath;
			}
			m_save_directory = Path.Combine(m_save_directory, "IAP");
			return m_save_directory;
		}
	}

	/// <summary>
	/// Reading Value re-encodes the key at a new position, so it is saved again to keep the stored
	/// copy current. The key is the decimal text of the int, e.g. -42 becomes "-42".
	/// </summary>
	private string EncryptionKey {
		get {
			int EncryptionKey = m_encryption_key.Value;
			m_encryption_key.save(IAPReceiptManager.RECEIPTS_FILE_ENCRYPTION_SAVE_KEY);
			return EncryptionKey.ToString();
		}
	}

	/// <summary>
	/// The key must load before the file because decryption needs it. The list goes into the
	/// dictionary only after loading, since loading replaces the list object. The dictionary then
	/// holds that same list, so later Add and Remove calls show up in every save.
	/// </summary>
	public void initialize()
	{
		load_encryption_key();
		load_receipts_file();
		m_receipts_data_json_object["receipts"] = m_stored_receipts;
		CoroutineManager.Instance.start_coroutine(this, RECEIPT_QUEUE_POLL_COROUTINE, receipt_queue_poll_coroutine());
	}

	/// <summary>
	/// The random value is only the default for a first run. Saving and flushing at once keeps the
	/// same key on later launches; otherwise the receipts file could not be decrypted.
	/// </summary>
	private void load_encryption_key()
	{
		byte[] key_bytes = new byte[4];
		new RNGCryptoServiceProvider().GetBytes(key_bytes);
		m_encryption_key.load(IAPReceiptManager.RECEIPTS_FILE_ENCRYPTION_SAVE_KEY, BitConverter.ToInt32(key_bytes, 0));
		m_encryption_key.save(IAPReceiptManager.RECEIPTS_FILE_ENCRYPTION_SAVE_KEY);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Any read or decrypt failure leaves the list empty instead of using the file. Parsing runs
	/// outside the try.
	/// </summary>
	private void load_receipts_file()
	{
		string json_text = null;
		try {
			json_text = File.ReadAllText(Path.Combine(this.IAPSaveDirectory, IAPReceiptManager.RECEIPTS_SAVE_FILENAME));
			json_text = CryptoUtilities.gc_rc4_decrypt(this.EncryptionKey, json_text);
		}
		catch (FileNotFoundException e) { // file does not exist - it's ok to not have and unecrypted file, not do anything
			return;
		}
		catch (DirectoryNotFoundException e) { // directory does not exist - it's not ok, but not do anything, we'll try to serialize the file before its even send anyway
			return;
		}
		catch (Exception e) { // file is corrupt or creditials failed
			//we dont' want to bother loading an unverified receipts file, or else the user could pass it off as valid
			return;
		}
		//if we achieve here, we have loaded and decrypted json_text from disk

		m_stored_receipts = IAPReceipt.parse_receipts(json_text);
	}

	/// <summary>
	/// Failures go to metrics and are not thrown, and the in-memory list stays as it is. The
	/// written JSON has the shape {"receipts":[...]} before encryption.
	/// </summary>
	private void serialize_receipts_to_disk()
	{
		DirectoryInfo io_dir = create_or_get_save_directory();
		if (io_dir == null)
			return;
		try{
			string json = JsonConvert.SerializeObject(m_receipts_data_json_object);
			json = CryptoUtilities.gc_rc4_encrypt(this.EncryptionKey, json);
			File.WriteAllText(Path.Combine(IAPSaveDirectory, IAPReceiptManager.RECEIPTS_SAVE_FILENAME), json);
		}
		catch (Exception ex) {
			Dictionary<string, string> event_data = new Dictionary<string, string> {
				{
					"Error",
					ex.Message
				}
			};
			Metrics.track_event(new MetricEventData("SerializeReceiptsFileFailed", "CoreTech", "IAP", event_data));
		}
	}

	private DirectoryInfo create_or_get_save_directory()
	{
		DirectoryInfo io_dir = null;
		try {
			io_dir = Directory.CreateDirectory(IAPSaveDirectory);
		}
		catch (Exception ex) {
			Dictionary<string, string> event_data = new Dictionary<string, string> {
				{
					"Error",
					ex.Message
				}
			};
			Metrics.track_event(new MetricEventData("CreateSaveDirectoryFailed", "CoreTech", "IAP", event_data));	//this is a bad thing
			return null;
		}
		return io_dir;
	}

	/// <summary>
	/// Returns null and raises the invalidated event when the new receipt's id is already queued.
	/// offer must be non-null.
	/// </summary>
	public IAPReceipt create_and_validate_receipt(string receipt, string sku, IAPOffer offer, Dictionary<string, string> additional_metrics, IAPReceiptValidator.Platforms platform)
	{
		IAPReceipt iap_receipt = new IAPReceipt(true);
		if (m_stored_receipts.Exists(x => { return x.receipt_id == iap_receipt.receipt_id; })) {	//this should never happen really
			Dictionary<string, object> metrics_data = new Dictionary<string, object> {
				{
					"Receipt",
					iap_receipt.receipt
				}, {
					"ReceiptID",
					iap_receipt.receipt_id
				}, {
					"SendCount",
					iap_receipt.send_count
				}
			};
			Dictionary<string, string> event_data = new Dictionary<string, string> {
				{
					"AdditionalData",
					metrics_data.to_json()
				}
			};
			Metrics.track_event(new MetricEventData("DuplicateReceiptID", "CoreTech", "IAP", event_data));
			invoke_receipt_invalidated_event(iap_receipt);
			return null;
		}
		iap_receipt.receipt = receipt;
		iap_receipt.sku = sku;
		iap_receipt.usd_price = offer.USDPrice; //this is for metrics purposes so we can register revenue through AppsFlyer
		iap_receipt.metrics_additional_data = additional_metrics;

		iap_receipt.gc_id = UserIDs.get_user_id(UserIDType.GCID);

		m_stored_receipts.Add(iap_receipt);
		// When a send can start now, validate_receipt saves after raising send_count, so a save
		// here is only needed when the receipt has to wait.
		if (!can_send_receipt())
			serialize_receipts_to_disk();
		refresh_active_sending_receipt();
		return iap_receipt;
	}

	private void validate_receipt(IAPReceipt receipt, IAPReceiptValidator.Platforms platform)
	{
		// send_count rises and is saved before the request goes out, so an attempt cut short by a
		// crash is still counted on the next launch.
		receipt.send_count++;	//we use this to tell the server when it's clear to record some analytics event data

		serialize_receipts_to_disk();	//counted an additional time against the credit array, so save progress in case we crash or the app gets terminated
		IAPReceiptValidator iap_validator = new IAPReceiptValidator(receipt, platform);
		iap_validator.on_call_finished_event += on_validation_call_finished_listener;
		iap_validator.send();
	}

	/// <summary>
	/// Good and Bad are final: the receipt leaves both the queue and the file. Any other status,
	/// including the Retry default, keeps it.
	/// </summary>
	private void on_validation_call_finished_listener(GCServerRelay obj)
	{
		IAPReceiptValidator iap_validator = obj as IAPReceiptValidator;
		IAPReceipt receipt = iap_validator.IAPReceipt;
		if (iap_validator.Status == IAPReceiptValidator.ValidationStatus.Good || iap_validator.Status == IAPReceiptValidator.ValidationStatus.Bad) {
			if (iap_validator.Status == IAPReceiptValidator.ValidationStatus.Good)
				invoke_receipt_validated_event(iap_validator.IAPReceipt);
			else
				invoke_receipt_invalidated_event(iap_validator.IAPReceipt);
			int number_removed = m_stored_receipts.RemoveAll(x => { return x.receipt_id == receipt.receipt_id; });
			if (number_removed <= 0) { //this should never happen really
				Dictionary<string, object> metrics_data = new Dictionary<string, object> {
					{
						"Receipt",
						receipt.receipt
					}, {
						"ReceiptID",
						receipt.receipt_id
					}, {
						"SendCount",
						receipt.send_count
					}
				};
				Dictionary<string, string> event_data = new Dictionary<string, string> {
					{
						"AdditionalData",
						metrics_data.to_json()
					}
				};
				Metrics.track_event(new MetricEventData("FailedToFindReceiptForRemoval", "CoreTech", "IAP", event_data));	//this is a bad thing
			} else {
				serialize_receipts_to_disk();	//only serialize changes that the server said were acceptable
			}
			// Clearing this lets the next poll start another send.
			m_active_sending_receipt = null;
		} else {//retry or iap_validator has an invalid status
			// Moving the receipt to the front means the next pick, which takes the last entry,
			// tries the other receipts before this one again.
			int index = m_stored_receipts.FindIndex(x => { return x.receipt_id == receipt.receipt_id; });
			if (index >= 0)
				m_stored_receipts.RemoveAt(index);
			m_stored_receipts.Insert(0, m_active_sending_receipt);

			//we don't serialize receipts here because if something happens between now and reboot, we want to know there was a retry and report it - BADBAD server problems could cause invalid codes to be sent to the users
			m_active_sending_receipt = null;
		}
		// Sent for every outcome, retries included. ReturnCode wins over an additional metric with
		// the same key.
		Dictionary<string, string> received_event_data = new Dictionary<string, string> {
			{
				"ReturnCode",
				iap_validator.DetailedStatus.ToString()
			}
		};
		if (receipt.metrics_additional_data != null) {
			foreach (KeyValuePair<string, string> pair in receipt.metrics_additional_data) {
				if (received_event_data.ContainsKey(pair.Key))
					continue;
				received_event_data.Add(pair.Key, pair.Value);
			}
		}

		Metrics.track_event(new MetricEventData("PurchaseCompleted", "Monetization", "IAP", received_event_data), MetricsLevel.Vital);

		if (iap_validator.Status == IAPReceiptValidator.ValidationStatus.Good) {
			AppsFlyer.track_purchase(receipt.usd_price);
		}
		//Hijack
	else if (iap_validator.Status == IAPReceiptValidator.ValidationStatus.Bad) {
			// A Bad result also tags the user with the detailed status as an A/B test attribute.
			Dictionary<string, object> ab_tests = new Dictionary<string, object> {
				{
					"Cheater",
					iap_validator.DetailedStatus.ToString()
				}
			};
			ABTestManager.Instance.set_user_attributes(ab_tests);
		}
		//End Hijack
	}

	/// <summary>
	/// Raised before the receipt is removed from the queue. A SKU with no matching offer is handled
	/// as an invalid receipt.
	/// </summary>
	private void invoke_receipt_validated_event(IAPReceipt receipt)
	{
		IAPOffer offer = IAPManager.Instance.get_offer_by_offer_id(receipt.sku);
		if (offer == null) {
			Dictionary<string, object> metrics_data = new Dictionary<string, object> {
				{
					"Receipt",
					receipt.receipt
				}, {
					"ReceiptID",
					receipt.receipt_id
				}, {
					"SendCount",
					receipt.send_count
				}
			};
			Dictionary<string, string> event_data = new Dictionary<string, string> {
				{
					"AdditionalData",
					metrics_data.to_json()
				}
			};
			Metrics.track_event(new MetricEventData("FailedToFindOfferForReceipt", "CoreTech", "IAP", event_data));	//this is a bad thing
			invoke_receipt_invalidated_event(receipt);
			return;
		}
		if (on_receipt_validated_event != null)
			on_receipt_validated_event(receipt, offer);
	}

	private void invoke_receipt_invalidated_event(IAPReceipt receipt)
	{
		if (on_receipt_invalidated_event != null)
			on_receipt_invalidated_event(receipt);
	}

	private IEnumerator receipt_queue_poll_coroutine()
	{
		while (true) {
			refresh_active_sending_receipt();
			yield return RECEIPT_QUEUE_POLL_YIELD;
		}
	}

	private void refresh_active_sending_receipt()
	{
		if (!can_send_receipt())
			return;

		// This is the newest queued receipt; retried ones sit at index 0 and come last.
		m_active_sending_receipt = m_stored_receipts.last();
		IAPReceiptValidator.Platforms platform = IAPReceiptValidator.Platforms.None;
		if (Platforms.IsiOS)
			platform = IAPReceiptValidator.Platforms.Apple;
		else if (Platforms.IsAmazon)
			platform = IAPReceiptValidator.Platforms.Amazon;
		else
			platform = IAPReceiptValidator.Platforms.Google;
		validate_receipt(m_active_sending_receipt, platform);
	}

	/// <summary>
	/// Only one receipt is in flight at a time. The validation listener releases it.
	/// </summary>
	private bool can_send_receipt()
	{
		if (!NetworkStateManager.isConnected)
			return false;
		if (m_stored_receipts.Count == 0)
			return false;
		if (m_active_sending_receipt != null)
			return false;
		return true;
	}

}
