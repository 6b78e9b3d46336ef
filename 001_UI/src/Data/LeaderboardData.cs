using UnityEngine;

namespace Data
{
  /// <summary>
  /// Designer-edited leaderboard settings.
  /// </summary>
  public class LeaderboardData : ScriptableObject
  {
    /// <summary>
    /// The leaderboard the tournament ghosts are posted to and read from.
    /// </summary>
    public string ghostDataLeaderboardKey = string.Empty;
  }
}
