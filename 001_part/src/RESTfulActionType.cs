/// <summary>
/// Names tournament REST actions; with no Invalid member, the default value 0 is
/// TournamentDebugCalculate.
/// </summary>
public enum RESTfulActionType
{
	TournamentDebugCalculate	= 0,	// GET
	TournamentDebugCreate		= 1,
	TournamentDebugEnd			= 2,
	TournamentDebugReset		= 3,
	TournamentGetLeaderboard	= 4,	// GET
	TournamentGetPercentile		= 5,	// GET
	TournamentGetState			= 6,	// GET
	TournamentEnroll			= 7,	// POST
	TournamentPostIncome		= 8,	// POST
}
