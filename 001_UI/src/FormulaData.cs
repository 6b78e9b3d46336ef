using System;
using UnityEngine;
using UI.Models;

/// <summary>
/// The designer-tuned balancing values and the formulas built on them: hero and sidekick cost and
/// damage, enemy health and gold, how a payout splits into coins and the fans an encore earns.
/// </summary>
public class FormulaData : ScriptableObject
{
  /// <summary>
  /// Enemies to defeat before a stage's boss; StageCountReduction perks subtract from it.
  /// </summary>
  public int m_BaseEnemiesPerStage = 10;

  /// <summary>
  /// Health of an enemy on stage 1; each stage multiplies it by m_EnemyHealthGrowthRate.
  /// </summary>
  public double m_BaseEnemyHealth = 1d;
  public GrowthRate m_EnemyHealthGrowthRate;
  /// <summary>
  /// A boss has this many times a normal enemy's health, and this many seconds to be beaten.
  /// </summary>
  public double m_BossHealthMultiplier = 1d;
  public float m_BossTimeLimit;
  /// <summary>
  /// The chance in 0..1 that a normal enemy is a golden fleece, which drops this many times the
  /// gold.
  /// </summary>
  public float m_GoldenFleeceChance;
  public double m_GoldenFleeceGoldMultiplier = 1d;

  /// <summary>
  /// Gold of an enemy on stage 1; each stage multiplies it by m_EnemyGoldGrowthRate.
  /// </summary>
  public double m_BaseEnemyGold = 1d;
  public GrowthRate m_EnemyGoldGrowthRate;
  /// <summary>
  /// A boss drops this many times a normal enemy's gold.
  /// </summary>
  public double m_BossGoldMultiplier = 1d;

  /// <summary>
  /// The hero's tap damage at level 1, the price of its level 2 and how that price grows per
  /// level, and the critical tap chance in 0..1 and damage multiplier it starts with.
  /// </summary>
  public double m_HeroBaseTapDamage = 1d;
  public double m_HeroBaseCost;
  public GrowthRate m_HeroCostGrowthRate;
  public double m_BaseCriticalChance;
  public double m_BaseCriticalDamage = 1d;

  /// <summary>
  /// Each sidekick level costs this much more than the one before.
  /// </summary>
  public GrowthRate m_SidekickCostGrowthRate;

  /// <summary>
  /// The stage an encore first pays fans on, where it pays m_PrestigeBaseReward; the reward grows
  /// with the stage reached to the power m_PrestigeRewardExponent.
  /// </summary>
  public int m_PrestigeMinimumStage = 1;
  public double m_PrestigeBaseReward;
  public double m_PrestigeRewardExponent = 1d;
  /// <summary>
  /// The gold bonus each fan gives, e.g. 0.1 is 10% per fan.
  /// </summary>
  public double m_PrestigeBonusIncomeValue = 0.1d;
  /// <summary>
  /// The stage from which the onboarding leads the player to the first encore.
  /// </summary>
  public int m_PrestigeOnboardingLevel;
  /// <summary>
  /// The encore button pulses once an encore would pay at least m_PrestigePulseMinimum fans and at
  /// least this share of the fans already owned.
  /// </summary>
  public float m_PrestigePulseRatio;
  public int m_PrestigePulseMinimum;

  /// <summary>
  /// Handed over by AppLayer once the models exist; the formulas take their inputs as arguments,
  /// so none reads it.
  /// </summary>
  [NonSerialized]
  public ProgressionModel m_ProgressionModel;

  /// <summary>
  /// A per-level growth entered as a percentage, e.g. 50 for 50%.
  /// </summary>
  [Serializable]
  public struct GrowthRate
  {
    public double m_PercentPerLevel;

    /// <summary>
    /// The factor a value is multiplied by per level: 50% gives 1.5.
    /// </summary>
    public double GetGrowthRate()
    {
      return 1d + m_PercentPerLevel / 100d;
    }
  }

  /// <summary>
  /// Health of a normal enemy at a stage: 10 growing 50% per stage gives 22.5 on stage 3.
  /// </summary>
  public double CalculateEnemyHealth(int stage)
  {
    return m_BaseEnemyHealth * Math.Pow(m_EnemyHealthGrowthRate.GetGrowthRate(), stage - 1);
  }

  /// <summary>
  /// Gold one normal enemy drops at a stage: 1 gold growing 10% per stage gives 1.21 on stage 3.
  /// </summary>
  public double CalculateEnemyGoldDropped(int stage)
  {
    return m_BaseEnemyGold * Math.Pow(m_EnemyGoldGrowthRate.GetGrowthRate(), stage - 1);
  }

  /// <summary>
  /// The hero's tap damage at a level before multipliers: the level 1 damage per level.
  /// </summary>
  public double CalculateHeroTapDamage(int level)
  {
    return m_HeroBaseTapDamage * level;
  }

  /// <summary>
  /// The price of the hero level after the given one, floored like the skill costs; the hero
  /// starts at level 1, so base 10 growing 10% costs 10 from level 1 and 12 from level 3.
  /// </summary>
  public double CalculateHeroCost(int level)
  {
    return Math.Floor(m_HeroBaseCost * Math.Pow(m_HeroCostGrowthRate.GetGrowthRate(), level - 1));
  }

  /// <summary>
  /// The price of the sidekick level after the given one, floored like the skill costs: base 50
  /// growing 10% costs 50 from level 0 and 60 from level 2.
  /// </summary>
  public double CalculateSidekickCost(double baseCost, int level)
  {
    return Math.Floor(baseCost * Math.Pow(m_SidekickCostGrowthRate.GetGrowthRate(), level));
  }

  /// <summary>
  /// A sidekick's DPS at a level before multipliers: the level 1 DPS per level, so 0 while unbought.
  /// </summary>
  public double CalculateSidekickDPS(double startingDPS, int level)
  {
    return startingDPS * level;
  }

  /// <summary>
  /// Splits a gold payout over the coins that carry it. There are never more coins than whole
  /// gold (but at least one); each coin gets the same value and the whole gold left over, less
  /// than the coin count, comes back in remainder for one coin to add. 25 gold over 10 coins gives
  /// 10 coins of 2 and a remainder of 5.
  /// </summary>
  public void ComputeValueOfCoinsDropped(ref int amountDropped, double goldAmount, out double valueOfEachCoin, out int remainder)
  {
    amountDropped = Math.Max(1, (int)Math.Min(amountDropped, Math.Floor(goldAmount)));
    remainder = (int)(goldAmount % amountDropped);
    valueOfEachCoin = (goldAmount - remainder) / amountDropped;
  }

  /// <summary>
  /// Fans an encore pays at a stage before the fan bonus of perks and outfits: none below
  /// m_PrestigeMinimumStage, else the base reward times (stage / minimum stage) to the exponent.
  /// Base 10 from stage 50 with exponent 2 pays 40 on stage 100.
  /// </summary>
  public int CalculatePrestigeProgressReward(int stage)
  {
    if (stage < m_PrestigeMinimumStage)
    {
      return 0;
    }
    return (int)Math.Floor(m_PrestigeBaseReward * Math.Pow((double)stage / m_PrestigeMinimumStage, m_PrestigeRewardExponent));
  }
}
