using System.Collections.Generic;
using UnityEngine;

namespace Data
{
  /// <summary>
  /// A designer-edited asset for one in-game achievement: the stat it follows and, per level, the
  /// stat value to reach and the hard currency it pays. DataContainer keeps them in a list whose
  /// positions also name each achievement's save key.
  /// </summary>
  public class AchievementData : ScriptableObject
  {
    public StatTrackingData.EStatType statType;
    /// <summary>
    /// Format string; its {0} placeholder is filled with the current level's threshold.
    /// </summary>
    public string description = string.Empty;
    public List<double> thresholds = new List<double>();
    /// <summary>
    /// Hard currency paid for each level, in the order of thresholds.
    /// </summary>
    public List<int> rewards = new List<int>();
  }
}
