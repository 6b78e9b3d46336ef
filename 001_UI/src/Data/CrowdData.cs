using System.Collections.Generic;
using UnityEngine;

namespace Data
{
  /// <summary>
  /// A designer-edited asset with the crowd's settings.
  /// </summary>
  public class CrowdData : ScriptableObject
  {
    /// <summary>
    /// The fan counts at which one more crowd member shows.
    /// </summary>
    public List<int> crowdSizeThresholds = new List<int>();
  }
}
