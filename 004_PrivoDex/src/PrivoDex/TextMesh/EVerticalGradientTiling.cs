/*
 * Enumerates three choices, quad, line and container, for vertical gradient tiling.
 */
using UnityEngine;

namespace PrivoDex.TextMesh {
  public enum EVerticalGradientTiling {
    quad,
		line,
    container,
  }
}
