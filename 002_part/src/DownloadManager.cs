/*
 * initialize fetches the manifest on a coroutine run by CoroutineManager and sets IsSystemReady.
 * download_bundle is refused until then; otherwise it queues a Download and starts the single
 * downloads coroutine unless one is already running. That coroutine drains the queue, checks each
 * id against m_manifest, retries the fetch, writes the file, saves its version, and can start an
 * async load. Both the synchronous and the async load end in on_bundle_loaded, which caches the
 * bundle in m_loaded_bundles and raises the load events. The manifest, queue, loading list and two
 * flags are shared by these routines and together make up IsBusy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Downloads the asset bundles the download server's manifest lists into the device's storage,
/// one at a time, and loads them. The manifest version of each bundle is saved with it, so a later
/// manifest with a higher version shows that an update is available.
/// </summary>
public class DownloadManager : Singleton<DownloadManager>
{
    /// <summary>
    /// None is what write_bundle returns on success; every other value is reported through
    /// on_bundle_download_failed_event.
    /// </summary>
    public enum ErrorStatus
    {
        None,
        /// <summary>
        /// Raised at once, inside download_bundle, when initialize has not yet succeeded.
        /// </summary>
        SystemNotReady,
        NotInManifest,
        DownloadFailed,
        WriteFailed,
    }

    /// <summary>
    /// Paths are relative to the download server and passed to ContentServer.fetch; a bundle's path
    /// is SERVER_BUNDLE_PATH plus its id.
    /// </summary>
    private const string SERVER_MANIFEST_PATH = "bundles/manifest.json";
    private const string SERVER_BUNDLE_PATH = "bundles/";
    private const string MANIFEST_BUNDLES_KEY = "bundles";
    private const string CACHE_FOLDER = "AssetBundles";
    /// <summary>
    /// The full key is this prefix plus the bundle id and holds the manifest version of the file on
    /// disk.
    /// </summary>
    private const string SAVE_KEY_VERSION = "DownloadManager::Version::";
    /// <summary>
    /// CoroutineManager keys each routine by this instance and one of these names.
    /// </summary>
    private const string COROUTINE_INITIALIZE = "initialize_coroutine";
    private const string COROUTINE_MANIFEST = "manifest_coroutine";
    private const string COROUTINE_DOWNLOADS = "downloads_coroutine";

    public static event Action<string> on_bundle_download_succeeded_event;
    public static event Action<string, ErrorStatus> on_bundle_download_failed_event;
    public static event Action<string, AssetBundle> on_bundle_load_succeeded_event;
    public static event Action<string> on_bundle_load_failed_event;
    public static event Action on_new_manifest_downloaded_event;
    public static event Action on_system_ready_event;
    public static event Action on_system_init_failed_event;

    /// <summary>
    /// Bundle id to version from the last manifest that parsed; it is replaced as a whole, never
    /// merged.
    /// </summary>
    private Dictionary<string, int> m_manifest = new Dictionary<string, int>();
    private Dictionary<string, AssetBundle> m_loaded_bundles = new Dictionary<string, AssetBundle>();
    /// <summary>
    /// Index 0 is downloaded next; priority downloads are inserted at the front.
    /// </summary>
    private List<Download> m_downloads = new List<Download>();
    /// <summary>
    /// Bundles with an async load in flight; blocks a second load of the same id and counts towards
    /// IsBusy.
    /// </summary>
    private List<string> m_loading_bundle_ids = new List<string>();
    private bool m_is_initializing;
    private bool m_is_downloading;

    public bool IsSystemReady { get; private set; }

    /// <summary>
    /// When set, the next forced download fetches a fresh manifest first.
    /// </summary>
    public bool IsForceManifest { get; set; }

    /// <summary>
    /// True while a manifest or bundle is downloading or a bundle is loading.
    /// </summary>
    public bool IsBusy { get { return m_is_initializing || m_is_downloading || m_downloads.Count > 0 || m_loading_bundle_ids.Count > 0; } }

    /// <summary>
    /// A copy, so callers cannot change the manifest through it.
    /// </summary>
    public List<string> available_bundle_ids { get { return new List<string>(m_manifest.Keys); } }

    /// <summary>
    /// The bundles already in the device's storage.
    /// </summary>
    public List<string> cached_bundle_ids
    {
        get
        {
            List<string> ids = new List<string>();
            if (Directory.Exists(CacheFolder))
            {
                // Each file is taken as a bundle id, because bundle_path names each file by its
                // id.
                foreach (string file in Directory.GetFiles(CacheFolder))
                    ids.Add(Path.GetFileName(file));
            }
            return ids;
        }
    }

    private string CacheFolder { get { return Path.Combine(Application.persistentDataPath, CACHE_FOLDER); } }

    /// <summary>
    /// Fetches the manifest; on_system_ready_event or on_system_init_failed_event follows.
    /// </summary>
    public void initialize()
    {
        // Stops a second manifest fetch; after a failed one both flags are false, so initialize
        // can be called again.
        if (IsSystemReady || m_is_initializing)
            return;

        m_is_initializing = true;
        CoroutineManager.Instance.start_coroutine(this, COROUTINE_INITIALIZE, initialize_coroutine());
    }

    public void force_download_server_manifest()
    {
        if (!IsSystemReady)
        {
            Debug.LogWarning("DownloadManager: force_download_server_manifest Called before System is ready");
            return;
        }

        // start_coroutine does not stop a manifest routine already running under the same name.
        CoroutineManager.Instance.start_coroutine(this, COROUTINE_MANIFEST, manifest_coroutine());
    }

    /// <summary>
    /// Queues a download; a priority one goes ahead of the others. This machine counts as being on
    /// wifi, so wifi_only never holds a download back. Failed attempts are retried retry_count
    /// times.
    /// </summary>
    public void download_bundle(string bundle_id, bool wifi_only, bool load_when_downloaded, bool is_priority, int retry_count)
    {
        if (!IsSystemReady)
        {
            Debug.LogWarning("DownloadManager: download_bundle Called before System is ready");
            if (on_bundle_download_failed_event != null)
                on_bundle_download_failed_event(bundle_id, ErrorStatus.SystemNotReady);
            return;
        }

        // A bundle already queued is dropped even if its flags differ; the bundle being downloaded
        // is no longer in the queue, so it can be queued again.
        if (m_downloads.Exists(x => x.BundleID == bundle_id))
            return;

        Download download = new Download(bundle_id, load_when_downloaded, retry_count);
        // For example, with [a, b] queued, a priority c gives [c, a, b].
        if (is_priority)
            m_downloads.Insert(0, download);
        else
            m_downloads.Add(download);

        // m_is_downloading stays true until the loop finds the queue empty, so later calls only
        // add to the queue that the running loop reads.
        if (!m_is_downloading)
        {
            m_is_downloading = true;
            CoroutineManager.Instance.start_coroutine(this, COROUTINE_DOWNLOADS, downloads_coroutine());
        }
    }

    public bool is_bundle_downloaded(string bundle_id)
    {
        return File.Exists(bundle_path(bundle_id));
    }

    public bool has_new_version(string bundle_id)
    {
        int version;
        // Manifest version 3 against a saved 2 gives true; with nothing saved the default 0 makes
        // any version above 0 new; an id not in the manifest gives false.
        return m_manifest.TryGetValue(bundle_id, out version) && version > PlayerPrefs.GetInt(SAVE_KEY_VERSION + bundle_id, 0);
    }

    public void delete_bundle(string bundle_id)
    {
        if (File.Exists(bundle_path(bundle_id)))
            File.Delete(bundle_path(bundle_id));
        // Removing the saved version makes has_new_version true again for any manifest version
        // above 0.
        PlayerPrefs.DeleteKey(SAVE_KEY_VERSION + bundle_id);
    }

    public AssetBundle load_bundle(string bundle_id)
    {
        AssetBundle bundle;
        // A cached bundle is returned without raising any event.
        if (m_loaded_bundles.TryGetValue(bundle_id, out bundle))
            return bundle;

        // A bundle not on disk gives null, which on_bundle_loaded reports as a failed load.
        bundle = is_bundle_downloaded(bundle_id) ? AssetBundle.LoadFromFile(bundle_path(bundle_id)) : null;
        on_bundle_loaded(bundle_id, bundle);
        return bundle;
    }

    public void load_bundle_async(string bundle_id)
    {
        // A bundle already loaded or loading raises no event.
        if (m_loaded_bundles.ContainsKey(bundle_id) || m_loading_bundle_ids.Contains(bundle_id))
            return;

        m_loading_bundle_ids.Add(bundle_id);
        // The coroutine is named by the bundle id, so loads of different bundles run side by side.
        CoroutineManager.Instance.start_coroutine(this, bundle_id, load_coroutine(bundle_id));
    }

    public bool is_bundle_loaded(string bundle_id)
    {
        return m_loaded_bundles.ContainsKey(bundle_id);
    }

    public AssetBundle get_loaded_bundle(string bundle_id)
    {
        AssetBundle bundle;
        m_loaded_bundles.TryGetValue(bundle_id, out bundle);
        return bundle;
    }

    public void unload_bundle(string bundle_id, bool unload_all_loaded_objects)
    {
        AssetBundle bundle;
        if (!m_loaded_bundles.TryGetValue(bundle_id, out bundle))
            return;

        // With true, objects already loaded from the bundle are destroyed as well.
        bundle.Unload(unload_all_loaded_objects);
        m_loaded_bundles.Remove(bundle_id);
    }

    private string bundle_path(string bundle_id)
    {
        return Path.Combine(CacheFolder, bundle_id);
    }

    /// <summary>
    /// The manifest is {"bundles": {bundle id: version}}; false when the server has none.
    /// </summary>
    private bool download_manifest()
    {
        byte[] bytes = ContentServer.fetch(SERVER_MANIFEST_PATH);
        Dictionary<string, object> manifest = bytes == null ? null : MiniJsonExtensions.dictionary_from_json(System.Text.Encoding.UTF8.GetString(bytes));
        // No bytes, JSON that does not parse, or no "bundles" key all return false and leave the
        // current manifest as it was.
        if (manifest == null || !manifest.ContainsKey(MANIFEST_BUNDLES_KEY))
            return false;

        // Cleared only after the new manifest has passed the checks, so ids missing from it drop
        // out.
        m_manifest.Clear();
        foreach (KeyValuePair<string, object> entry in (Dictionary<string, object>)manifest[MANIFEST_BUNDLES_KEY])
            m_manifest[entry.Key] = Convert.ToInt32(entry.Value);
        return true;
    }

    private IEnumerator initialize_coroutine()
    {
        // A download answers on a later frame at the earliest.
        yield return null;

        bool success = download_manifest();
        m_is_initializing = false;
        // Set before the events are raised, so handlers already see the system as ready.
        IsSystemReady = success;

        if (success)
        {
            if (on_system_ready_event != null)
                on_system_ready_event();
        }
        else
        {
            if (on_system_init_failed_event != null)
                on_system_init_failed_event();
        }
    }

    private IEnumerator manifest_coroutine()
    {
        yield return null;

        // On failure the old manifest stays, IsForceManifest stays set, and no event is raised.
        if (!download_manifest())
            yield break;

        IsForceManifest = false;
        if (on_new_manifest_downloaded_event != null)
            on_new_manifest_downloaded_event();
    }

    private IEnumerator downloads_coroutine()
    {
        while (m_downloads.Count > 0)
        {
            // Removed before the fetch, so this bundle can be queued again while it downloads.
            Download download = m_downloads[0];
            m_downloads.RemoveAt(0);

            int version;
            if (!m_manifest.TryGetValue(download.BundleID, out version))
            {
                if (on_bundle_download_failed_event != null)
                    on_bundle_download_failed_event(download.BundleID, ErrorStatus.NotInManifest);
                continue;
            }

            byte[] bytes = null;
            // There are RetryCount + 1 attempts, each after one frame's yield; a retry count of 2
            // gives up to 3 fetches, while a negative count gives none and ends as DownloadFailed.
            for (int attempt = 0; attempt <= download.RetryCount && bytes == null; ++attempt)
            {
                yield return null;
                bytes = ContentServer.fetch(SERVER_BUNDLE_PATH + download.BundleID);
            }

            ErrorStatus status = bytes == null ? ErrorStatus.DownloadFailed : write_bundle(download.BundleID, bytes);
            if (status != ErrorStatus.None)
            {
                if (on_bundle_download_failed_event != null)
                    on_bundle_download_failed_event(download.BundleID, status);
                continue;
            }

            // The version is saved only after the file is written, so a failed write keeps the old
            // version.
            PlayerPrefs.SetInt(SAVE_KEY_VERSION + download.BundleID, version);
            PlayerPrefs.Save();

            if (on_bundle_download_succeeded_event != null)
                on_bundle_download_succeeded_event(download.BundleID);

            // The load starts after the success event has been raised.
            if (download.LoadWhenDownloaded)
                load_bundle_async(download.BundleID);
        }

        m_is_downloading = false;
    }

    private ErrorStatus write_bundle(string bundle_id, byte[] bytes)
    {
        try
        {
            // Creates the cache folder on first use; it does nothing if the folder exists.
            Directory.CreateDirectory(CacheFolder);
            File.WriteAllBytes(bundle_path(bundle_id), bytes);
        }
        catch (Exception)
        {
            // Any exception from the folder or the file write is reported as WriteFailed.
            return ErrorStatus.WriteFailed;
        }
        return ErrorStatus.None;
    }

    private IEnumerator load_coroutine(string bundle_id)
    {
        AssetBundle bundle = null;
        if (is_bundle_downloaded(bundle_id))
        {
            AssetBundleCreateRequest request = AssetBundle.LoadFromFileAsync(bundle_path(bundle_id));
            // Resumes when the async load has finished.
            yield return request;
            bundle = request.assetBundle;
        }

        // Removed before the events, so IsBusy no longer counts this bundle when handlers run.
        m_loading_bundle_ids.Remove(bundle_id);
        on_bundle_loaded(bundle_id, bundle);
    }

    private void on_bundle_loaded(string bundle_id, AssetBundle bundle)
    {
        // A bundle that failed to load is not cached, so a later load tries the file again.
        if (bundle == null)
        {
            if (on_bundle_load_failed_event != null)
                on_bundle_load_failed_event(bundle_id);
            return;
        }

        m_loaded_bundles[bundle_id] = bundle;
        if (on_bundle_load_succeeded_event != null)
            on_bundle_load_succeeded_event(bundle_id, bundle);
    }

    /// <summary>
    /// A queued bundle download.
    /// </summary>
    private class Download
    {
        public string BundleID;
        public bool LoadWhenDownloaded;
        public int RetryCount;

        public Download(string bundle_id, bool load_when_downloaded, int retry_count)
        {
            BundleID = bundle_id;
            LoadWhenDownloaded = load_when_downloaded;
            RetryCount = retry_count;
        }
    }
}
