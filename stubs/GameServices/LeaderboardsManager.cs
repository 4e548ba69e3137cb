// Stands in for the plug-in's platform leaderboards (Game Center / Google Play Games): keeps the best score posted to each board.
using System.Collections.Generic;

public class LeaderboardsManager
{
	// Best score by leaderboard, for tests to read.
	public static readonly Dictionary<string, int> Scores = new Dictionary<string, int>();

	// The leaderboards adapter last asked to show its board (nothing is drawn).
	public static string ShownAdapter { get; private set; }

	public static void initialize()
	{
	}

	public static void post_score(Dictionary<string, int> scores, List<string> adapters)
	{
		foreach (KeyValuePair<string, int> score in scores)
		{
			if (!Scores.TryGetValue(score.Key, out int best) || score.Value > best)
			{
				Scores[score.Key] = score.Value;
			}
		}
	}

	public static void show_leaderboards(string adapter)
	{
		ShownAdapter = adapter;
	}
}
