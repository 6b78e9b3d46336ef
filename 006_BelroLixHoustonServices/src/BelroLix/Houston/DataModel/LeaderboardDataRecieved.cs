using JsonFx.Json;

namespace BelroLix.Houston.DataModel
{
	/// <summary>
	/// One player's score as a leaderboard gives it back.
	/// </summary>
	public class LeaderboardDataRecieved
	{
		public string Name { get; set; }
		public int Score { get; set; }
		public string Country { get; set; }
		public string Extra { get; set; }
		public string Group { get; set; }
		[JsonName("federated_id")]
		public string FederatedId { get; set; }
	}
}
