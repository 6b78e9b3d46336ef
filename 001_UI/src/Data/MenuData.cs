using UnityEngine;

namespace Data
{
  /// <summary>
  /// Designer-edited menu layout: the heights a sliding menu moves between.
  /// </summary>
  public class MenuData : ScriptableObject
  {
    public float maxHeight;
    public float minHeight;
  }
}
