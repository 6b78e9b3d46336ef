using System.Collections.Generic;
using UnityEngine;

namespace Data
{
  /// <summary>
  /// Settings shared by every daily challenge.
  /// </summary>
  public class DailyDungeonCommonData : ScriptableObject
  {
    /// <summary>
    /// One reward per consecutive day completed; the streak starts over after the last one.
    /// </summary>
    public List<EventReward> rewards = new List<EventReward>();
  }
}
