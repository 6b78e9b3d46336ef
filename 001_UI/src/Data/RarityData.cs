using System.Collections.Generic;
using UnityEngine;

namespace Data
{
  /// <summary>
  /// Designer-edited labels of the consumable rarities.
  /// </summary>
  public class RarityData : ScriptableObject
  {
    /// <summary>
    /// One label per EConsumableRarity, in the enum's order.
    /// </summary>
    public List<string> rarityStrings = new List<string>();

    public string GetRarityString(EConsumableRarity rarity)
    {
      return rarityStrings[(int)rarity];
    }
  }
}
