/*
 * Shows a toast while a festival or tournament is still waiting for an asset bundle, and opens the
 * asset-bundle popup when it is clicked. It counts as relevant only when the device is connected,
 * at least five seconds of the session have passed and the download manager is idle. After each
 * successful bundle load it checks again and dismisses itself once nothing is waiting.
 */
using UnityEngine;

public class ToastAssetBundle : ToastBase
{
    private const float SECONDS_DELAY = 5.0f;

    /// <summary>
    /// Holds Main.CurrentTime at the last festival and tournament bundle check; it starts at 0, so
    /// the first check runs once Main.CurrentTime reaches five.
    /// </summary>
    private double m_time_queury;

    public override void on_click()
    {
        base.on_click();

        PopupManager.show<PopupAssetBundle>(UIShowSource.ToastAssetBundle);
    }

    public override void add_listeners()
    {
        base.add_listeners();

        DownloadManager.on_bundle_load_succeeded_event += on_bundle_load_succeeded_listener;
    }

    public override bool is_relevant()
    {
        if (!base.is_relevant())
        {
            return false;
        }

        if (!NetworkStateManager.isConnected)
        {
            return false;
        }

        if (Main.SecondsCurrentSession < SECONDS_DELAY ||
            DownloadManager.Instance.IsBusy)
        {
            return false;
        }

        // Throttles the festival and tournament bundle checks to at most one every five seconds;
        // inside that window the answer comes from the last check.
        if (Main.CurrentTime - m_time_queury >= SECONDS_DELAY)
        {
            m_time_queury = Main.CurrentTime;

            FestivalManager.check_asset_bundle();
            TournamentManager.check_asset_bundle();
        }

        return FestivalManager.IsWaitingForAssetBundle || TournamentManager.IsWaitingForAssetBundle;
    }

    public override void show()
    {
        base.show();
    }

    /// <summary>
    /// Fires on every successful bundle load; dismiss returns early if the toast is already hidden,
    /// so repeated loads are harmless.
    /// </summary>
    private void on_bundle_load_succeeded_listener(string bundle_id, AssetBundle bundle)
    {
        if (!is_relevant())
        {
            dismiss();
        }
    }
}
