/*
 * Ends a restore: quit closes the application, and back navigation is consumed without action.
 */
using UnityEngine;

public class PopupCloudSaveRestoreComplete : PopupBase
{
  public void on_quit_click()
  {
    Application.Quit();
  }

  public override bool navigate_backwards()
  {
    return true;
  }
}
