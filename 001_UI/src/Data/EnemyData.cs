using System;
using System.Collections.Generic;
using UnityEngine;

namespace Data
{
  /// <summary>
  /// A designer-edited asset for one enemy, with the name it goes by in each era.
  /// </summary>
  public class EnemyData : ScriptableObject
  {
    public List<NameAndEra> nameAndEraList = new List<NameAndEra>();

    /// <summary>
    /// Serializable so each era's name can be edited in the inspector.
    /// </summary>
    [Serializable]
    public class NameAndEra
    {
      public string enemyName = string.Empty;
    }
  }
}
