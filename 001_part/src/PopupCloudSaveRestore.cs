/*
 * Shows the cloud save and the on-device progress side by side so the player can choose which to
 * keep. In automatic mode (entered through show_if_pending) cloud data is already known, so the
 * ready display and a once-per-second label refresh start at once. In manual mode a loading
 * display shows while a coroutine waits for Facebook login and any header requests, then asks
 * CloudSaveHandler for fresh data. The GCCloudSaveManager save-state events then switch to the
 * ready display or close with an error. Both buttons open PopupCloudSaveRestoreConfirmation with a
 * restore type. The static s_is_automatic carries the mode from show_if_pending into on_show_start
 * and is cleared on dismiss.
 */
using UnityEngine;
using System;
using System.Collections;

public class PopupCloudSaveRestore : PopupBase
{
  #region Members

  [SerializeField]
  private GameObject m_display_automatic;

  [SerializeField]
  private GameObject m_display_loading;

  [SerializeField]
  private GameObject m_display_manual;

  [SerializeField]
  private GameObject m_display_ready;

  [SerializeField]
  private UILabel m_label_currency_advisors_cloud;

  [SerializeField]
  private UILabel m_label_currency_advisors_device;

  [SerializeField]
  private UILabel m_label_currency_soft_cloud;

  [SerializeField]
  private UILabel m_label_currency_soft_device;

  [SerializeField]
  private UILabel m_label_currency_taps_cloud;

  [SerializeField]
  private UILabel m_label_currency_taps_device;

  [SerializeField]
  private UILabel m_label_date_cloud;

  [SerializeField]
  private UILabel m_label_date_device;

  [SerializeField]
  private UILabel m_label_time_cloud;

  [SerializeField]
  private UILabel m_label_time_device;

  private Coroutine m_coroutine_fetch;

  private Coroutine m_coroutine_refresh;

  /// <summary>
  /// Static so show_if_pending can set it before the instance is shown; reset in on_dismiss_start
  /// so a later plain show takes the manual fetch path.
  /// </summary>
  private static bool s_is_automatic = false;

  #endregion

  #region Properties

  /// <summary>
  /// Consumed once by show_if_pending.
  /// </summary>
  public static bool IsPending
  {
    get;
    set;
  }

  #endregion

  #region Static Functions

  /// <summary>
  /// IsPending is cleared before the cloud-data check, so a pending request with no cloud data is
  /// dropped rather than kept for a later call. Returns true only when the popup was actually
  /// shown.
  /// </summary>
  public static bool show_if_pending(UIShowSource source)
  {
    if (!IsPending) return false;
    IsPending = false;

    if (!CloudSaveHandler.HasCloudData) return false;

    s_is_automatic = true;
    PopupManager.show<PopupCloudSaveRestore>(source);
    return true;
  }

  #endregion

  #region Public Functions

  public void on_cloud_click()
  {
    // The cloud choice passes Auto or Manual depending on how this popup was opened, which selects
    // the matching display in the confirmation popup.
    PopupManager.show<PopupCloudSaveRestoreConfirmation>(s_is_automatic ? CloudRestoreType.RestoreCloudAuto : CloudRestoreType.RestoreCloudManual, UIShowSource.PopupCloudSaveRestoreButtonCloud);
  }

  public void on_local_click()
  {
    PopupManager.show<PopupCloudSaveRestoreConfirmation>(CloudRestoreType.RestoreDevice, UIShowSource.PopupCloudSaveRestoreButtonLocal);
  }

  /// <summary>
  /// Going back counts as choosing the device save: when the base allows it, the device-restore
  /// confirmation opens.
  /// </summary>
  public override bool navigate_backwards()
  {
    if (!base.navigate_backwards()) return false;

    on_local_click();
    return true;
  }

  #endregion

  #region Protected Functions

  protected override void on_show_start()
  {
    base.on_show_start();
    // Input stays off for 3 seconds (see the wait_to_call below) so the choice is not tapped
    // before the comparison is visible.
    disable_input(this);

    // Every display is hidden first; only the ones for the current mode are turned on below.
    NGUITools.SetActive(m_display_automatic, false);
    NGUITools.SetActive(m_display_loading, false);
    NGUITools.SetActive(m_display_manual, false);
    NGUITools.SetActive(m_display_ready, false);

    if (s_is_automatic)
    {
      NGUITools.SetActive(m_display_ready, true);
      NGUITools.SetActive(m_display_automatic, true);
      start_refreshing();
    }
    else
    {
      NGUITools.SetActive(m_display_loading, true);
      start_fetching();
    }

    GameHelper.wait_to_call(this, () =>
    {
      enable_input(this);
    }, 3.0f);
  }

  protected override void on_dismiss_start()
  {
    base.on_dismiss_start();

    s_is_automatic = false;
    IsPending = false;
  }

  protected override void add_listeners()
  {
    base.add_listeners();

    GCCloudSaveManager.OnHeaderInfoLoadSuccessEvent += on_header_info_load_success_listener;
    GCCloudSaveManager.OnHeaderInfoLoadFailedEvent  += on_header_info_load_failed_listener;
    GCCloudSaveManager.OnSaveStateLoadSuccessEvent  += on_save_state_load_success_listener;
    GCCloudSaveManager.OnSaveStateLoadFailedEvent   += on_save_state_load_failed_listener;
  }

  #endregion

  #region Private Functions

