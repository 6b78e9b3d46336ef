using UnityEngine;

namespace Data
{
  /// <summary>
  /// A designer-edited asset with the chances that decide which consumable drops.
  /// </summary>
  public class ConsumableDropRateData : ScriptableObject
  {
    /// <summary>
    /// The chance in 0..1 that a drop is of the rarest kind whatever rarity was asked for.
    /// </summary>
    public float ultraRareChance;
  }
}
