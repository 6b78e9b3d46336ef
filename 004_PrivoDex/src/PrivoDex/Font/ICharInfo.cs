using UnityEngine;

namespace PrivoDex.Font {
  /// <summary>
  ///  Minimal data required to define the location of characters in a font texture,
  /// and the spacing to apply at render time
  /// </summary>
  public interface ICharInfo
  {
    /// <summary>
    /// These four values place the glyph inside the font texture.
    /// </summary>
    float TextureTilingX { get; }
    float TextureTilingY { get; }
    float TextureOffsetX { get; }
    float TextureOffsetY { get; }
    /// <summary>
    /// Padding around the glyph in the texture, measured in texels.
    /// </summary>
    float Border { get; }  // texel
    /// <summary>
    /// Horizontal distance from the pen position to the glyph's left edge, in pixels.
    /// </summary>
    float BearingX { get; }  // px
    float OffsetY { get; }
    float Advance { get; }
    float Width { get; }
    float Height { get; }
  }
}
