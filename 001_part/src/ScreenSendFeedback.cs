/*
 * Collects a player's feedback message, validates it, and emails it through SMTP together with a
 * device and game report and three attached files. on_show_start writes the game save and two
 * AB-variable JSON files to disk. A send click then starts send_coroutine, which builds the
 * MailMessage, calls SmtpClient.SendAsync and polls the static s_is_sending flag each frame until
 * callback clears it. Static failure counts and the s_clear_fields flag outlive the screen, so
 * they gate IsAvailable and decide whether the inputs are wiped on the next show. on_dismiss_start
 * deletes the temporary JSON files once the mail and its attachments are disposed.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Net;
using System.Net.Mail;
using System.Net.Mime;
using System.Net.Security;
using System.Net.NetworkInformation;
using System.Security.Cryptography.X509Certificates;
using System.Collections.Generic;
using System.ComponentModel;

using UnityEngine;

public class ScreenSendFeedback : ScreenBase
{
    #region Constants

    /// <summary>
    /// Used both as the editor recipient and as the subject text that on_developer_click writes so
    /// the routing check in send_coroutine picks it up as the recipient.
    /// </summary>
    private const string EDITOR_EMAIL       = "editor@feedback.example";
    private const string DEVELOPER_EMAIL    = "editor@feedback.example, testers@feedback.example";

    /// <summary>
    /// Placeholder values compared case-insensitively against the trimmed inputs; matching one
    /// counts as if the field were left empty.
    /// </summary>
    private const string GENERIC_BODY       = "<empty>";
    private const string GENERIC_EMAIL      = "user@mail.com";

    private const string FILE_NAME_GAME_SAVE    = "TycoonShare";
    private const string FILE_NAME_ABV          = "TycoonABV.json";
    private const string FILE_NAME_ABV_CACHED   = "TycoonABV.Cached.json";

    /// <summary>
    /// SaveSystem key under which NumEmailSent is persisted, so the count survives restarts, unlike
    /// the static fields below.
    /// </summary>
    private const string NUM_EMAIL_SENT         = "ScreenSendFeedback::NumEmailSent";

    private const string SEPARATOR              = "\n\n--------------------\n\n";

    #endregion


    #region Static Properties

    /// <summary>
    /// Starts true so the first show wipes the inputs; on_send_click sets it false and only a
    /// successful callback sets it back, so text typed before a failed send is still there on the
    /// next show.
    /// </summary>
    private static bool s_clear_fields = true;

    /// <summary>
    /// True only when every SMTP setting from ABVariables is non-empty, the port is positive, and
    /// fewer sends have failed in this session than FEEDBACK_FAIL_LIMIT; ScreenSettings opens its
    /// mail URL instead when this is false.
    /// </summary>
    public static bool IsAvailable
    {
        get
        {
            return (!string.IsNullOrEmpty(ABVariables.FEEDBACK_RECIPIENT_EMAIL.Value)
                    && !string.IsNullOrEmpty(ABVariables.FEEDBACK_SENDER_EMAIL.Value)
                    && !string.IsNullOrEmpty(ABVariables.FEEDBACK_SENDER_HOST.Value)
                    && !string.IsNullOrEmpty(ABVariables.FEEDBACK_SENDER_PASSWORD.Value)
                    && !string.IsNullOrEmpty(ABVariables.FEEDBACK_SENDER_USER_NAME.Value)
                    && ABVariables.FEEDBACK_SENDER_PORT.Value > 0
                    && ScreenSendFeedback.s_fail_count < ABVariables.FEEDBACK_FAIL_LIMIT.Value);
        }
    }

    public static int NumEmailSent
    {
        get { return SaveSystem.get_int(NUM_EMAIL_SENT, 0); }
        private set { SaveSystem.set_int(NUM_EMAIL_SENT, value); }
    }

    #endregion


    #region Private Static Variables

    /// <summary>
    /// Counts failures in building or sending; callback resets it to zero on success, and
    /// send_coroutine reads it to choose the success or error label.
    /// </summary>
    private static int      s_fail_count;
    /// <summary>
    /// Shared between send_coroutine, which waits while it is true, and callback, which may run off
    /// the main thread and clears it when SendAsync completes.
    /// </summary>
    private static bool     s_is_sending;
    private static string   s_error_string;

    #endregion


    #region Inspector Varaibles

    [SerializeField] private GameObject m_display_message;
    [SerializeField] private GameObject m_display_sending;
    [SerializeField] private GameObject m_display_spinner;

    [SerializeField] private UIButton   m_button_developer;

    [SerializeField] private UIInput    m_input_body;
    [SerializeField] private UIInput    m_input_email;
    [SerializeField] private UIInput    m_input_subject;

    [SerializeField] private UILabel    m_label_sending;

    #endregion


    #region File Paths

    private string m_file_path_abv;
    private string m_file_path_abv_cached;

    #endregion


    #region Methods

    #region On Clicks

    /// <summary>
    /// Fills in a default body and sender address when those are empty, placeholder or malformed,
    /// so the validation in on_send_click cannot reject a developer test mail.
    /// </summary>
    public void on_developer_click()
    {
        m_input_body.value = m_input_body.value.Trim();
        if (string.IsNullOrEmpty(m_input_body.value) || m_input_body.value.ToLower() == ScreenSendFeedback.GENERIC_BODY)
            m_input_body.value = "Developer Mail";

        m_input_email.value = m_input_email.value.Trim().Replace(" ", string.Empty).Replace("\n", string.Empty);
        if (string.IsNullOrEmpty(m_input_email.value) || m_input_email.value.ToLower() == ScreenSendFeedback.GENERIC_EMAIL
                                                      || !m_input_email.value.Contains("@") || !m_input_email.value.Contains("."))
            m_input_email.value = "developer@feedback.example";

        m_input_subject.value = ScreenSendFeedback.EDITOR_EMAIL;
        on_send_click();
    }

    /// <summary>
    /// Cleared before validation, so even a rejected attempt keeps the typed fields for the next
    /// show.
    /// </summary>
    public void on_send_click()
    {
        s_clear_fields = false;

        // In the editor the checks below are skipped and the mail is sent with whatever the fields
        // hold.
        if (Application.isEditor)
        {
            StartCoroutine(send_coroutine());
            return;
        }

        // Body must not be empty.
        m_input_body.value = m_input_body.value.Trim();
        if (string.IsNullOrEmpty(m_input_body.value) || m_input_body.value.ToLower() == ScreenSendFeedback.GENERIC_BODY)
        {
            PopupManager.show<PopupGenericMessage>(new object[] { Localization.Get("TITLE_ERROR"), Localization.Get("ERROR_INVALID_FEEDBACK_BODY") });
            return;
        }

        // Subject must not be empty and have a single line.
        m_input_subject.value = m_input_subject.value.Trim().Replace("\n", string.Empty);
        if (string.IsNullOrEmpty(m_input_subject.value))
        {
            PopupManager.show<PopupGenericMessage>(new object[] { Localization.Get("TITLE_ERROR"), Localization.Get("ERROR_INVALID_FEEDBACK_SUBJECT") });
            return;
        }

        // Email must not be empty, must have a single line, and must contain @ and dot characters.
        m_input_email.value = m_input_email.value.Trim().Replace(" ", string.Empty).Replace("\n", string.Empty);
        if (string.IsNullOrEmpty(m_input_email.value) || m_input_email.value.ToLower() == GENERIC_EMAIL
                                                      || !m_input_email.value.Contains("@") || !m_input_email.value.Contains("."))
        {
            PopupManager.show<PopupGenericMessage>(new object[] { Localization.Get("TITLE_ERROR"), Localization.Get("ERROR_INVALID_FEEDBACK_EMAIL") });
            return;
        }

        StartCoroutine(send_coroutine());
    }

    #endregion On Clicks


    #region On Show / Dismiss

    /// <summary>
    /// Runs before any send, so the files attached by send_coroutine exist on disk by the time the
    /// player can press send.
    /// </summary>
    protected override void on_show_start()
    {
        base.on_show_start();

        // Initialize file paths.
        string save_directory = SaveStateExporter.get_save_file_directory();
        m_file_path_abv = save_directory + "/" + ScreenSendFeedback.FILE_NAME_ABV;
        m_file_path_abv_cached = save_directory + "/" + ScreenSendFeedback.FILE_NAME_ABV_CACHED;

        // Save game by saving memory to file.
        SaveSystem.save_game_state(ScreenSendFeedback.FILE_NAME_GAME_SAVE);

        // Save AB Variables.
        this.save_ab_variables(m_file_path_abv, ABTestManager.VariableValueType.Local);
        // Two snapshots of the same variables: one with Local values, one with CodeDefault values.
        this.save_ab_variables(m_file_path_abv_cached, ABTestManager.VariableValueType.CodeDefault);

        // Show / hide certain display items.
        NGUITools.SetActive(m_button_developer, DebugManager.IsDeveloperDevice);
        NGUITools.SetActive(m_display_message, true);
        NGUITools.SetActive(m_display_sending, false);
        NGUITools.SetActive(m_display_spinner, false);

        if (ScreenSendFeedback.s_clear_fields)
        {
            m_input_subject.value = string.Empty;
            m_input_email.value = string.Empty;
            m_input_body.value = string.Empty;
        }
    }

    /// <summary>
    /// Runs after send_coroutine has disposed the mail, which releases the file handles the
    /// attachments hold; deletion errors are swallowed so dismissal always completes.
    /// </summary>
    protected override void on_dismiss_start()
    {
        base.on_dismiss_start();

        // Fetch any new cloud patches while the spinner is going.
        CloudPatchHandler.fetch_new_cloud_data();

        // Delete temporary data files.
        try { if (File.Exists(m_file_path_abv)) File.Delete(m_file_path_abv); }
        catch (Exception) { }

        try { if (File.Exists(m_file_path_abv_cached)) File.Delete(m_file_path_abv_cached); }
        catch (Exception) { }
    }

    #endregion On Show / Dismiss


    #region Helper Methods

    /// <summary>
    /// Builds a one-field-per-line report of build, identifier, cloud and hardware values; the
    /// final Trim drops the trailing newline left by the last AppendLine.
    /// </summary>
    private string fetch_system_info()
    {
        StringBuilder sb = new StringBuilder(1024);
        sb.AppendLine("Version: " + StringDefinitions.build_version_number());
        sb.AppendLine("Advertiser ID: " + Main.AdvertiserID);
        sb.AppendLine("Vendor ID: " + DeviceUtilities.vendor_id);

        // Cloud Data
        sb.AppendLine("Cloud ID (Last Posted): " + CloudSaveHandler.LastPostedCloudId);
        sb.AppendLine("Cloud ID (Primary): " + CloudSaveHandler.PrimaryId);
        sb.AppendLine("Cloud Patch ID: " + CloudPatchHandler.CloudPatchID);

        // SystemInfo
        sb.AppendLine("Device Model: " + SystemInfo.deviceModel);
        sb.AppendLine("Device Name: " + SystemInfo.deviceName);
        sb.AppendLine("Device Type: " + SystemInfo.deviceType);
        sb.AppendLine("Device Unique Identifier: " + DeviceUtilities.system_info_device_unique_identifier);
        sb.AppendLine("Graphics Device ID: " + SystemInfo.graphicsDeviceID);
        sb.AppendLine("Graphics Device Name: " + SystemInfo.graphicsDeviceName);
        sb.AppendLine("Graphics Device Type: " + SystemInfo.graphicsDeviceType);
        sb.AppendLine("Graphics Device Vendor: " + SystemInfo.graphicsDeviceVendor);
        sb.AppendLine("Graphics Memory Size: " + SystemInfo.graphicsMemorySize);
        sb.AppendLine("Graphics Multi Threaded: " + SystemInfo.graphicsMultiThreaded);
        sb.AppendLine("Graphics Shader Level: " + SystemInfo.graphicsShaderLevel);
        sb.AppendLine("Max Texture Size: " + SystemInfo.maxTextureSize);
        sb.AppendLine("Operating System: " + SystemInfo.operatingSystem);
        sb.AppendLine("Processor Count: " + SystemInfo.processorCount);
        sb.AppendLine("Processor Frequency: " + SystemInfo.processorFrequency);
        sb.AppendLine("Processor Type: " + SystemInfo.processorType);
        sb.AppendLine("Supports Accelerometer: " + SystemInfo.supportsAccelerometer);
        sb.AppendLine("System Memory Size: " + SystemInfo.systemMemorySize);
        sb.AppendLine("Data Path: " + Application.dataPath);

        string result = sb.ToString().Trim();
        return result;
    }

    /// <summary>
    /// Null or empty entries are skipped, so with no history the result is just the header line.
    /// </summary>
    private string fetch_currency_premium_history()
    {
        StringBuilder sb = new StringBuilder(1024);
        sb.AppendLine("Currency Premium History:");

        string[] currency_premium_history = PlayerResourceManager.fetch_currency_premium_history();
        foreach (string c in currency_premium_history)
        {
            if (!string.IsNullOrEmpty(c))
            {
                sb.AppendLine(c);
            }
        }

        string result = sb.ToString().Trim();
        return result;
    }

    private string fetch_product_history()
    {
        StringBuilder sb = new StringBuilder(1024);
        sb.AppendLine("Product Purchase History:");
        
        string[] product_history = ProductManager.PurchaseHistoryReceipts;
        foreach (string c in product_history)
        {
            if (!string.IsNullOrEmpty(c))
            {
                sb.AppendLine(c);
            }
        }

        string result = sb.ToString().Trim();
        return result;
    }

    /// <summary>
    /// Lays out the body as the player's text, the email line, system info, game info, currency
    /// history and product history, each pair joined by SEPARATOR, then trims the whole string.
    /// </summary>
    private string fetch_body_text()
    {
        StringBuilder sb = new StringBuilder(8192);
        sb.Append(m_input_body.value.Trim());
        sb.Append(ScreenSendFeedback.SEPARATOR);

        sb.Append("Email: " + m_input_email.value.Trim());
        sb.Append(ScreenSendFeedback.SEPARATOR);

        sb.Append(fetch_system_info());
        sb.Append(ScreenSendFeedback.SEPARATOR);

        sb.Append(GameMetrics.fetch_game_info());
        sb.Append(ScreenSendFeedback.SEPARATOR);

        sb.Append(fetch_currency_premium_history());
        sb.Append(ScreenSendFeedback.SEPARATOR);

        sb.Append(fetch_product_history());

        string result = sb.ToString().Trim();
        return result;
    }

    /// <summary>
    /// Writes only the first element returned; when the list is empty, the formatted text is empty
    /// or the write fails, no file is written, and the later add_file for this path then fails.
    /// </summary>
    private void save_ab_variables(string file_path, ABTestManager.VariableValueType value_type)
    {
        // int.MaxValue is passed through as the first argument unchanged.
        var variables = ABTestManager.get_all_variables_as_json(int.MaxValue, value_type);
        if (variables.Count == 0)
            return;

        string formatted_json = JSONFormatter.format(variables[0], "    ");
        if (string.IsNullOrEmpty(formatted_json))
            return;

        try { File.WriteAllText(file_path, formatted_json); }
        catch (Exception) { }
    }

    /// <summary>
    /// The Attachment constructor opens the file, so a missing path throws here; the caller's catch
    /// counts that as a failure and skips any attachments after it.
    /// </summary>
    private void add_file(string file_name, MailMessage mail)
    {
        Attachment attachment = new Attachment(file_name, "application/octet-stream");
        ContentDisposition disposition = attachment.ContentDisposition;
        disposition.CreationDate = File.GetCreationTime(file_name);
        disposition.ModificationDate = File.GetLastWriteTime(file_name);
        disposition.ReadDate = File.GetLastAccessTime(file_name);
        mail.Attachments.Add(attachment);
    }

    /// <summary>
    /// Disables input and shows the sending view before any work, so the player cannot resend while
    /// this runs.
    /// </summary>
    private IEnumerator send_coroutine()
    {
        disable_input(this);
        NGUITools.SetActive(m_display_message, false);
        NGUITools.SetActive(m_display_sending, true);
        NGUITools.SetActive(m_display_spinner, true);
        UIHelper.set_loc(m_label_sending, "DESCRIPTION_SEND_FEEDBACK_INFO");

        // Yields one frame so the spinner and label render before the body and attachments are
        // built on the main thread.
        yield return null;

        MailMessage mail = new MailMessage();
        s_is_sending = true;

        string id = m_input_email.value.Trim();
        int index_of_amp = id.IndexOf('@');
        if (index_of_amp > 0)
            id = id.Substring(0, index_of_amp);
        id = id.ToUpper();

        string subject = m_input_subject.value.Trim();
        string email = ABVariables.FEEDBACK_RECIPIENT_EMAIL.Value;

        // A subject with no spaces or commas, holding a single address that ends in the feedback
        // domain, is taken as the recipient address, which is how on_developer_click routes mail
        // to EDITOR_EMAIL; otherwise editor and debug builds go to internal addresses.
        if (!subject.Contains(" ") && !subject.Contains(",") && subject.IndexOf('@') == subject.LastIndexOf('@')
            && subject.ToLower().EndsWith("@feedback.example"))
            email = subject;
        else if (Application.isEditor)
            email = EDITOR_EMAIL;
        else if (DebugManager.IsDebugBuild)
            email = DEVELOPER_EMAIL;

        // A failure here only bumps the fail count; the send step below still runs with whatever
        // parts of the mail were set.
        try
        {
            mail.From = new MailAddress(ABVariables.FEEDBACK_SENDER_EMAIL.Value);
            mail.To.Add(email);
            mail.Subject = string.Format("T2R::{0} || {1}", id, subject);
            mail.Body = fetch_body_text();

            add_file(SaveStateExporter.get_save_file_path(FILE_NAME_GAME_SAVE, "sav"), mail);
            add_file(m_file_path_abv, mail);
            add_file(m_file_path_abv_cached, mail);
        }
        catch (Exception)
        {
            ScreenSendFeedback.s_fail_count++;
        }

        // Yields another frame between building the mail and opening the connection.
        yield return null;

        try
        {
            SmtpClient smtp_client = new SmtpClient();
            smtp_client.DeliveryMethod = SmtpDeliveryMethod.Network;
            smtp_client.Host = ABVariables.FEEDBACK_SENDER_HOST.Value;
            smtp_client.Port = ABVariables.FEEDBACK_SENDER_PORT.Value;
            smtp_client.Credentials = new NetworkCredential(ABVariables.FEEDBACK_SENDER_USER_NAME.Value, ABVariables.FEEDBACK_SENDER_PASSWORD.Value);
            smtp_client.EnableSsl = true;
            smtp_client.SendCompleted += callback;

            // Replaces the process-wide ServicePointManager callback, so this rule applies to
            // every later TLS connection in the app: a certificate is accepted only when there are
            // no policy errors.
            ServicePointManager.ServerCertificateValidationCallback = (s, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;

            string userToken = "send_message";
            // Returns at once; completion is reported through callback with userToken as
            // e.UserState.
            smtp_client.SendAsync(mail, userToken);
        }
        catch (Exception)
        {
            ScreenSendFeedback.s_fail_count++;
            ScreenSendFeedback.s_is_sending = false;
        }

        // Polls once per frame until callback or the catch above clears the flag.
        while (s_is_sending)
        {
            yield return null;
        }

        NGUITools.SetActive(m_display_spinner, false);
        // Because a successful callback resets the count to zero, earlier failures in this session
        // do not turn a successful send into the error label.
        UIHelper.set_loc(m_label_sending, ScreenSendFeedback.s_fail_count == 0 ? "DESCRIPTION_SEND_FEEDBACK_SUCCESS" : "DESCRIPTION_SEND_FEEDBACK_ERROR");
        yield return GameHelper.WAIT_FOR_SECONDS_02;

        // Disposed only after the send has finished, since releasing the attachment streams
        // earlier would cut off the upload; this also frees the files that on_dismiss_start
        // deletes.
        mail.Attachments.Dispose();
        mail.Dispose();
        mail = null;
        // Incremented after every attempt that reaches this point, whether it succeeded or failed.
        ScreenSendFeedback.NumEmailSent++;
        dismiss();
    }

    /// <summary>
    /// SmtpClient completion handler: an error or cancellation records a message and counts a
    /// failure; success resets the count and lets the next show wipe the inputs.
    /// </summary>
    private void callback(object sender, AsyncCompletedEventArgs e)
    {
        string userToken = (string)e.UserState;

        if (e.Error != null)
        {
            ScreenSendFeedback.s_error_string = string.Format("ScreenSendFeedback: {0}] {1}", userToken, e.Error.ToString());
            ScreenSendFeedback.s_fail_count++;
        }
        else if (e.Cancelled)
        {
            ScreenSendFeedback.s_error_string = string.Format("ScreenSendFeedback: [{0}] Send canceled", userToken);
            ScreenSendFeedback.s_fail_count++;
        }
        else
        {
            ScreenSendFeedback.s_fail_count = 0;
            ScreenSendFeedback.s_clear_fields = true;
        }

        ScreenSendFeedback.s_is_sending = false;
    }

    #endregion Helper Methods

    #endregion Methods
}
