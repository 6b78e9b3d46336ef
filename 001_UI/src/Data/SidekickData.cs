using System;
using System.Collections.Generic;
using UnityEngine;

namespace Data
{
  /// <summary>
  /// A designer-edited asset for one sidekick (bandmate): names, art, base cost and damage, the
  /// skills it unlocks by level and where it stands on stage.
  /// </summary>
  public class SidekickData : ScriptableObject
  {
    public string heroName = string.Empty;
    public string instrumentName = string.Empty;
    public string heroInfo = string.Empty;
    public Sprite boughtGraphic;
    public Sprite unboughtGraphic;
    public Sprite infoGraphic;
    public Sprite quickBuyGraphic;
    public GameObject heroModel;
    /// <summary>
    /// The cost of level 1; FormulaData.CalculateSidekickCost grows it per level.
    /// </summary>
    public double baseCost;
    /// <summary>
    /// The DPS at level 1; FormulaData.CalculateSidekickDPS grows it per level.
    /// </summary>
    public double startingDPS;
    /// <summary>
    /// Seconds between two attacks before speed modifiers.
    /// </summary>
    public double baseAttackSpeed = 1d;
    /// <summary>
    /// The stat that counts taps on this sidekick.
    /// </summary>
    public StatTrackingData.EStatType numberOfTaps;
    /// <summary>
    /// Index into CameraData's sizes: the stage slot this sidekick stands in.
    /// </summary>
    public int cameraPosition;
    public List<SkillEntry> skillDataList = new List<SkillEntry>();

    /// <summary>
    /// Serializable so each skill and its unlock level can be edited in the inspector.
    /// </summary>
    [Serializable]
    public class SkillEntry
    {
      public SidekickSkillData skillData;
      public int unlockLevel;
    }
  }
}
