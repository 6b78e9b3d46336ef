using System.Collections.Generic;

namespace PrivoDex.Font
{
    // Contains the serialized data from a font fnt file
    class RawFontInfo
    {
        // Label fnt files have three blocks: "info" "common" and "chars".
        // This class represents the info and common structures. The 
        // CharInfo class represents the chars section. 
        #region CommonInfo
        public class CommonInfo
        {
            public int m_scaleWidth;	// Width of font texture
            public int m_scaleHeight;	// Height of font texture

            public uint m_atlasWidth;	// Width of texture atlas
            public uint m_atlasHeight; // Height of texture atlas

            /// <summary>
            /// Also used as the divisor that normalises every metric in FontInfo, so it must be
            /// non-zero.
            /// </summary>
            public int m_lineHeight; // integer number of pixels from line to line
            public int m_base;	// integer number of pixels from the top of the line to the baseline
            public int m_numPages; // the number of pages in font texture
        };
        #endregion

        #region PageInfo
        public class PageInfo
        {
            public int m_id;
            public string m_fileName;
        }
        #endregion

        #region CharInfo
        public class CharInfo
        {
            public ushort m_id;
            public ushort m_page;

            public int m_atlasRectX;
            public int m_atlasRectY;
            public int m_atlasRectWidth;
            public int m_atlasRectHeight;

            public int m_border;
            public int m_borderOffset;

            public int m_xOffset;
            public int m_yOffset;
            public int m_xAdvance;

            /// <summary>
            /// Together with m_firstKerningIndex, this marks this character's range in
            /// m_kerningList, where it is the first of each pair.
            /// </summary>
            public int m_numKernings;
            public int m_firstKerningIndex;
        };
        #endregion

        #region Kerning
		public struct KerningData
		{
			public KerningData(ushort second, short amount)
			{
				m_second = second;
				m_amount = amount;
			}

			public ushort Second { get { return m_second; } }
			/// <summary>
			/// Measured in font pixels; FontInfo multiplies it by Scale.
			/// </summary>
			public short Amount { get { return m_amount; } }

			private ushort m_second;
			private short m_amount;
		};
        #endregion
        
        public Dictionary<ushort, CharInfo> m_charInfoDictionary;
        public List<KerningData> m_kerningList;
        public Dictionary<int, PageInfo> m_pageInfoDictionary;
        public CommonInfo m_commonInfo;
    };
}
