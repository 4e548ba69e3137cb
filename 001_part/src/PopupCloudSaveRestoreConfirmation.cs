/*
 * Asks the player to confirm a restore choice given as a CloudRestoreType. It shows the display
 * matching the type and two lines comparing cloud and device soft currency. Confirming closes
 * every popup, then either clears the cloud data and saves the device state, or loads the cloud
 * save.
 */
using UnityEngine;

public class PopupCloudSaveRestoreConfirmation : PopupBase
{
  #region Members

  [SerializeField]
  private GameObject m_display_automatic;

  [SerializeField]
  private GameObject m_display_device;

  [SerializeField]
  private GameObject m_display_manual;

  [SerializeField]
  private UILabel m_label_description_00;

  [SerializeField]
  private UILabel m_label_description_01;

  /// <summary>
  /// Invalid until a valid show sets it; set back to Invalid after confirming.
  /// </summary>
  private CloudRestoreType m_cloud_restore_type = CloudRestoreType.Invalid;

  #endregion

  #region Public Functions

  /// <summary>
  /// The restore type is pulled from args with Invalid as the fallback; an Invalid type makes
  /// invoke_show return without showing, and no args only logs an error.
  /// </summary>
  public override void show(params object[] args)
  {
    if (args.Length > 0) invoke_show(GameHelperTycoon.get_enum(args, CloudRestoreType.Invalid), args);
    else Debug.LogError("Invalid number of args");
  }

  public void on_confirm_click()
  {
    // All popups, including this one and the restore chooser, close before the restore runs.
    PopupManager.dismiss_all();

    // Keeping the device means dropping the cloud copy and then writing the device state; any
    // other type loads from the cloud.
    if (m_cloud_restore_type == CloudRestoreType.RestoreDevice)
    {
      CloudSaveHandler.clear_cloud_data();
      Main.save(true, true);
    }
    else
    {
      CloudSaveHandler.load();
    }

    m_cloud_restore_type = CloudRestoreType.Invalid;
  }

  #endregion

  #region Protected Functions

  protected override void on_show_start()
  {
    base.on_show_start();
    disable_input(this);

    // For a valid type exactly one of the three displays is active.
    NGUITools.SetActive(m_display_automatic, m_cloud_restore_type == CloudRestoreType.RestoreCloudAuto);
    NGUITools.SetActive(m_display_manual,    m_cloud_restore_type == CloudRestoreType.RestoreCloudManual);
    NGUITools.SetActive(m_display_device,    m_cloud_restore_type == CloudRestoreType.RestoreDevice);

    // Load Cloud Data
    PlayerResourceType player_resource_type = KingdomManager.ActiveCurrencySoft;
    string cloud_currency_soft = StringDefinitions.build_string(player_resource_type, CloudSaveHandler.get_cloud_currency_soft(player_resource_type));
    string device_currency_soft = StringDefinitions.build_string(player_resource_type, Statistics.get_num_acquired(player_resource_type));

    // Cloud restores lead with the cloud amount and compare it to the device one; device restores
    // reverse the order. Invalid cannot reach here because invoke_show refuses it.
    switch (m_cloud_restore_type)
    {
    case CloudRestoreType.RestoreCloudAuto:
    case CloudRestoreType.RestoreCloudManual:
      UIHelper.set_loc(m_label_description_00, "DESCRIPTION_CLOUD_LOAD_CONFIRM_00", cloud_currency_soft);
      UIHelper.set_loc(m_label_description_01, "DESCRIPTION_CLOUD_LOAD_CONFIRM_01", device_currency_soft);
    break;
    
    case CloudRestoreType.RestoreDevice:
      UIHelper.set_loc(m_label_description_00, "DESCRIPTION_DEVICE_LOAD_CONFIRM_00", device_currency_soft);
      UIHelper.set_loc(m_label_description_01, "DESCRIPTION_DEVICE_LOAD_CONFIRM_01", cloud_currency_soft);
    break;
    }

    GameHelper.wait_to_call(this, () =>
    {
      enable_input(this);
    }, 3.0f);
  }

  #endregion

  #region Private Functions

  /// <summary>
  /// Stores the type before base.show so on_show_start can read it.
  /// </summary>
  private void invoke_show(CloudRestoreType cloud_confirmation_type, params object[] args)
  {
    if (cloud_confirmation_type == CloudRestoreType.Invalid) return;

    m_cloud_restore_type = cloud_confirmation_type;
    base.show(args);
  }

  #endregion
}
