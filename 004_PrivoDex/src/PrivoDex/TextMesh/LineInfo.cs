/*
 * Holds one line's substring with the glyph count and width that Helper.PrecomputeSimple fills in,
 * measured in font units before scaling by character size.
 */
using PrivoDex.Font;
using PrivoDex.Support;

namespace PrivoDex.TextMesh
{
	internal sealed class LineInfo
	{
		public static LineInfo Empty = new LineInfo(Substring.Empty);
		
		public Substring substring { get; set; }
		public float advance { set { m_advance = value; } }
		public float width { get; set; }
		public int numGraphic { get; set; }

		private float m_advance;

		public LineInfo(Substring ss)
		{
			substring = ss;

			advance = 0;
			width = 0;
			numGraphic = 0;
		}
		
	}
}
