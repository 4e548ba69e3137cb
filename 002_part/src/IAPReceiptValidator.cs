using System;
using System.Collections.Generic;
using System.Diagnostics;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Sends one receipt to the validation server with the payload encrypted under a stored key. It
/// reads the encrypted reply into Status and DetailedStatus.
/// </summary>
public class IAPReceiptValidator : GCServerRelay
{

    private const string PRODUCTION_URL = "gcs://core.example/core.php";

    private const string DEV_URL = "gcs://core-dev.example/core.php";

    private const string RECEIPT_KEY = "receipt";

    private const string RECEIPT_ID_KEY = "receipt_id";

    private const string SEND_COUNT_KEY = "send_count";

    private const string BUILD_KEY = "build";

    private const string PLATFORM_KEY = "platform_id";

    private const string PRODUCT_KEY = "product_id";

    private const string ACTION_KEY = "action";

    private const string VENDOR_ID_KEY = "vendor_id";

    private const string ADVERTISER_ID_KEY = "advertiser_id";

    private const string GC_ID_KEY = "gc_id";

    private const string VERIFY_KEY = "verify";

    private const string STATUS_KEY = "status";

    private const string DETAILED_STATUS_KEY = "status_detailed";

    private const string ERROR_STR_KEY = "errorstr";

    private const string SUCCESS_KEY = "success";

    private const string DATA_KEY = "data";

    private const string MESSAGE_ENCRYPTION_SAVE_KEY = "IAPReceiptValidator::MessageEncryptionKey";

    //this is stored raw and not encrypted because the implementation of this object works on top of a value that only works as an int that leaks through encryption
    private const string MESSAGE_ENCRYPTION_RAW_VALUE = "YOUR_ENCODED_MESSAGE_KEY";

    /// <summary>
    /// This equals SimpleEncodedInt's VALUE_SAVE_KEY followed by MESSAGE_ENCRYPTION_SAVE_KEY, which
    /// is the entry load reads for the message key.
    /// </summary>
    private const string MESSAGE_ENCRYPTION_RAW_SAVE_KEY = "EncodedIntValue::IAPReceiptValidator::MessageEncryptionKey";

    /// <summary>
    /// Shared by all instances and created on the first send.
    /// </summary>
    private static Dispatch s_dispatch = null;

    private static SimpleEncodedInt s_encryption_key = new SimpleEncodedInt();

    public IAPReceiptValidator(IAPReceipt receipt, Platforms platform)
    {
        if (receipt == null)
            throw new ArgumentException("receipt was null");
        if (platform == Platforms.None)
            throw new ArgumentException("platform was invalid");
        this.IAPReceipt = receipt;
        this.Platform = platform;

        this.ReturnedReceiptId = string.Empty;
        this.ReturnedSKU = string.Empty;
        // These defaults mean retry, so any early exit in send or process_server_response leaves
        // the receipt queued.
        this.Status = ValidationStatus.Retry;
        this.DetailedStatus = ValidationDetailedStatus.ServerError;
    }

    /// <summary>
    /// Runs once before first use. The raw entry is seeded only when absent, so the load below
    /// always finds a string: the default of 0 is never used, and a value already saved is kept.
    /// </summary>
    static IAPReceiptValidator()
    {
        if (!PlayerPrefs.HasKey(IAPReceiptValidator.MESSAGE_ENCRYPTION_RAW_SAVE_KEY))
            PlayerPrefs.SetString(IAPReceiptValidator.MESSAGE_ENCRYPTION_RAW_SAVE_KEY, IAPReceiptValidator.MESSAGE_ENCRYPTION_RAW_VALUE);
        s_encryption_key.load(IAPReceiptValidator.MESSAGE_ENCRYPTION_SAVE_KEY, 0);
        s_encryption_key.save(IAPReceiptValidator.MESSAGE_ENCRYPTION_SAVE_KEY);
        PlayerPrefs.Save();
    }

    public IAPReceipt IAPReceipt { get; private set; }

    public Platforms Platform { get; private set; }

    public string ReturnedReceiptId { get; private set; }

    public string ReturnedSKU { get; private set; }	//don't trust anything we didn't get from the server, and only use this to compare to stuff the user would have bought already to ensure they didn't send us a BS SKU

    public ValidationStatus Status { get; private set; }

