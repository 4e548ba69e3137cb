// Stands in for the AdMob Java plug-in reached through AndroidJavaClass: banners (methods named as in Java).
public class AdMobAndroidPlugin
{
	public void set_callback_object(string target)
	{
		AdNetwork.AdMob.CallbackObject = target;
	}

	public void banner_enable(int refresh_frequency, int position)
	{
		AdNetwork.AdMob.show_banner(true);
	}

	public void banner_show()
	{
		AdNetwork.AdMob.show_banner(true);
	}

	public void banner_next()
	{
		AdNetwork.AdMob.show_banner(true);
	}

	public void banner_hide()
	{
		AdNetwork.AdMob.show_banner(false);
	}

	public void banner_disable()
	{
		AdNetwork.AdMob.show_banner(false);
	}
}
