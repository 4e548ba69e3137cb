/*
 * Simulates a tournament locally: it generates a shared set of fake contestants for a league,
 * ranks them into percentiles, and builds leaderboards that mix them with the player and friends.
 * build_contestants fills the static s_contestants array that get_global_contestants,
 * get_percentile and the leaderboard code read. Until it has run, those return empty results or
 * default percentiles. A percentile override, which can be stepped by cycling, short-circuits
 * percentile lookups, and the active date persists through SaveSystem.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public static class TournamentEmulator
{
    /// <summary>
    /// Percentile.Invalid disables the override; any other value is returned directly by
    /// get_percentile.
    /// </summary>
    public static Percentile PercentileOverride { get; set; }

    const string SAVE_KEY_DATE_ACTIVE = "TournamentEmulator::DateActive";
    public static DateTime DateActive
    {
        // Main.Date is passed as the default for the read.
        get { return SaveSystem.get_date(SAVE_KEY_DATE_ACTIVE, Main.Date); }
        set { SaveSystem.set_date(SAVE_KEY_DATE_ACTIVE, value); }
    }

    private const int NUM_CONTESTANTS = 500;
    private static readonly string[] NAMES =
    {
        "Allene","Alta","Alysha","Andre","Anja","Antoine","Arielle","Arnita","Augustina","Azzie","Barney","Bertha","Bibi","Blair",
        "Bryon","Carina","Carlie","Cassaundra","Cathie","Cedrick","Chantelle","Chu","Chuck","Clarence","Clarice","Cory","Darryl","Delisa",
        "Dione","Dixie","Donn","Ebonie","Ehtel","Elissa","Elizebeth","Ellena","Enid","Esther","Eugena","Gemma","Gregorio","Herb",
        "Jacqulyn","Janella","Jc","Jolynn","Josette","Kassandra","Kirsten","Latesha","Layla","Leatha","Leroy","Linnie","Lorenza","Lorette",
        "Mai","Margarete","Margie","Mariela","Maryetta","Maximina","Merna","Meryl","Monroe","Natisha","Reggie","Reta","Rivka","Saul",
        "Selena","Seth","Shakita","Sharron","Shayla","Sheri","Silas","Sofia","Somer","Stefania","Steffanie","Stephane","Tamika","Teddy",
        "Thora","Tiffiny","Timmy","Tracie","Tu","Tyesha","Valentina","Vance","Vern","Vikki","Waldo","Ward","Whitley","Wilber",
        "Zenobia","Zola"
    };

    static TournamentContestant[] s_contestants = null;



	#region Static Methods
	public static TournamentContestant[] build_contestants(TournamentLeauge league) 
    {
		if (league == null)
			return null;

		int income_min_exp = GameHelperTycoon.get_exponent(league.IncomeMin);
		int income_max_exp = GameHelperTycoon.get_exponent(league.IncomeMax);

		s_contestants = new TournamentContestant[NUM_CONTESTANTS];
		for (int i=0; i<NUM_CONTESTANTS; ++i)
		{
			// Appends a character code from UnityEngine.Random.Range(65, 90), whose integer form
			// excludes 90, as a surname initial.
			string name = string.Format("{0} {1}.", NAMES.get_random_entry(), (char)UnityEngine.Random.Range(65, 90));

			double income_per_second = get_random_income_per_second(income_min_exp, income_max_exp);
			// Ids are the index padded to five digits, so contestant 7 gets 00007.
			s_contestants[i] = new TournamentContestant(i.ToString("00000"), name, income_per_second);
		}

		s_contestants.sort(SortType.Weight);
		for (int i=0; i<NUM_CONTESTANTS; ++i)
		{
			var contestant = s_contestants[i];
			// The percentile comes from sorted position: with 500 contestants, index 250 passes
			// 0.5 to calculate_percentile.
			contestant.Percentile = TournamentManager.calculate_percentile(i/(float)NUM_CONTESTANTS);
		}

		return s_contestants;
	}

	public static TournamentContestant get_global_contestant(TournamentLeauge league, Percentile percentile, bool is_first)
	{
		List<TournamentContestant> contestants = null;
            
        contestants = get_global_contestants(league, percentile);

		contestants.sort(SortType.Weight);
		// First takes the entry at one end of the sort and last the other; get_leaderboard uses
		// last for the percentile above and first for the one below.
		return is_first? contestants.first() : contestants.last();
	}

	public static List<TournamentContestant> get_global_contestants(TournamentLeauge leauge, Percentile percentile) 
	{
		List<TournamentContestant> tournament_contestants = new List<TournamentContestant>(10);

		// Returns an empty list before build_contestants has run.
		if (s_contestants == null)
			return tournament_contestants;

		for (int i=0; i<NUM_CONTESTANTS; ++i)
		{
			var contestant = s_contestants[i];
			if (contestant.Percentile == percentile)
				tournament_contestants.Add(contestant);
		}

		return tournament_contestants;
	}

	public static TournamentLeaderboard get_leaderboard()
	{
		List<TournamentContestant> global_contestants = new List<TournamentContestant>(5);
		TournamentLeaderboard leaderboard = new TournamentLeaderboard();

		// need to reference this before enrolling in the tournament causes the current percentile to change.
		Percentile current_percentile = TournamentManager.CurrentPercentile;

		// need to reference this because the league will be the next league we are enrolled in
		// after we enroll in the tournament. We want the HUD to update in real time, but we don't
		// want the player to get rewarded advisors from a league they didn't participate in.
		TournamentLeauge league = TournamentManager.CurrentLeague;

		TournamentContestant player = null;
		if (TournamentManager.IsEnrolled)
		{
			player = new TournamentContestant(PlayerManager.UserID, PlayerManager.UserName, TournamentManager.IncomePerSecondMax, current_percentile);
			global_contestants.Add(player);
		}

		// add global contestants
		global_contestants.AddRange(get_global_contestants(league, current_percentile));
		global_contestants.sort(SortType.Weight);

		int num_contestants = global_contestants.Count;
		int index_first = 0;
		// The default window is the first five entries, or fewer if the list is shorter.
		int index_last = Mathf.Min(num_contestants, 5);
		if (player != null)
		{
			// find the player's index in the sorted list
			int index_player = global_contestants.IndexOf(player);

			// shift range to last list entries
			if (index_player > (num_contestants - 3))
			{
				// When the player is among the last two entries, the window becomes the final
				// five; with 20 entries and the player at 19, it covers 15 through 19.
				index_first = Mathf.Clamp(num_contestants - 5, 0, num_contestants);
				index_last = num_contestants;
			}

			// shift to inner entries
			else if (index_player > 2)
			{
				// Otherwise the window spans two entries either side of the player: with 20
				// entries and the player at 10, it covers 8 through 12. A player at index 0 to 2
				// keeps the first five.
				index_first = Mathf.Clamp(index_player - 2, 0, num_contestants);
				index_last = Mathf.Clamp(index_player + 3, 0, num_contestants);
			}
		}

		if (index_first < index_last)
			global_contestants = global_contestants.GetRange(index_first, index_last - index_first);

		// add friend leaderboard
		leaderboard.Friends = get_friends();

		// add global leaderboard
		leaderboard.Global = global_contestants;

		leaderboard.ContestantAbove = get_global_contestant(league, TournamentManager.get_percentile_above(current_percentile), false);
		leaderboard.ContestantBelow = get_global_contestant(league, TournamentManager.get_percentile_below(current_percentile), true);

		return leaderboard;
	}

	public static List<TournamentContestant> get_friends()
	{
		var friends = GCFacebookManager.Instance.Friends;
		List<TournamentContestant> contestants = new List<TournamentContestant>(friends.Count);

		// The player's entry uses the enrolled maximum income; its percentile is later replaced by
		// its rank among friends.
		if (TournamentManager.IsEnrolled)
			contestants.Add(new TournamentContestant(GCFacebookManager.Instance.CurrentUser, TournamentManager.IncomePerSecondMax, TournamentManager.CurrentPercentile));

		for (int i=0; i<friends.Count; ++i)
		{
			var friend = friends[i];

			if (null == friends)
				continue;

			// Friends get invented incomes with exponents from 10 to 149.
			contestants.Add(new TournamentContestant(friend, get_random_income_per_second(10, 150)));
		}
		contestants.sort(SortType.Weight);

		for (int i=0; i<contestants.Count; ++i)
		{
			var contestant = contestants[i];
			// Percentiles here are ranks within the friend list alone, not against the global
			// contestants.
			contestant.Percentile = TournamentManager.calculate_percentile(i/(float)contestants.Count);
		}

		return contestants;
	}

	public static Percentile get_percentile(double income_per_second)
	{
        if (PercentileOverride != Percentile.Invalid)
            return PercentileOverride;

		// Without generated contestants, any income counts as TopHundred.
		if (s_contestants == null)
			return Percentile.TopHundred;

		for (int i=0; i<NUM_CONTESTANTS; ++i)
		{
			var  contestant = s_contestants[i];
			// Returns the percentile of the first contestant, in the array's sorted order, whose
			// income does not exceed the given one.
			if (income_per_second >= contestant.IncomePerSecond)
				return contestant.Percentile;
		}

		return Percentile.TopHundred;
	}

	public static double get_random_income_per_second(TournamentLeauge league)
	{
		return get_random_income_per_second(GameHelperTycoon.get_exponent(league.IncomeMin), GameHelperTycoon.get_exponent(league.IncomeMax));
	}

    public static double get_random_income_per_second(int exp_min, int exp_max)
    {
        double income = 1;
        // The integer Range excludes exp_max, and the lower bound is raised to at least 10.
        int exp = UnityEngine.Random.Range(Mathf.Max(10, exp_min), exp_max);
        float coefficient = UnityEngine.Random.Range(0.00001f, 0.99999f);
        // The coefficient lies below 1, so 0.5321 with exponent 12 parses as 5.321e11; if parsing
        // fails, TryParse sets income to 0.
        double.TryParse( string.Format("{0}e{1}", coefficient.ToString("N4"), exp), out income);

        return income;
    }

    public static void cycle_percentile_override()
    {
        // Steps the override through each percentile in enum order, then wraps to Invalid, which
        // turns it off.
        if (PercentileOverride < Percentile.TopHundred)
            PercentileOverride = (Percentile)((int)PercentileOverride + 1);
        else
            PercentileOverride = Percentile.Invalid;
    }
	#endregion
}
