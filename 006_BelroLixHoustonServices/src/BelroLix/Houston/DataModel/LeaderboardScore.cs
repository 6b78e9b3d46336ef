namespace BelroLix.Houston.DataModel
{
	/// <summary>
	/// A score the game posts to a leaderboard, with extra text that travels with it.
	/// </summary>
	public class LeaderboardScore
	{
		public int Value { get; set; }
		public string Extra { get; set; }
	}
}
