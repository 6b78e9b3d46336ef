using System;
using UnityEngine;

namespace Data
{
  /// <summary>
  /// One prize of an event (a daily challenge day or a tournament tier).
  /// </summary>
  [Serializable]
  public class EventReward
  {
    public EEventRewardType rewardType;
    /// <summary>
    /// The count of coins or event points, the multiplier of a stage's gold for soft currency, or
    /// the share of the current fans for fans (e.g. 0.1); unused for consumables.
    /// </summary>
    public double rewardAmount;
    public Sprite icon;
  }
}
