/*
 * Describes an active skill asset: its unlock and max level, a starting bonus plus a per-level
 * gain, a base cost with its growth rate, its cooldown and duration, and one of three effects.
 */
using UnityEngine;

namespace Data
{
  public class SkillData : ScriptableObject
  {
    public Sprite skillGraphic;
    public string skillName = string.Empty;
    public int unlockLevel = 1;
    public int maxLevel;
    public double startingBonus;
    public double bonusPerLevel;
    public string info = string.Empty;
    public SkillData.ESkillEffect skillEffect;
    public double baseCost;
    public FormulaData.GrowthRate costGrowthRate;
    public float baseCooldownTime;
    public float baseDuration;

    public enum ESkillEffect
    {
      InstantDamage, // 0
      CriticalTaps,
      SidekickSpeedBoost,
    }
  }
}
