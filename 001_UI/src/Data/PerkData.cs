using UnityEngine;

namespace Data
{
  /// <summary>
  /// A designer-edited asset for one stage upgrade (perk): the buff it grants per level, its damage
  /// bonus, its cost growth and the stage part it unlocks.
  /// </summary>
  public class PerkData : ScriptableObject
  {
    public string m_PerkName = string.Empty;
    public PerkData.EPerkBuff m_Buff;
    /// <summary>
    /// The buff at level 1; each further level adds m_BonusAmountPerLevel.
    /// </summary>
    public double m_BaseBonusAmount;
    public double m_BonusAmountPerLevel;
    /// <summary>
    /// The damage multiplier at level 1; each further level adds m_DamageBonusPerLevel.
    /// </summary>
    public double m_BaseDamageBonus = 1d;
    public double m_DamageBonusPerLevel;
    /// <summary>
    /// A max level of 0 means no cap.
    /// </summary>
    public int m_MaxLevel;
    public FormulaData.GrowthRate m_CostGrowthRate;
    /// <summary>
    /// Scales the tier cost into this perk's upgrade cost.
    /// </summary>
    public float m_FudgeFactor = 1f;
    public int stagePartNumber;
    /// <summary>
    /// The Houston store tag of the item that buys a level of this perk for hard currency.
    /// </summary>
    public string unlockHoustonTagForHC = string.Empty;

    /// <summary>
    /// Serialized by integer value in assets; append new buffs rather than reordering.
    /// </summary>
    public enum EPerkBuff
    {
      TapDamageMultiplier, // 0
      ExtraCritChance,
      ExtraCritDamage,
      MainHeroUpgradeCostReduction,
      SidekickDamageMultiplier,
      SidekickReviveTimeReduction, // 5
      SidekickKnockoutChanceReduction,
      SidekickUpgradeCostReduction,
      PrestigePointMultiplier,
      EnemyGoldMultiplier,
      BossTimeMultiplier, // 10
      GoldenFleeceChanceIncrease,
      GoldenFleeceGoldMultiplier,
      OnlineGoldMultiplier,
      BossHealthReduction,
      TenTimesGoldChanceIncrease, // 15
      BossGoldMultiplier,
      StageCountReduction,
      StartingStageIncrease,
      EnemyHPReduction,
      SkillUpgradeCostReduction, // 20
      ShredCooldownReduction,
      ReverbCooldownReduction,
      PowerChordsDurationIncrease,
      ReverbDurationIncrease,
      PowerChordsCooldownReduction, // 25
      ExtraGold,
      IncreaseRareConsumableChance,
    }
  }
}
