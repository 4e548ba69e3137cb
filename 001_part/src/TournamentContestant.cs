/*
 * Carries one leaderboard entry's name, id, income and percentile, and precomputes an integer sort
 * key from the income.
 */
using UnityEngine;

public class TournamentContestant : ISortable 
{
    /// <summary>
    /// A null friend leaves the empty id and name set by the chained constructor.
    /// </summary>
    public TournamentContestant(GCFacebookFriend friend, double income_per_second, Percentile percentile = Percentile.Invalid) 
        : this(string.Empty, string.Empty, income_per_second, percentile)
    {
        if (friend == null)
            return;

        Friend = friend;
        DisplayName = friend.FullName;
        UniqueID = TournamentManager.get_sub_id(friend);
    }


    public TournamentContestant(string unique_id, string name, double income_per_second, Percentile percentile = Percentile.Invalid) 
    {
        DisplayName = name;
        IncomePerSecond = income_per_second;
        Percentile = percentile;
        UniqueID = unique_id;

        string income_sortable = income_per_second.ToString("e4");
        float coefficient = float.Parse(income_sortable.Substring(0, income_sortable.IndexOf("e")));
        // This reads the signed exponent after "e" in the "e4" form.
        int exponent = int.Parse(income_sortable.Substring(income_sortable.IndexOf("e") + 1));
        // The exponent outweighs the mantissa because the e4 coefficient lies below 10, so the
        // mantissa term is at most 9999. Example: 1234.5 formats as 1.2345e+003, giving 3 * 10000
        // + floor(1234.5) = 31234.
        SortWeight = (exponent * 10000) + Mathf.FloorToInt(coefficient * 1000);
    }


    public GCFacebookFriend Friend { get; private set; }

    public string DisplayName { get; private set; }

    public double IncomePerSecond { get; private set; }

    public Percentile Percentile { get; set; }

    public int SortWeight { get; private set; }

    public string UniqueID { get; private set; }
}
