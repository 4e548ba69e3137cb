using UnityEngine;

public class PopupNewContent : PopupBase 
{
	private const string SAVE_KEY_VERSION	= "PopupNewContent::Version";
	private const float VERSION				= 2.29f;
	
	public static bool IsPending { get; set; }

	public static float VersionShown
	{
		get { return SaveSystem.get_float(SAVE_KEY_VERSION); }
		private set { SaveSystem.set_float(SAVE_KEY_VERSION, value); }
	}

	/// <summary>
	/// Clears the flag when the player has already seen this version, runs an older build, is in
	/// the first session or has no house in MotoCity yet.
	/// </summary>
	public static bool show_if_pending(UIShowSource source)
	{

		// only show this for old players

		if(AppInfo.Instance.Version <= VersionShown || AppInfo.Instance.Version < VERSION || VersionShown == VERSION)
		{
			IsPending = false;
		}

		// don't bother showing this to players in their first session

		if(Main.Session < 2)
		{
			IsPending = false;
		}

		// don't bother showing this to players who have barely started

		if(Statistics.get_num_house_purchases(KingdomType.MotoCity) == 0)
		{
			IsPending = false;
		}
		
		if(!IsPending)
		{
			return false;
		}

		PopupManager.show<PopupNewContent>(source);
		IsPending	= false;

		return true;
	}

	protected override void on_dismiss_start()
	{
		base.on_dismiss_start();
		// Stored on dismiss, so closing the popup stops it from showing again for this version.
		VersionShown	= VERSION;
	}
}
