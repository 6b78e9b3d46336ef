/*
 * Measures a substring's width for line breaking by running Helper.PrecomputeSimple on one reused
 * LineInfo and returning its width in unscaled font units; a null font or style yields zero.
 */
using PrivoDex.Font;
using PrivoDex.Support;

namespace PrivoDex.TextMesh
{
    /// <summary>
    /// Implements the text width interface by using textmesh.
    /// </summary>
    internal class TextWidthTextMesh : ITextWidth
    {
        public TextWidthTextMesh(FontInfo fontInfo, MelnoliaTextStyle fontStyle)
        {
            m_fontInfo = fontInfo;
            m_fontStyle = fontStyle;
            m_lineInfo = new LineInfo(Substring.Empty);
        }

        public float GetStringWidth(Substring ss)
        {
            // Each call overwrites the shared line, so the width must be read before the next
            // call.
            m_lineInfo.substring = ss;
            Helper.PrecomputeSimple(m_fontInfo, m_fontStyle, m_lineInfo);
            return m_lineInfo.width;

        }

        private FontInfo m_fontInfo;
        private MelnoliaTextStyle m_fontStyle;
        private LineInfo m_lineInfo;
    }
}
