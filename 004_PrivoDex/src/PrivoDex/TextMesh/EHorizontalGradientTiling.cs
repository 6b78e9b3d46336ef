/*
 * Enumerates three choices, quad, character and container, for horizontal gradient tiling.
 */
using UnityEngine;

namespace PrivoDex.TextMesh
{
  public enum EHorizontalGradientTiling
  {
    quad,
    character,
    container,
  }
}
