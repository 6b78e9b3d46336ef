using UnityEngine;

namespace Data
{
  /// <summary>
  /// A designer-edited asset for one era of the tour: the name shown when it starts and the
  /// crowd's tint.
  /// </summary>
  public class EraData : ScriptableObject
  {
    public string eraFullName = string.Empty;
    public Color crowdTintColor = Color.white;
  }
}
