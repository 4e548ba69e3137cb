/*
 * Drives the loading scene: it rotates hint text, waits for the advertiser ID, starts the ad
 * system and the A/B test manager, and then loads the main scene. Start subscribes to the
 * advertiser-ID event and starts a timeout. The ID listener initializes ads and the A/B test
 * manager, whose download-finished event loads the scene, and a second timeout loads it anyway if
 * downloads don't finish. Every route ends in activate_scene, which m_is_activating limits to one
 * LoadScene call and which also stops the hint loop. The static LoadingSceneShown flag keeps later
 * instances from repeating the sequence.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadingSceneLogic : MonoBehaviour
{
    private const float PLUGIN_ARBITRARY_PROGRESS = 0.3f;

    [SerializeField] private string m_scene_name;
    [SerializeField] private UILabel m_label_hints;
    [SerializeField] private int m_advertiser_id_timeout;
    [SerializeField] private int m_leanplum_download_timeout;
    [SerializeField] private int m_leanplum_start_timeout;
    [SerializeField] private bool m_editor_leanplum_disabled;
    [SerializeField] private bool m_editor_wait_for_key;

    private bool m_is_ab_test_manager_download_finished;
    private bool m_is_activating = false;

    public static float LeanplumTimeStart { get; private set; }
    public static bool LoadingSceneShown { get; private set; }

    /// <summary>
    /// Removes itself before reporting, so each subscription sends the download-time metric once.
    /// </summary>
    private static void on_static_downloads_finished_listener()
    {
        ABTestManager.OnDownloadsFinished -= on_static_downloads_finished_listener;
        track_leanplum_metrics("DownloadTime");
    }

    private static void track_leanplum_metrics(string key)
    {
        // Elapsed time since init_leanplum stored LeanplumTimeStart, sent as text. For example, a
        // start of 2.0 and a current time of 5.5 give "3.5". The key names what happened:
        // DownloadTime, TimeOut or an exception's text.
        string value = (Time.realtimeSinceStartup - LeanplumTimeStart).ToString();

        Dictionary<string, string> event_data = new Dictionary<string, string>()
        {
            { key, value }
        };

        GameMetrics.track_event(new MetricEventData("Leanplum", "Plugins", event_data));
    }

    private void change_text()
    {
        UIHelper.set_value(m_label_hints, StringDefinitions.get_loading_screen_string());
    }

    private void activate_scene()
    {
        // Download finished, either timeout, an init error and the editor bypass can all call
        // this. The flag lets only the first call load the scene, and it also ends the hint loop
        // in ui_coroutine.
        if (m_is_activating)
        {
            return;
        }

        Debug.Log(string.Format("--- Activating Main Scene --- Time: {0} ---", Time.realtimeSinceStartup.ToString("N4")));

        m_is_activating = true;

        SceneManager.LoadScene(m_scene_name);
    }

    private void init_ad_system()
    {
        try
        {
            AdSystem.initialize();

            if (Application.isEditor)
            {
                AdSystem.request_profile("Editor");
            }
            else
            {
                // iOS is checked first, then Amazon, with GooglePlay as the fallback.
                string profile_key = Platforms.IsiOS ? "iOS" : Platforms.IsAmazon ? "Amazon" : "GooglePlay";
                AdSystem.request_profile(profile_key);
            }
        }
        catch (Exception e)
        {

        }
    }

    private void init_leanplum(string id)
    {
        Debug.Log(string.Format("--- Initializing Leanplum --- Time: {0} ---", Time.realtimeSinceStartup.ToString("N4")));
        LeanplumTimeStart = Time.realtimeSinceStartup;

        Singleton<ABTestManager>.Instance.set_network_timeout(m_leanplum_start_timeout, m_leanplum_download_timeout);

        ABTestManager.OnDownloadsFinished += on_downloads_finished_listener;
        // Subscribing before initialize means a finish raised during that call is still seen.
        ABTestManager.OnDownloadsFinished += on_static_downloads_finished_listener;

        try
        {
            Singleton<ABTestManager>.Instance.initialize(id);
            StartCoroutine(leanplum_time_out_coroutine());
        }
        catch (Exception e)
        {
            // If initialize throws, the exception text becomes the metric key and the scene loads
            // without waiting for downloads.
            track_leanplum_metrics(e.ToString());
            activate_scene();
        }
    }

    private IEnumerator leanplum_time_out_coroutine()
    {
        // Waits for the longer of the two timeouts; for example, start 5 and download 10 wait 10
        // seconds.
        float time_out = Mathf.Max(m_leanplum_start_timeout, m_leanplum_download_timeout);

        yield return new WaitForSeconds(time_out);

        // A finished download has already activated the scene from its listener, so no timeout is
        // reported.
        if (m_is_ab_test_manager_download_finished)
        {
            yield break;
        }

        track_leanplum_metrics("TimeOut");
        activate_scene();
    }

    private IEnumerator advertiser_id_timout_coroutine()
    {
        yield return new WaitForSeconds(m_advertiser_id_timeout);

        // Loads the scene early only when the ID never arrived; otherwise the A/B path decides
        // when to activate.
        if (DeviceUtilities.IsAdvertiserIDObtained)
        {
            yield break;
        }

        activate_scene();
    }

    private IEnumerator ui_coroutine()
    {
        yield return StartCoroutine(GameHelperTycoon.start_activity_indicator_coroutine());

        UIManager.load_language();

        // Swaps the hint every 5 seconds until activation begins.
        while (!m_is_activating)
        {
            change_text();

            yield return new WaitForSeconds(5.0f);
        }
    }

    private void on_advertiser_id_obtained_listener(string id)
    {
        // Release builds on developer devices get full logging.
        if (DebugManager.IsReleaseBuild && DebugManager.IsDeveloperDevice)
        {
            DebugManager.LogLevel = LogLevel.Full;
        }

        init_ad_system();

        if (Application.isEditor)
        {
            if (m_editor_leanplum_disabled)
            {
                activate_scene();
                return;
            }

            // In the editor, the device's unique identifier replaces the ID that was passed in.
            id = DeviceUtilities.system_info_device_unique_identifier;
        }

        init_leanplum(id);
    }

    private void on_downloads_finished_listener()
    {
        Debug.Log(string.Format("--- Leanplum Download Complete --- Time: {0} ---", Time.realtimeSinceStartup.ToString("N4")));

        m_is_ab_test_manager_download_finished = true;
        ABTestManager.OnDownloadsFinished -= on_downloads_finished_listener;

        activate_scene();
    }

    private void Start()
    {
        // Debug builds start with logging switched off.
        if (DebugManager.IsDebugBuild)
        {
            DebugManager.LogLevel = LogLevel.None;
        }

        // With the editor wait option set, Start does nothing, so nothing in this class loads the
        // scene.
        if (Application.isEditor && m_editor_wait_for_key)
        {
            return;
        }

        // Static flag, so a second visit to this scene or another instance doesn't restart the
        // flow.
        if (LoadingSceneShown)
        {
            return;
        }

        Debug.Log(string.Format("--- Spinning Up Loading Scene Logic --- Time: {0} ---", Time.realtimeSinceStartup.ToString("N4")));
        LoadingSceneShown = true;

        StartCoroutine(ui_coroutine());

        try
        {
            DeviceUtilities.OnAdvertiserIDObtained += on_advertiser_id_obtained_listener;
        }
        catch (Exception e)
        {
           
        }

        StartCoroutine(advertiser_id_timout_coroutine());
    }

    private void OnDestroy()
    {
        // Removes the instance listeners so the events don't call into a destroyed object; the
        // static download listener removes itself when it fires.
        ABTestManager.OnDownloadsFinished -= on_downloads_finished_listener;
        DeviceUtilities.OnAdvertiserIDObtained -= on_advertiser_id_obtained_listener;
    }
}
