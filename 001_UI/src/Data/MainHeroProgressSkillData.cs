using UnityEngine;

namespace Data
{
  /// <summary>
  /// A designer-edited asset for one skill the main hero earns on reaching a level.
  /// </summary>
  public class MainHeroProgressSkillData : ScriptableObject
  {
    public SidekickSkillData skillData;
    public int unlockLevel;
  }
}
