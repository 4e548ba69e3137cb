// Stands in for the plug-in's cloud data handler: it is told the player's id and never has a post in progress.
public class GCCloudDataHandler
{
	public static string UserId { get; private set; }

	public static bool IsPostProcessBusy
	{
		get { return false; }
	}

	public static void initialize(string user_id)
	{
		UserId = user_id;
	}
}
