/*==========================================================================================
 * This popup appears when no video is ready to show.
 *=========================================================================================*/

public class PopupVideoNotReady : PopupTimed
{
    /// <summary>
    /// Set elsewhere to request this popup; cleared once the popup is shown or suppressed.
    /// </summary>
    public static bool IsPending { get; set; }

    public static bool show_if_pending(UIShowSource source)
    {
        // A pending reward vault incent takes priority: any value other than Invalid drops this
        // request, so the popup is not shown.
        if (PopupRewardVault.Pending != IncentType.Invalid)
            IsPending = false;

        if (!IsPending)
            return false;

        PopupManager.show<PopupVideoNotReady>(source);
        IsPending = false;
        return true;
    }
}
