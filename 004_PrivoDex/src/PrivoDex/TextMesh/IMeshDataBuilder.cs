/*
 * Turns a Multiline, text style, rect and colour into a UIVertex list, then lets callers update
 * that list in place.
 */
using UnityEngine;
using System.Collections.Generic;

namespace PrivoDex.TextMesh {
  internal interface IMeshDataBuilder
  {
    void Build(
        Multiline ml,
        MelnoliaTextStyle fontStyle,
        Rect rect,
        Color32 textColor,
        out List<UIVertex> vbo);

    /// <summary>
    /// Build creates the list through an out parameter, while the other two methods take it by ref.
    /// </summary>
    void RebuildEffects(
        MelnoliaTextStyle fontStyle,
        ref List<UIVertex> vbo);

    void Recolor(
        Color32 textColor,
        ref List<UIVertex> vbo);
  }
}
