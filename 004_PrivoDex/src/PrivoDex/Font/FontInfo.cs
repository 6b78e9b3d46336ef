/*
 * Turns raw bitmap-font data into the lookup tables used for text layout: per-character atlas
 * rectangles and metrics, and kerning amounts for ordered character pairs. The constructor divides
 * every pixel metric by the line height, so layout works in units where one line is 1.0. It also
 * converts each atlas rectangle into tiling and offset fractions of the atlas size. After
 * construction the tables are only read, through GetCharInfo and GetKerningAdjustment.
 */
using System;
using System.Collections.Generic;

namespace PrivoDex.Font
{
	public sealed class FontInfo
    {
		//
		// Public Methods
		//
        public ICharInfo GetCharInfo( ushort c, ICharInfo defaultCharInfo = null )
        {
            // Characters missing from the font fall back to the caller's default, which is null
            // unless one is passed.
            ICharInfo charInfo;
            if( !m_charInfoDictionary.TryGetValue( c, out charInfo ) )
            {
                charInfo = defaultCharInfo;
            }
            return charInfo;
        }

		public float GetKerningAdjustment(ushort first, ushort second)
		{
			float kerningAmount = 0.0f;
			// TryGetValue leaves the amount at 0 on a miss, so pairs without an entry get no
			// adjustment.
			m_kerningDictionary.TryGetValue(MakeKerningKey(first, second), out kerningAmount);
			return kerningAmount;
		}
		
		//
		// Properties
		//
		private float BaseRatio { set { m_baseRatio = value; } }
		/// <summary>
		/// One over the line height in pixels; multiplying a pixel metric by it gives line-height
		/// units.
		/// </summary>
		public float Scale { get; private set; }

		//
		// Private Methods
		//
        private uint MakeKerningKey( ushort first, ushort second )
        {
            // First character in the high 16 bits, second in the low 16 bits. For example, first
            // 65 and second 86 give 65 × 65536 + 86 = 4259926, so (65, 86) and (86, 65) map to
            // different keys.
            return ( ( uint )first << 16 ) | second;
        }

        #region CharInfo
        //
        // CharInfo structures
        //

        // This struct breaks up the information loosely defined by the CharInfo class (below)
        // into two substructs: one for texture information, and one for object (scaled) instances.
        // This organization allows us to give the same CharInfo object to many different text objects,
        // which can be rendered at different scale.
        struct MutableCharTextureInfo
        {
            public float m_textureTilingX;
            public float m_textureTilingY;
            public float m_textureOffsetX;
            public float m_textureOffsetY;
            public ushort m_id;
        };

        struct MutableCharObjectInfo
        {
            public float m_border;
            public float m_borderOffset;
            public float m_offsetX;
            public float m_offsetY;
            public float m_advance;
            public float m_width;
            public float m_height;
        };

		/// <summary>
		/// Read-only ICharInfo view over the two structs, which are copied in by the constructor
		/// and not changed afterwards.
		/// </summary>
		class MutableCharInfo : ICharInfo
		{
			public MutableCharInfo( MutableCharTextureInfo textureInfo, MutableCharObjectInfo objectInfo )
			{
				m_textureInfo = textureInfo;
				m_objectInfo = objectInfo;
			}

			public float TextureTilingX { get { return m_textureInfo.m_textureTilingX; } }
			public float TextureTilingY { get { return m_textureInfo.m_textureTilingY; } }
			public float TextureOffsetX { get { return m_textureInfo.m_textureOffsetX; } }
			public float TextureOffsetY { get { return m_textureInfo.m_textureOffsetY; } }
			public float Border { get { return m_objectInfo.m_border; } }
			public float BearingX { get { return m_objectInfo.m_offsetX; } }
			public float OffsetY { get { return m_objectInfo.m_offsetY; } }
			public float Advance { get { return m_objectInfo.m_advance; } }
			public float Width { get { return m_objectInfo.m_width; } }
			public float Height { get { return m_objectInfo.m_height; } }

			MutableCharTextureInfo m_textureInfo;
			MutableCharObjectInfo m_objectInfo;
		};
		#endregion

		//
		// Member variables
		//
		private float m_baseRatio;

