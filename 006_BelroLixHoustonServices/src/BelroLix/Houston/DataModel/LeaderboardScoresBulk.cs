namespace BelroLix.Houston.DataModel
{
	/// <summary>
	/// Several scores for one leaderboard (LeaderboardService keeps a field of it and never uses it).
	/// </summary>
	public class LeaderboardScoresBulk
	{
	}
}
