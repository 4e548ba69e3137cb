// Stands in for the plug-in's cloud data handler: it never has a post in progress.
public class GCCloudDataHandler
{
	public static bool IsPostProcessBusy
	{
		get { return false; }
	}

	public static void initialize(string user_id)
	{
	}
}