    public ValidationDetailedStatus DetailedStatus { get; private set; }


    /// <summary>
    /// Same re-encode-then-save pattern as the manager's key. The key is the int's decimal text.
    /// </summary>
    private static string EncryptionKey {
        get {
            int EncryptionKey = s_encryption_key.Value;
            s_encryption_key.save(IAPReceiptValidator.MESSAGE_ENCRYPTION_SAVE_KEY);
            return EncryptionKey.ToString();
        }
    }

    /// <summary>
    /// Sent as platform_id by its numeric value. None is rejected by the constructor.
    /// </summary>
    public enum Platforms : int
    {
        None = 0,
        Apple = 1,
        Google = 2,
        Amazon = 3
    }

    /// <summary>
    /// Only Good and Bad end a receipt's processing in IAPReceiptManager.
    /// </summary>
    public enum ValidationStatus : int
    {
        Good = 0,//validated and sent from a valid source -- server told us to authorize payment
        Bad,//unvalidate and or sent from a corrupt, duplicated or unauthorized source -- server told us NOT to authorize payment
        Retry,//validation service is likely in fact some extremely unfinished piece of software - @see toc - we want to retry it to see if it works later
    }

    /// <summary>
    /// The numeric values are the codes the server returns. Enum.Parse accepts either the numbers
    /// or the names.
    /// </summary>
    public enum ValidationDetailedStatus : int
    {
        Validated = 0,	//good state - OS and GC both believe this to be a decently valid receipt
        Invalidated = 42001,//some OS didn't like this, regardless of what google actually did
        ProductMismatch = 42012,//hopefully more a dev thing or icky hacker thing, but they sent in the wrong offer for the right receipt
        ProviderServerUnreachable = 42004,//retry this later - either google or our receipt server was busy - either way don't let the user know anything bad happened except in metrics
        ServerError = 42013,//retry this later - there's an implementation error on our validation server, we don't know for sure what the OSs think right now, but we'll check later
        ValidationDisabled = 42009,//retry this later - the server was shutting down or needs an admin to turn it on
        UseCountExceeded = 42000//just in case the hacker makes it through the combination of our obfuscated encryption, the setting of the key in a PlayerPrefs and the fact that they would have to recompile Fort Defense (very acedemic at this point) to create a file they are otherwise not allowed to create.
    }

    /// <summary>
    /// Both early exits report with the constructor's Retry defaults.
    /// </summary>
    public override void send()
    {
        Dispatch dispatch = get_dispatch();
        if (dispatch == null) {
            invoke_on_call_finished_event();//already set good state in the constructor to not deliver inventory
            return;
        }
        if (!IAPReceipt.validate()) {
            invoke_on_call_finished_event();//not adding analytics here because the db logic producing IAPReceipt is responsible for that - an invalid receipt here is likely caused by a stale client data save
            return;
        }

        // Receipt details reach the server only inside the encrypted verify field. The outer
        // parameters are sent plain.
        Dictionary<string, object> message_data = new Dictionary<string, object>();
        message_data[IAPReceiptValidator.RECEIPT_KEY] = this.IAPReceipt.receipt;
        message_data[IAPReceiptValidator.RECEIPT_ID_KEY] = this.IAPReceipt.receipt_id;
        message_data[IAPReceiptValidator.SEND_COUNT_KEY] = this.IAPReceipt.send_count;
        message_data[IAPReceiptValidator.BUILD_KEY] = AppInfo.Instance.Version;
        message_data[IAPReceiptValidator.PLATFORM_KEY] = (int)this.Platform;
        message_data[IAPReceiptValidator.PRODUCT_KEY] = this.IAPReceipt.sku;
        string json = message_data.to_json();

        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters[IAPReceiptValidator.ACTION_KEY] = "iap/validate_receipt";
        parameters[IAPReceiptValidator.VENDOR_ID_KEY] = DeviceUtilities.get_vendor_id();
        parameters[IAPReceiptValidator.ADVERTISER_ID_KEY] = DeviceUtilities.AdvertiserID;
        parameters[IAPReceiptValidator.GC_ID_KEY] = this.IAPReceipt.gc_id;
        parameters[IAPReceiptValidator.VERIFY_KEY] = CryptoUtilities.gc_rc4_encrypt(EncryptionKey, json);
        this.set_dispatch_controls(dispatch);
        dispatch.send(parameters, this.process_server_response);
    }

