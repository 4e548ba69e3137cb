// Stands in for the MoPub banner plug-in: banners always load (see AdNetwork).
using System;

public class GCMoPubBanner
{
	public static void set_callback_handler(string target)
	{
		AdNetwork.MoPub.CallbackObject = target;
	}

	public static void init(string banner_id)
	{
	}

	public static void create_banner(int refresh_frequency, Enum position)
	{
		AdNetwork.MoPub.show_banner(true);
	}

	public static void show_banner()
	{
		AdNetwork.MoPub.show_banner(true);
	}

	public static void hide_banner()
	{
		AdNetwork.MoPub.show_banner(false);
	}

	public static void refresh_banner()
	{
		AdNetwork.MoPub.show_banner(true);
	}

	public static void destroy_banner()
	{
		AdNetwork.MoPub.show_banner(false);
	}
}
