using System.Collections.Generic;
using System.IO;

namespace PrivoDex.Font
{
    /// <summary>
    /// Reads the binary font file: little-endian, the fields in the order RawFontInfo declares them.
    /// CommonInfo (7 x int32), then m_numPages pages (int32 id, length-prefixed file name), an int32
    /// char count and the chars (ushort id, ushort page, 11 x int32), an int32 kerning count and the
    /// kernings (ushort second, short amount), sorted by first character so that each char's
    /// m_firstKerningIndex and m_numKernings mark its run. A truncated file throws EndOfStreamException.
    /// </summary>
    class RawFontInfoReader
    {
        private bool m_ignoreKerning;

        public RawFontInfoReader(bool ignoreKerning)
        {
            m_ignoreKerning = ignoreKerning;
        }

        public void Read(RawFontInfo target, BinaryReader reader)
        {
            RawFontInfo.CommonInfo commonInfo = new RawFontInfo.CommonInfo();
            commonInfo.m_scaleWidth = reader.ReadInt32();
            commonInfo.m_scaleHeight = reader.ReadInt32();
            commonInfo.m_atlasWidth = reader.ReadUInt32();
            commonInfo.m_atlasHeight = reader.ReadUInt32();
            commonInfo.m_lineHeight = reader.ReadInt32();
            commonInfo.m_base = reader.ReadInt32();
            commonInfo.m_numPages = reader.ReadInt32();
            target.m_commonInfo = commonInfo;

            target.m_pageInfoDictionary = new Dictionary<int, RawFontInfo.PageInfo>(commonInfo.m_numPages);
            for (int ii = 0; ii < commonInfo.m_numPages; ++ii)
            {
                RawFontInfo.PageInfo pageInfo = new RawFontInfo.PageInfo();
                pageInfo.m_id = reader.ReadInt32();
                pageInfo.m_fileName = reader.ReadString();
                target.m_pageInfoDictionary.Add(pageInfo.m_id, pageInfo);
            }

            int numChars = reader.ReadInt32();
            target.m_charInfoDictionary = new Dictionary<ushort, RawFontInfo.CharInfo>(numChars);
            for (int ii = 0; ii < numChars; ++ii)
            {
                RawFontInfo.CharInfo charInfo = new RawFontInfo.CharInfo();
                charInfo.m_id = reader.ReadUInt16();
                charInfo.m_page = reader.ReadUInt16();
                charInfo.m_atlasRectX = reader.ReadInt32();
                charInfo.m_atlasRectY = reader.ReadInt32();
                charInfo.m_atlasRectWidth = reader.ReadInt32();
                charInfo.m_atlasRectHeight = reader.ReadInt32();
                charInfo.m_border = reader.ReadInt32();
                charInfo.m_borderOffset = reader.ReadInt32();
                charInfo.m_xOffset = reader.ReadInt32();
                charInfo.m_yOffset = reader.ReadInt32();
                charInfo.m_xAdvance = reader.ReadInt32();
                charInfo.m_numKernings = reader.ReadInt32();
                charInfo.m_firstKerningIndex = reader.ReadInt32();
                target.m_charInfoDictionary.Add(charInfo.m_id, charInfo);
            }

            // Without kerning the list stays null and the rest of the file is not read.
            if (m_ignoreKerning)
            {
                return;
            }
            int numKernings = reader.ReadInt32();
            target.m_kerningList = new List<RawFontInfo.KerningData>(numKernings);
            for (int ii = 0; ii < numKernings; ++ii)
            {
                ushort second = reader.ReadUInt16();
                short amount = reader.ReadInt16();
                target.m_kerningList.Add(new RawFontInfo.KerningData(second, amount));
            }
        }
    }
}
