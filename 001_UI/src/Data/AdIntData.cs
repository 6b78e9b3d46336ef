using UnityEngine;

namespace Data
{
  /// <summary>
  /// A designer-edited asset with the interstitial ad settings.
  /// </summary>
  public class AdIntData : ScriptableObject
  {
    /// <summary>
    /// Play time that must pass after an interstitial before the next one shows.
    /// </summary>
    public float secondsBetweenAds;
  }
}