        private Dictionary< ushort, ICharInfo > m_charInfoDictionary; // Stores the base character info data by ID
        /// <summary>
        /// Kerning amounts in line-height units, keyed by MakeKerningKey.
        /// </summary>
        private Dictionary< UInt32, float > m_kerningDictionary;

		//
		// Constructors
		//
        internal FontInfo( RawFontInfo rawFontInfo )
        {
            RawFontInfo.CommonInfo commonInfo = rawFontInfo.m_commonInfo;

            // Share of the line below the baseline: base 24 and line height 32 give 1 - 24/32 =
            // 0.25.
            BaseRatio = 1.0f - commonInfo.m_base / ( float )commonInfo.m_lineHeight;
            // With a line height of 32, an xAdvance of 16 pixels becomes an advance of 0.5.
            Scale = 1 / (float)commonInfo.m_lineHeight;

            // A null kerning list counts as empty, which also skips the per-character kerning loop
            // below.
            int numKernings = rawFontInfo.m_kerningList != null ? rawFontInfo.m_kerningList.Count : 0;
            m_kerningDictionary = new Dictionary<uint, float>( numKernings );

            float textureWidth = commonInfo.m_atlasWidth;
            float textureHeight = commonInfo.m_atlasHeight;
            float scale = Scale;

            m_charInfoDictionary = new Dictionary<ushort, ICharInfo>( rawFontInfo.m_charInfoDictionary.Count );
            foreach ( var entry in rawFontInfo.m_charInfoDictionary )
            {
                var rawCharInfo = entry.Value;

                // texture info
                MutableCharTextureInfo textureInfo = new MutableCharTextureInfo();
                // Tiling is the glyph rectangle's share of the atlas width and height.
                textureInfo.m_textureTilingX = rawCharInfo.m_atlasRectWidth / textureWidth;
                textureInfo.m_textureTilingY = rawCharInfo.m_atlasRectHeight / textureHeight;
                textureInfo.m_textureOffsetX = rawCharInfo.m_atlasRectX / textureWidth;
                // Flips the rectangle's top-based y into a bottom-based offset: with atlas height
                // 256, y = 0 and height 32 give 1 - 32/256 = 0.875.
                textureInfo.m_textureOffsetY = 1f - ( rawCharInfo.m_atlasRectY + rawCharInfo.m_atlasRectHeight ) / textureHeight;

                textureInfo.m_id = rawCharInfo.m_id;

                // object info
                MutableCharObjectInfo objectInfo = new MutableCharObjectInfo();
                objectInfo.m_border = scale * rawCharInfo.m_border;
                objectInfo.m_borderOffset = scale * rawCharInfo.m_borderOffset;
                objectInfo.m_offsetX = scale * rawCharInfo.m_xOffset;
                objectInfo.m_offsetY = scale * rawCharInfo.m_yOffset;
                objectInfo.m_advance = scale * rawCharInfo.m_xAdvance;
                objectInfo.m_height = scale * rawCharInfo.m_atlasRectHeight;
                objectInfo.m_width = scale * rawCharInfo.m_atlasRectWidth;

                MutableCharInfo charInfo = new MutableCharInfo(textureInfo, objectInfo);
                // Dictionary.Add throws if two characters share an id.
                m_charInfoDictionary.Add(rawCharInfo.m_id, charInfo);

                if (numKernings > 0)
                {
					// Each character owns a run of numKernings entries in the shared kerning list,
					// starting at firstKerningIndex, and is the first character of each of those
					// pairs.
					int kerningsLast = rawCharInfo.m_firstKerningIndex + rawCharInfo.m_numKernings;
					for (int jj = rawCharInfo.m_firstKerningIndex; jj < kerningsLast; ++jj)
                    {
						RawFontInfo.KerningData kerningData = rawFontInfo.m_kerningList[jj];
                        // Scaled like the other metrics; Add throws if the same pair appears
                        // twice.
                        float amount = kerningData.Amount * Scale;
			            uint key = MakeKerningKey(rawCharInfo.m_id, rawFontInfo.m_kerningList[jj].Second);
				        m_kerningDictionary.Add(key, amount);
                    }
                }
            }
        }
    }
}
