using UnityEngine;

namespace Data
{
  /// <summary>
  /// Base of the hero's outfit pieces (bandana, body, guitar): how a piece is unlocked and the buff
  /// it grants once unlocked.
  /// </summary>
  public abstract class HeroVariationData : ScriptableObject
  {
    public string variationName = string.Empty;
    public Sprite menuSprite;
    public HeroVariationData.EUnlockCriteria unlockCriteria;
    /// <summary>
    /// Stage, fan count, event point or hard currency price, depending on unlockCriteria; 0 with
    /// any criterion but a hard currency purchase means unlocked from the start.
    /// </summary>
    public int unlockThreshold;
    /// <summary>
    /// The Houston store tag of the item that unlocks this piece for hard currency.
    /// </summary>
    public string unlockHoustonTagForHC = string.Empty;
    public HeroVariationData.EVariationBuff variationBuff;
    public double buffAmount;
    /// <summary>
    /// Format string; its {0} placeholder is filled with buffAmount.
    /// </summary>
    public string effectString = string.Empty;

    /// <summary>
    /// Serialized by integer value in assets; append new criteria rather than reordering.
    /// </summary>
    public enum EUnlockCriteria
    {
      StageCount, // 0
      FanCount,
      HardCurrencyPurchase,
      EventPoint,
      PlatinumTokens,
      Facebook, // 5
    }

    /// <summary>
    /// Serialized by integer value in assets; append new buffs rather than reordering.
    /// </summary>
    public enum EVariationBuff
    {
      ExtaDamage, // 0
      ExtraCritChance,
      ExtraCritDamage,
      BonusFans,
    }
  }
}
