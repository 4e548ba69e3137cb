/// <summary>
/// Confirmation popup that forces the active festival's asset bundle to download if the festival is
/// waiting for it, otherwise the tournaments bundle if tournaments are waiting.
/// </summary>
public class PopupAssetBundle : PopupBase
{
	// Methods
	public void on_confirm_click()
	{
		this.dismiss();
		if (FestivalManager.IsWaitingForAssetBundle)
		{
			AssetBundleManager.force_download_asset_bundle(FestivalManager.ASSET_BUNDLE_TYPE[FestivalManager.ActiveFestival]);
		}
		else if (TournamentManager.IsWaitingForAssetBundle)
		{
			AssetBundleManager.force_download_asset_bundle(AssetBundleType.Tournaments);
		}
	}
}
