using JsonFx.Json;

namespace BelroLix.Houston.DataModel
{
	/// <summary>
	/// The scores around the player's: those equal to it (the player's own among them), those it
	/// beats and those it has yet to beat.
	/// </summary>
	public class SurroundScoreData
	{
		public LeaderboardDataRecieved[] Identical { get; set; }
		[JsonName("to_beat")]
		public LeaderboardDataRecieved[] ToBeat { get; set; }
		public LeaderboardDataRecieved[] Beaten { get; set; }
	}
}
