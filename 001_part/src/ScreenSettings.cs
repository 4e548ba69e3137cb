/*
 * Drives the settings screen: toggle buttons flip global settings for music, SFX, notifications,
 * number format and vibration, then refresh_buttons makes the tweens and cloud buttons match the
 * current state. Cloud load and save first need a connection and a Facebook login, then hand off
 * to a popup after dismissing. Feedback opens ScreenSendFeedback when its SMTP settings allow, or
 * else opens a mail URL. Languages are kept as a map from fixed language keys to localized labels,
 * rebuilt on Awake and on each relocalization, and the language popup is matched back to a key
 * through that map.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class ScreenSettings : ScreenBase
{
#region Properties

    /// <summary>
    /// Static events, so subscribers hear clicks from any instance without holding a reference to
    /// the screen.
    /// </summary>
    public static event Action on_feedback_click_event;
    public static event Action on_number_format_click_event;

#endregion Properties

#region Inspector Variables

    [SerializeField] private Transform  m_widget_anchor_cloud_load;
    [SerializeField] private Transform  m_widget_anchor_cloud_save;
    [SerializeField] private UIButton   m_button_cloud_load;
    [SerializeField] private UIButton   m_button_cloud_save;
    [SerializeField] private UIButton   m_button_restore;
    [SerializeField] private UIGrid     m_grid_buttons;
    [SerializeField] private UILabel    m_label_version_number;
    [SerializeField] private UILabel    m_label_language;
    [SerializeField] private UIPopupList    m_popup_list_language;
    [SerializeField] private UITweener[]    m_tweens_music;
    [SerializeField] private UITweener[]    m_tweens_notifications;
    [SerializeField] private UITweener[]    m_tweens_number_format;
    [SerializeField] private UITweener[]    m_tweens_sfx;
    [SerializeField] private UITweener[]    m_tweens_vibration;
    /// <summary>
    /// Opened with UIManager.open_url when ScreenSendFeedback.IsAvailable is false.
    /// </summary>
    [SerializeField] private string m_feedback_email;
    [SerializeField] private string m_privacy_url;
    [SerializeField] private string m_terms_of_service_url;
    [SerializeField] private string m_tips_hints_url;

#endregion Inspector Variables

    /// <summary>
    /// Maps language keys used by UIManager.Language to the localized labels shown in the popup;
    /// built by build_languages.
    /// </summary>
    private Dictionary<string, string> m_languages;

#region Methods

#region On Clicks

    /// <summary>
    /// Checks run in order: connectivity, then Facebook login, then CanFetchData, which returns
    /// silently without any popup when it fails.
    /// </summary>
    public void on_cloud_load_click()
    {
        if (!NetworkStateManager.isConnected)
        {
            PopupManager.show<PopupNoInternet>(new object[] { UIShowSource.ScreenSettingsButtonCloudLoad });
            return;
        }

        if (!GCFacebookManager.Instance.IsLoggedIn)
        {
            PopupManager.show<PopupFacebookInfoCloudSave>(new object[] { UIShowSource.ScreenSettingsButtonCloudLoad });
            return;
        }

        if (!CloudSaveHandler.CanFetchData)
            return;

        dismiss();
        PopupManager.show<PopupCloudSaveRestore>(new object[] { UIShowSource.ScreenSettingsButtonCloudLoad });
    }

    /// <summary>
    /// The tournament message is shown only when the player is enrolled and the cloud data belongs
    /// to another tournament; every other case shows the app-update message.
    /// </summary>
    public void on_cloud_load_unavailable_click()
    {
        string description = string.Empty;
        if (TournamentManager.IsEnrolled && CloudSaveHandler.CloudDataTournamentID != TournamentManager.TournamentID)
        {
            description = Localization.Get("DESCRIPTION_TOURNAMENT_CLOUD_LOAD_RESTRICTED");
        }
        else
        {
            description = Localization.Get("DESCRIPTION_APP_UPDATE_REQUIRED");
        }

        show_widget_unavailable_info(m_widget_anchor_cloud_load, description);
    }

    /// <summary>
    /// Same gating as cloud load but without the CanFetchData check.
    /// </summary>
    public void on_cloud_save_click()
    {
        if (!NetworkStateManager.isConnected)
        {
            PopupManager.show<PopupNoInternet>(new object[] { UIShowSource.ScreenSettingsButtonCloudSave });
            return;
        }

        if (!GCFacebookManager.Instance.IsLoggedIn)
        {
            PopupManager.show<PopupFacebookInfoCloudSave>(new object[] { UIShowSource.ScreenSettingsButtonCloudSave });
            return;
        }


        dismiss();
        PopupManager.show<PopupCloudSaveConfirmation>(new object[] { UIShowSource.ScreenSettingsButtonCloudSave });
    }

    public void on_cloud_save_unavailable_click()
    {
        show_widget_unavailable_info(m_widget_anchor_cloud_save, Localization.Get("DESCRIPTION_APP_UPDATE_REQUIRED"));
    }

    /// <summary>
    /// A logged-in player sees account info; otherwise the screen closes before starting the
    /// connect flow.
    /// </summary>
    public void on_facebook_click()
    {
        if (GCFacebookManager.Instance.IsLoggedIn)
        {
            PopupManager.show<PopupFacebookInfo>(new object[] { UIShowSource.ScreenSettingsButtonFacebook });
        }
        else
        {
            dismiss();
            on_facebook_connect_click();
        }
    }

    public void on_music_click()
    {
        SoundManager.MuteMusic = !SoundManager.MuteMusic;
        refresh_buttons();
    }

    public void on_sfx_click()
    {
        SoundManager.MuteSFX = !SoundManager.MuteSFX;
        refresh_buttons();
    }

    public void on_notifications_click()
    {
        Main.NotificationsOn = !Main.NotificationsOn;
        refresh_buttons();
    }

    /// <summary>
    /// Any value other than Scientific, not only Default, switches to Scientific; the event fires
    /// after the buttons are refreshed, so listeners see the new format.
    /// </summary>
    public void on_number_format_click()
    {
        UIManager.NumberFormat = (UIManager.NumberFormat == NumberFormat.Scientific
                                  ? NumberFormat.Default
                                  : NumberFormat.Scientific);
        refresh_buttons();

        if (on_number_format_click_event != null)
            on_number_format_click_event();
    }

    public void on_vibration_click()
    {
        Main.VibrationOn = !Main.VibrationOn;
        refresh_buttons();
    }

    /// <summary>
    /// Offline, neither the feedback screen nor the event fires; online, the event fires on both
    /// the screen path and the URL fallback.
    /// </summary>
    public void on_feedback_click()
    {
        if (!NetworkStateManager.isConnected)
        {
            PopupManager.show<PopupNoInternet>(new object[] { UIShowSource.ScreenSettingsButtonFeedback });
            return;
        }

        if (ScreenSendFeedback.IsAvailable)
            ScreenManager.show<ScreenSendFeedback>(new object[] { UIShowSource.ScreenSettingsButtonFeedback });
        else
            UIManager.open_url(m_feedback_email);

        if (on_feedback_click_event != null)
            on_feedback_click_event();
    }

    public void on_privacy_click()
    {
        UIManager.open_url(m_privacy_url);
    }

    /// <summary>
    /// Finds the key whose label equals the popup value; if no label matches, the language stays as
    /// it was, but the version label is still set.
    /// </summary>
    public void on_language_change()
    {
        foreach (KeyValuePair<string, string> pair in m_languages)
        {
            if (m_popup_list_language.value == pair.Value)
            {
                UIManager.Language = pair.Key;
                refresh_language();
                break;
            }
        }

        UIHelper.set_value(m_label_version_number, StringDefinitions.build_version_number());
    }

    /// <summary>
    /// Whichever of the two events fires removes both handlers, so each click registers a single
    /// restore outcome.
    /// </summary>
    public void on_restore_click()
    {
        IAPHelper.OnRestoreTransactionsFailedEvent      += on_store_kit_restore_transactions_failed_listener;
        IAPHelper.OnRestoreTransactionsFinishedEvent    += on_store_kit_restore_transactions_finished_listener;
        IAPHelper.restore_transactions();
    }

    public void on_terms_of_service_click()
    {
        UIManager.open_url(m_terms_of_service_url);
    }

    public void on_tips_hints_click()
    {
        UIManager.open_url(m_tips_hints_url);
    }

    public void on_quit_click()
    {
        dismiss();
        PopupManager.show<PopupQuitGame>(new object[] { UIShowSource.ScreenSettingsButtonQuit });
    }

#endregion On Clicks

#region On Show / Dismiss

    protected override void on_show_start()
    {
        base.on_show_start();

        refresh_buttons();
        refresh_language();
        UIHelper.set_value(m_label_version_number, StringDefinitions.build_version_number());
    }

    /// <summary>
    /// Checks the persisted count of feedback mails, so the fetch runs on every dismissal once any
    /// feedback has ever been sent from this device.
    /// </summary>
    protected override void on_dismiss_start()
    {
        base.on_dismiss_start();

        // Fetch any new cloud patches.
        if (ScreenSendFeedback.NumEmailSent > 0)
            CloudPatchHandler.fetch_new_cloud_data();
    }

#endregion On Show / Dismiss

    protected override void add_listeners()
    {
        base.add_listeners();
        GCCloudSaveManager.OnSaveStateLoadSuccessEvent += on_save_state_load_success_listener;
    }

    /// <summary>
    /// Applied on every toggle and on show, so the tween states always follow the current global
    /// settings rather than tracking the clicks themselves.
    /// </summary>
    private void refresh_buttons()
    {
        UIHelper.play(m_tweens_music, SoundManager.MuteMusic, false);
        UIHelper.play(m_tweens_sfx, SoundManager.MuteSFX, false);
        UIHelper.play(m_tweens_notifications, !Main.NotificationsOn, false);
        UIHelper.play(m_tweens_number_format, UIManager.NumberFormat == NumberFormat.Default, false);
        UIHelper.play(m_tweens_vibration, !Main.VibrationOn, false);

        // The restore button exists only on iOS; Reposition then closes the gap in the grid when
        // it is hidden.
        NGUITools.SetActive(m_button_restore, Platforms.IsiOS);

        m_grid_buttons.Reposition();

        // Both cloud buttons first depend on the app version; cloud load is then also switched off
        // during an active tournament the player is enrolled in, or, outside that case, while a
        // tournament reward is unclaimed.
        m_button_cloud_save.IsAvailable = CloudSaveHandler.IsAppVersionCurrent;
        m_button_cloud_load.IsAvailable = CloudSaveHandler.IsAppVersionCurrent;

        if (TournamentManager.FeatureState == FeatureState.Active && TournamentManager.IsEnrolled)
        {
            m_button_cloud_load.IsAvailable = false;
        }
        else
        {
            if (TournamentManager.get_unclaimed_reward() != null)
            {
                m_button_cloud_load.IsAvailable = false;
            }
        }
    }

    /// <summary>
    /// Indexes the map directly, so a UIManager.Language value that is not one of the thirteen keys
    /// throws KeyNotFoundException.
    /// </summary>
    private void refresh_language()
    {
        UIHelper.set_value(m_label_language, m_languages[UIManager.Language]);
        m_popup_list_language.value = m_languages[UIManager.Language];
    }

    private void on_store_kit_restore_transactions_failed_listener(string error)
    {
        IAPHelper.OnRestoreTransactionsFailedEvent      -= on_store_kit_restore_transactions_failed_listener;
        IAPHelper.OnRestoreTransactionsFinishedEvent    -= on_store_kit_restore_transactions_finished_listener;

        PopupManager.show<PopupGenericMessage>(new object[] { Localization.Get("TITLE_ERROR"), Localization.Get("DESCRIPTION_PURCHASES_RESTORE_FAILED") });
    }

    private void on_store_kit_restore_transactions_finished_listener()
    {
        IAPHelper.OnRestoreTransactionsFailedEvent      -= on_store_kit_restore_transactions_failed_listener;
        IAPHelper.OnRestoreTransactionsFinishedEvent    -= on_store_kit_restore_transactions_finished_listener;

        PopupManager.show<PopupGenericMessage>(new object[] { Localization.Get("TITLE_PURCHASES_RESTORED"), Localization.Get("DESCRIPTION_PURCHASES_RESTORED") });
    }

    /// <summary>
    /// Keys are fixed, and labels come from Localization at call time, which is why OnLocalize
    /// rebuilds the map and the popup items after a language change.
    /// </summary>
    private void build_languages()
    {
        m_languages = new Dictionary<string, string>
        {
            { "German",                 Localization.Get("LANGUAGE_GERMAN") },
            { "English",                Localization.Get("LANGUAGE_ENGLISH") },
            { "Spanish",                Localization.Get("LANGUAGE_SPANISH") },
            { "French",                 Localization.Get("LANGUAGE_FRENCH") },
            { "Italian",                Localization.Get("LANGUAGE_ITALIAN") },
            { "Dutch",                  Localization.Get("LANGUAGE_DUTCH") },
            { "Norwegian",              Localization.Get("LANGUAGE_NORWEGIAN") },
            { "Portuguese",             Localization.Get("LANGUAGE_PORTUGUESE") },
            { "Russian",                Localization.Get("LANGUAGE_RUSSIAN") },
            { "Chinese (Simplified)",   Localization.Get("LANGUAGE_CHINESE_SIMPLIFIED") },
            { "Chinese (Traditional)",  Localization.Get("LANGUAGE_CHINESE_TRADITIONAL") },
            { "Japanese",               Localization.Get("LANGUAGE_JAPANESE") },
            { "Korean",                 Localization.Get("LANGUAGE_KOREAN") }
        };

        List<string> labels = new List<string>(m_languages.Count);
        foreach (KeyValuePair<string, string> pair in m_languages)
            labels.Add(pair.Value);

        // The popup items must be exactly the map's labels, since on_language_change matches the
        // selected item against them.
        m_popup_list_language.Clear();
        for ( int i = 0; i < labels.Count; i++ )
            m_popup_list_language.AddItem(labels[i]);

        refresh_language();
    }

#endregion Methods

#region Delegates

    /// <summary>
    /// Skips the refresh while hidden; on_show_start refreshes anyway when the screen is next
    /// shown.
    /// </summary>
    private void on_save_state_load_success_listener(string type, int epoch_date, string data)
    {
        if (IsShowing)
            refresh_buttons();
    }

#endregion Delegates

#region Monobehaviour Methods

    private void OnLocalize()
    {
        build_languages();
    }

    /// <summary>
    /// Builds the map here so refresh_language in on_show_start can look up the current language.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        build_languages();
    }

#endregion Monobehaviour Methods
}
