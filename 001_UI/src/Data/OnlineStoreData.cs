using UnityEngine;

namespace Data
{
  /// <summary>
  /// A designer-edited asset with the settings of the online store.
  /// </summary>
  public class OnlineStoreData : ScriptableObject
  {
  }
}
