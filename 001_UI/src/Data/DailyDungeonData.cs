using System.Collections.Generic;
using UnityEngine;

namespace Data
{
  /// <summary>
  /// A designer-edited asset for one daily challenge: its look, its enemies in fighting order (the
  /// last is the boss) and how hard it starts.
  /// </summary>
  public class DailyDungeonData : ScriptableObject
  {
    public string eraFullName = string.Empty;
    public Color crowdTintColor = Color.white;
    /// <summary>
    /// Whether the boss (the last enemy) is male, which picks the popup's header text.
    /// </summary>
    public bool isMale;
    public List<EnemyData> enemyDataList = new List<EnemyData>();
    /// <summary>
    /// Levels added to the base difficulty, one per enemy in enemyDataList.
    /// </summary>
    public List<int> extraDifficultyLevels = new List<int>();
    /// <summary>
    /// The base difficulty never goes below this, and the challenge stays locked until the
    /// highest gig reaches it.
    /// </summary>
    public int minStartingDifficultyLevel;
    /// <summary>
    /// The share of the highest gig reached that becomes the base difficulty, e.g. 0.5.
    /// </summary>
    public float startingLevelFactor;
  }
}
