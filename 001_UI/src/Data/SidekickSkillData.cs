/*
 * Describes one sidekick skill asset: its icon, its name, a description template, and which hero
 * stat it buffs and by how much.
 */
using UnityEngine;

namespace Data
{
  public class SidekickSkillData : ScriptableObject
  {
    public Sprite skillGraphic;
    public string skillName = string.Empty;
    /// <summary>
    /// {0} is a composite format slot for one value.
    /// </summary>
    public string info = "Increase stuff by {0}%.";
    public SidekickSkillData.EHeroSkillBuffType buffType;
    public double buffAmount;

    public enum EHeroSkillBuffType
    {
      sidekickDamage, // 0
      tapDamage,
      allDamage,
      critChance,
      critDamage,
      tapDamageFromDPS, // 5
      goldDropped,
      portAPottyGold,
      extraBossDamage,
    }
  }
}
