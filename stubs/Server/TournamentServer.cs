// Stands in for the tournament server: one tournament a day (active from midnight UTC for a day), the players who enrolled on this machine as its only contestants, ranked by the income they post. Each tournament's contestants are a file in the servers' folder (GameServer.Folder), so a later run finds them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

public static class TournamentServer
{
	const string DATE_FORMAT = "yyyy-MM-dd HH:mm:ss";

	class Contestant
	{
		public string UserID { get; set; }
		public string DisplayName { get; set; }
		public double IncomePerSecond { get; set; }
	}

	public static Dictionary<string, object> answer(Dictionary<string, object> parameters)
	{
		DateTime date_active = DateTime.UtcNow.Date;
		string token = "tournament_" + date_active.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
		// Contestants by user id.
		string file = Path.Combine(GameServer.Folder, token + ".json");
		Dictionary<string, Contestant> contestants = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, Contestant>>(File.ReadAllText(file)) : new Dictionary<string, Contestant>();

		string action = get(parameters, "action");
		string user_id = get(parameters, "user_id");
		Contestant me;
		contestants.TryGetValue(user_id ?? string.Empty, out me);
		var data = new Dictionary<string, object>();
		switch (action)
		{
			case "tournament/get_tournament_state":
				var tournament = new Dictionary<string, object>();
				tournament["date_preview"] = date(date_active.AddDays(-1));
				tournament["date_active"] = date(date_active);
				tournament["date_scoring"] = date(date_active.AddDays(1).AddMinutes(-2));
				tournament["date_concluding"] = date(date_active.AddDays(1).AddMinutes(-1));
				tournament["date_end"] = date(date_active.AddDays(1));
				tournament["state"] = "Active";
				tournament["token"] = token;
				data["tournament"] = tournament;
				break;

			case "tournament/enroll":
				if (me == null && user_id != null)
				{
					contestants[user_id] = new Contestant { UserID = user_id, DisplayName = get(parameters, "display_name") ?? user_id };
				}
				data["token"] = token;
				break;

			case "tournament/post_income_per_second":
			case "tournament/get_percentile":
				double income;
				if (me != null && double.TryParse(get(parameters, "income_per_second"), NumberStyles.Float, CultureInfo.InvariantCulture, out income) && income > me.IncomePerSecond)
				{
					me.IncomePerSecond = income;
				}
				if (me != null)
				{
					var results = new Dictionary<string, object>();
					results["percentile"] = percentile(contestants, me);
					data["results"] = results;
				}
				break;

			case "tournament/get_leaderboard":
				var same = new List<object>();
				foreach (Contestant contestant in ranked(contestants))
				{
					if (contestant.IncomePerSecond <= 0)
					{
						continue;
					}
					var entry = new Dictionary<string, object>();
					entry["display_name"] = contestant.DisplayName;
					entry["income_per_second"] = contestant.IncomePerSecond;
					entry["percentile"] = percentile(contestants, contestant);
					entry["user_sub_id"] = contestant.UserID;
					same.Add(entry);
				}
				var global = new Dictionary<string, object>();
				global["same"] = same;
				data["friends"] = new List<object>();
				data["global"] = global;
				break;

			default:
				if (action == null || !action.StartsWith("debug/tournament/"))
				{
					return GameServer.error("unknown action");
				}
				break;
		}
		File.WriteAllText(file, JsonSerializer.Serialize(contestants));
		return GameServer.success(data);
	}

	static List<Contestant> ranked(Dictionary<string, Contestant> contestants)
	{
		var list = new List<Contestant>(contestants.Values);
		list.Sort((a, b) => b.IncomePerSecond.CompareTo(a.IncomePerSecond));
		return list;
	}

	// The smallest band holding the contestant's rank, e.g. 1st of 1 is TopOne.
	static string percentile(Dictionary<string, Contestant> contestants, Contestant contestant)
	{
		List<Contestant> list = ranked(contestants);
		double share = 100.0 * (list.IndexOf(contestant) + 1) / list.Count;
		int[] bands = { 1, 2, 3, 10, 25, 50, 80, 90, 100 };
		string[] names = { "TopOne", "TopTwo", "TopThree", "TopTen", "TopTwentyFive", "TopFifty", "TopEighty", "TopNinety", "TopHundred" };
		for (int i = 0; i < bands.Length; i++)
		{
			if (share <= bands[i] || (list.IndexOf(contestant) == 0 && i == 0))
			{
				return names[i];
			}
		}
		return names[names.Length - 1];
	}

	static string get(Dictionary<string, object> parameters, string key)
	{
		object value;
		return parameters.TryGetValue(key, out value) && value != null ? Convert.ToString(value, CultureInfo.InvariantCulture) : null;
	}

	static string date(DateTime value)
	{
		return value.ToString(DATE_FORMAT, CultureInfo.InvariantCulture);
	}
}
