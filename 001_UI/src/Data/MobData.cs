using UnityEngine;

namespace Data
{
  /// <summary>
  /// A designer-edited asset with the settings of the enemy mobs.
  /// </summary>
  public class MobData : ScriptableObject
  {
  }
}