  /// <summary>
  /// Rebuilds every comparison label from current values; refresh_coroutine calls it once a second,
  /// so cloud and device figures stay live while the popup is up.
  /// </summary>
  private void refresh()
  {
    // Currency
    LineageType lineage_type = KingdomManager.ActiveLineage;
    PlayerResourceType player_resource_type_soft = KingdomManager.ActiveCurrencySoft;

    // A cloud advisor count of zero or less shows as "?" rather than 0.
    string cloud_data_num_advisors = CloudSaveHandler.CloudDataNumAdvisors > 0 ? CloudSaveHandler.CloudDataNumAdvisors.ToString() : "?";
    double cloud_currency_soft = CloudSaveHandler.get_cloud_currency_soft(player_resource_type_soft);
    double cloud_taps = CloudSaveHandler.get_cloud_taps(lineage_type);
    double device_currency_soft = Statistics.get_num_acquired(player_resource_type_soft); // instead of using the actual currency. I'm using total acquired
    int device_taps = Statistics.get_num_taps_house(lineage_type);

    // Build
    UIHelper.set_value(m_label_currency_advisors_cloud, cloud_data_num_advisors);
    UIHelper.set_value(m_label_currency_advisors_device, AdvisorManager.NumAdvisorsUnlocked);
    UIHelper.set_value(m_label_currency_soft_cloud, player_resource_type_soft, cloud_currency_soft);
    UIHelper.set_value(m_label_currency_soft_device, player_resource_type_soft, device_currency_soft);
    UIHelper.set_value(m_label_currency_taps_cloud, cloud_taps, 2);
    UIHelper.set_value(m_label_currency_taps_device, device_taps);

    // Date & Time
    DateTime cloud_time = CloudSaveHandler.CloudDataSaveDate.ToLocalTime();
    UIHelper.set_value(m_label_date_cloud, cloud_time.ToString("MM/dd/yyyy"));
    UIHelper.set_value(m_label_time_cloud, cloud_time.ToString("hh:mm:ss tt"));

    DateTime device_time = Main.Date.ToLocalTime();
    UIHelper.set_value(m_label_date_device, device_time.ToString("MM/dd/yyyy"));
    UIHelper.set_value(m_label_time_device, device_time.ToString("hh:mm:ss tt"));
  }

  /// <summary>
  /// Any running fetch is stopped first, so repeated shows never run two fetches at once.
  /// </summary>
  private void start_fetching()
  {
    if (m_coroutine_fetch != null)
      StopCoroutine(m_coroutine_fetch);

    m_coroutine_fetch = StartCoroutine(fetch_coroutine());
  }

  /// <summary>
  /// Same restart rule as start_fetching; the save-state success listener can call this after
  /// on_show_start did.
  /// </summary>
  private void start_refreshing()
  {
    if (m_coroutine_refresh != null)
      StopCoroutine(m_coroutine_refresh);

    m_coroutine_refresh = StartCoroutine(refresh_coroutine());
  }

  /// <summary>
  /// Polls on the decisecond wait until Facebook is initialized and logged in and a primary id
  /// exists, then until neither the save nor the patch header request is in flight, and only then
  /// fetches once. There is no timeout here.
  /// </summary>
  private IEnumerator fetch_coroutine()
  {
    while (!GCFacebookManager.Instance.IsInitialized || !GCFacebookManager.Instance.IsLoggedIn || string.IsNullOrEmpty(CloudSaveHandler.PrimaryId))
      yield return GameHelper.WAIT_FOR_DECISECOND;

    while (CloudSaveHandler.IsRequestingHeader || CloudPatchHandler.IsRequestingHeader)
      yield return GameHelper.WAIT_FOR_DECISECOND;

    CloudSaveHandler.fetch_new_cloud_data();
  }

  /// <summary>
  /// Loops until restarted by start_refreshing or until Unity stops this component's coroutines.
  /// </summary>
  private IEnumerator refresh_coroutine()
  {
    while (true)
    {
      refresh();
      yield return GameHelper.WAIT_FOR_SECOND;
    }
  }

  #endregion

  #region Listeners

  /// <summary>
  /// A successful header load still ends in the error popup unless CloudSaveHandler reports the
  /// header as usable. Every listener ignores events while this popup is not showing.
  /// </summary>
  private void on_header_info_load_success_listener()
  {
    if (!IsShowing) return;

    // Check for a usable header just in case we've loaded already
    if (CloudSaveHandler.IsHeaderUsable) return;

    dismiss();
    PopupManager.show<PopupGenericMessage>(Localization.Get("TITLE_ERROR"), Localization.Get("ERROR_CLOUD_SAVE_HEADER"));
  }

  private void on_header_info_load_failed_listener(string error)
  {
    if (!IsShowing) return;

    dismiss();
    PopupManager.show<PopupGenericMessage>(Localization.Get("TITLE_ERROR"), Localization.Get("ERROR_CLOUD_SAVE_HEADER"));
  }

  /// <summary>
  /// Fresh cloud data arrived: the loading display gives way to the ready display, and live
  /// refreshing starts.
  /// </summary>
  private void on_save_state_load_success_listener(string type, int epoch_date, string data)
  {
    if (!IsShowing) return;

    NGUITools.SetActive(m_display_loading, false);
    NGUITools.SetActive(m_display_ready, true);

    NGUITools.SetActive(m_display_automatic, s_is_automatic);
    // The manual display is on exactly when the automatic display, set on the line above, is off.
    NGUITools.SetActive(m_display_manual, !GameHelperTycoon.is_active(m_display_automatic));

    start_refreshing();
  }

  private void on_save_state_load_failed_listener(string error)
  {
    if (!IsShowing) return;

    dismiss();
    PopupManager.show<PopupGenericMessage>(Localization.Get("TITLE_ERROR"), Localization.Get("ERROR_CLOUD_SAVE_STATE"));
  }

  #endregion
}
