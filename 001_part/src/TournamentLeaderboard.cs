/*
 * Holds tournament standings as friend and global contestant lists plus the contestants just above
 * and below. Global counts as empty only when all three global sources are absent or empty.
 */
using System.Collections.Generic;
using UnityEngine;

public class TournamentLeaderboard
{
	public List<TournamentContestant> Friends;
	public List<TournamentContestant> Global;
	public TournamentContestant ContestantAbove;
	public TournamentContestant ContestantBelow;

	public bool IsGlobalEmpty { get { return ContestantAbove == null && ContestantBelow == null && (Global == null || Global.Count == 0); } }
}
