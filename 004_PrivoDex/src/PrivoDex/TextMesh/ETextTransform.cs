using UnityEngine;

namespace PrivoDex.TextMesh {
  /// <summary>
  ///  Identifies a text transformation.
  /// </summary>
  public enum ETextTransform {
    /// <summary>
    ///  No transformation.
    /// </summary>
    none,
    /// <summary>
    ///  Lower-case transformation.
    /// </summary>
    lowerCase,
    /// <summary>
    ///  Upper-case transformation.
    /// </summary>
    upperCase,
  }
}