    private Dispatch get_dispatch()
    {
        // Debug builds use the dev server. The choice is fixed once the dispatch is cached.
        if (IAPReceiptValidator.s_dispatch == null)
            IAPReceiptValidator.s_dispatch = Dispatch.connect(UnityEngine.Debug.isDebugBuild ? DEV_URL : PRODUCTION_URL, string.Empty);
        return s_dispatch;
    }

    /// <summary>
    /// Each missing or malformed field ends the call early. Status is assigned before the receipt
    /// id and SKU checks, so a reply lacking those still carries the server's status.
    /// </summary>
    protected override void process_server_response(Dictionary<string, object> response_data)
    {
        if (response_data.ContainsKey(IAPReceiptValidator.ERROR_STR_KEY)) {
            invoke_on_call_finished_event();
            return;
        }
        if (!(bool)response_data[IAPReceiptValidator.SUCCESS_KEY]) {
            invoke_on_call_finished_event();
            return;
        }
        Dictionary<string, object> data = response_data[IAPReceiptValidator.DATA_KEY] as Dictionary<string, object>;
        object dict_obj;
        if (!data.TryGetValue(IAPReceiptValidator.VERIFY_KEY, out dict_obj)) {
            invoke_on_call_finished_event();
            return;
        }
        string encrypted_json = dict_obj as string;
        if (encrypted_json == null) {
            invoke_on_call_finished_event();
            return;
        }
        // Decrypted with the same key used for the request.
        string decrypted_json = CryptoUtilities.gc_rc4_decrypt(EncryptionKey, encrypted_json);
        Dictionary<string, object> decrypted_data = MiniJsonExtensions.dictionary_from_json(decrypted_json);
        if (decrypted_data == null) {
            invoke_on_call_finished_event();
            return;
        }
        if (!decrypted_data.TryGetValue(IAPReceiptValidator.STATUS_KEY, out dict_obj)) {
            invoke_on_call_finished_event();
            return;
        }
        try {
            // Enum.Parse accepts "Bad" or "1". An undefined number such as "7" parses without
            // error to a value that is neither Good nor Bad, and the manager then treats it as a
            // retry.
            Status = (ValidationStatus)Enum.Parse(typeof(ValidationStatus), dict_obj.ToString());
        }
        catch (Exception e) {
            Status = ValidationStatus.Retry;
        }
        if (!decrypted_data.TryGetValue(IAPReceiptValidator.DETAILED_STATUS_KEY, out dict_obj)) {
            invoke_on_call_finished_event();
            return;
        }
        // Unparseable detail falls back to ServerError.
        try {
            DetailedStatus = (ValidationDetailedStatus)Enum.Parse(typeof(ValidationDetailedStatus), dict_obj.ToString());
        }
        catch (Exception e) {
            DetailedStatus = ValidationDetailedStatus.ServerError;
        }
        if (!decrypted_data.TryGetValue(IAPReceiptValidator.RECEIPT_ID_KEY, out dict_obj)) {
            invoke_on_call_finished_event();
            return;
        }
        string receipt_id = dict_obj as string;
        if (string.IsNullOrEmpty(receipt_id)) {
            invoke_on_call_finished_event();
            return;
        }
        this.ReturnedReceiptId = receipt_id;
        if (!decrypted_data.TryGetValue(IAPReceiptValidator.PRODUCT_KEY, out dict_obj)) {
            invoke_on_call_finished_event();
            return;
        }
        string sku = dict_obj as string;
        if (string.IsNullOrEmpty(sku)) {
            invoke_on_call_finished_event();
            return;
        }
        this.ReturnedSKU = sku;

        invoke_on_call_finished_event();
    }

    private void set_dispatch_controls(Dispatch dispatch)
    {
        dispatch.set_control("GCServerCallSystemVersion", 2);
    }

    public override string ToString()
    {
        return string.Format("[IAPReceiptValidator: IAPReceipt={0}, Platform={1}, ReturnedReceiptId={2}, ReturnedSKU={3}, Status={4}, DetailedStatus={5}]", IAPReceipt, Platform, ReturnedReceiptId, ReturnedSKU, Status, DetailedStatus);
    }
}
