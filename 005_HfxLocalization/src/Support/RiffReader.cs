/*
 * Base for RIFF readers: builds four-character tags as uints and reads 8-byte chunk heads made of
 * a tag and a body length.
 */
using System;
using System.IO;


namespace HfxLocalization.Support
{
	public class RiffReader
	{
		protected const int k_chunkHeadLength = 8;
		
		
		private BinaryReader m_reader;
		
		
		protected RiffReader(BinaryReader reader)
		{
			m_reader = reader;
		}
		
		
		/// <summary>
		/// Packs the first character into the low byte, which matches ReadUInt32's little-endian
		/// read of the four tag bytes. Characters above 0x7F are rejected.
		/// </summary>
		protected static uint MakeMagic(string fourCC)
		{
			if(fourCC == null)
			{
				throw new ArgumentNullException("fourCC");
			}
			if(fourCC.Length != 4)
			{
				throw new ArgumentException("Length must be 4.", "fourCC");
			}
			uint u0 = fourCC[0];
			uint u1 = fourCC[1];
			uint u2 = fourCC[2];
			uint u3 = fourCC[3];
			if(((u0 | u1 | u2 | u3) & 0xffffff80) != 0)
			{
				throw new ArgumentException("Characters in fourCC must be Basic Latin", "fourCC");
			}
			return u0 | (u1 << 8) | (u2 << 16) | (u3 << 24);
		}
		
		
		protected bool ReadChunkHead(out uint magic, out uint bodyLength)
		{
			magic = m_reader.ReadUInt32();
			bodyLength = m_reader.ReadUInt32();
			return IsValidMagic(magic);
		}
		
		
		/// <summary>
		/// Each byte must lie in 0x20 to 0x7F, with the high bit clear and bit 0x20 or 0x40 set.
		/// </summary>
		private bool IsValidMagic(uint magic)
		{
			return (magic & 0x80808080) == 0
					&& (magic & 0x60000000) != 0
					&& (magic & 0x00600000) != 0
					&& (magic & 0x00006000) != 0
					&& (magic & 0x00000060) != 0;
		}
	}
}
