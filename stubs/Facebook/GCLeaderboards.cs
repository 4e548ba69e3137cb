// Stands in for the Facebook plug-in's leaderboards: no leaderboard data is ever loaded here, so the event never fires.
using System;

public class GCLeaderboards
{
	public static event Action s_leaderboard_data_loaded_event;
}
