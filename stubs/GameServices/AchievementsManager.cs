// Stands in for the plug-in's platform achievements (Game Center / Google Play Games): keeps each achievement's progress here.
using System.Collections.Generic;

public class AchievementsManager
{
	static AchievementsManager s_instance;

	// Progress by achievement id, 1 being done, for tests to read.
	public static readonly Dictionary<string, float> Progress = new Dictionary<string, float>();

	public static AchievementsManager Instance
	{
		get
		{
			if (s_instance == null)
			{
				s_instance = new AchievementsManager();
			}
			return s_instance;
		}
	}

	public void initialize(string data)
	{
	}

	public void add_achievement(string id, float goal, float progress, string platform_id, bool is_hidden)
	{
		Progress[id] = goal > 0f ? progress / goal : 0f;
	}

	public void complete_achievement(string id)
	{
		Progress[id] = 1f;
	}

	public bool is_achievement_completed(string id)
	{
		return Progress.TryGetValue(id, out float progress) && progress >= 1f;
	}
}
