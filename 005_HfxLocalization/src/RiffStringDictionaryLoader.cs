/*
 * Reads a RIFF file of form type "SDIC" and passes the contents of each "DICT" chunk to the
 * caller's delegate as id/string pairs, skipping every other chunk. Load checks the outer header
 * and form type, then ReadStringDictionary walks the remaining body chunk by chunk, and
 * ReadDictChunk decodes one dictionary. The same list is cleared and refilled for each DICT chunk
 * and dropped after Load, so the delegate has to copy any pairs it keeps. Malformed data raises
 * BadDataException, and truncated input raises EndOfStreamException.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using HfxLocalization.Support;


namespace HfxLocalization
{
	public class RiffStringDictionaryLoader : RiffReader
	{
		private readonly uint k_MagicRIFF = RiffReader.MakeMagic("RIFF");
		private readonly uint k_MagicSDIC = RiffReader.MakeMagic("SDIC");
		private readonly uint k_MagicDICT = RiffReader.MakeMagic("DICT");
		
		private const int k_invalidId = -1;
		
		private BinaryReader m_reader = null;
		
		private Action<ICollection<KeyValuePair<int, string>>> m_addDelegate = null;
		private string m_fileName = null;
		private List<KeyValuePair<int, string>> m_entries = null;
		
		
		/// <summary>
		/// The base class reads chunk heads through this same BinaryReader, so both advance one
		/// stream position.
		/// </summary>
		public RiffStringDictionaryLoader(BinaryReader reader, Action<ICollection<KeyValuePair<int, string>>> addDelegate, string fileName = null) : base(reader)
		{
			m_reader = reader;
			m_addDelegate = addDelegate;
			m_fileName = fileName ?? string.Empty;
			m_entries = null;
		}
		
		
		public void Load()
		{
			try
			{
				uint magic;
				uint bodyLength;
				
				ReadChunkHead(out magic, out bodyLength);
				if(magic != k_MagicRIFF || bodyLength < 4)
				{
					throw new BadDataException("Bad RIFF header.");
				}
				
				uint formType = m_reader.ReadUInt32();
				if(formType != k_MagicSDIC)
				{
					throw new BadDataException("RIFF file is not the correct type.");
				}
				
				try
				{
					m_entries = new List<KeyValuePair<int, string>>();
					ReadStringDictionary(bodyLength - 4);
				}
				finally
				{
					m_entries = null;
				}
			}
			catch (BadDataException)
			{
				throw;
			}
			catch (EndOfStreamException)
			{
				throw;
			}
		}
		
		
		/// <summary>
		/// bytesToRead counts down the outer body. Each chunk costs its 8-byte head, its body, and
		/// a pad byte when the body length is odd; e.g. a 13-byte body uses 8 + 13 + 1 = 22 bytes.
		/// </summary>
		private void ReadStringDictionary(uint bytesToRead)
		{
			while(bytesToRead > 0)
			{
				uint magic;
				uint bodyLength;
				bool foundChunk = ReadChunkHead(out magic, out bodyLength);
				bytesToRead -= RiffReader.k_chunkHeadLength;
				if(!foundChunk || bodyLength > bytesToRead)
				{
					throw new BadDataException("Bad chunk header.");
				}
				if(magic == k_MagicDICT)
				{
					ReadDictChunk(bodyLength);
				}
				else
				{
					// Skipping by Seek needs a seekable stream.
					m_reader.BaseStream.Seek(bodyLength, SeekOrigin.Current);
				}
				bytesToRead -= bodyLength;
				uint alignSize = bodyLength & 1;	// Chunks are padded to meet 2-byte alignment per RIFF spec
				m_reader.BaseStream.Seek(alignSize, SeekOrigin.Current);
				bytesToRead -= alignSize;
			}
		}
		
		
		/// <summary>
		/// A DICT body is an int32 encoding code (0 for UTF-8, 1 for UTF-16 little-endian), an
		/// int32 item count, then an int32 ID and a length-prefixed string for each item, with up
		/// to 3 padding bytes after the last item.
		/// </summary>
		private void ReadDictChunk(uint chunkBodyLength)
		{
			if(chunkBodyLength < 8)
			{
				throw new BadDataException("DICT chunk too small");
			}
			long chunkStart = m_reader.BaseStream.Position;
			int encodingEnum = m_reader.ReadInt32();
			int numItems = m_reader.ReadInt32();
			m_entries.Clear();
			if(m_entries.Capacity < numItems)
			{
				m_entries.Capacity = numItems;
			}
			System.Text.Encoding encoding = null;
			if(encodingEnum == 0)
			{
				encoding = System.Text.Encoding.UTF8;
			}
			else if(encodingEnum == 1)
			{
				encoding = System.Text.Encoding.Unicode;
			}
			else
			{
				throw new BadDataException("Unrecognized encoding identifier: " + encodingEnum.ToString());
			}
			// Decodes strings in the chunk's encoding from the shared stream; disposing this
			// reader would also close that stream.
			BinaryReader decoder = new BinaryReader(m_reader.BaseStream, encoding);
			while (numItems-- > 0)
			{
				int id = decoder.ReadInt32();
				string s = decoder.ReadString();
				m_entries.Add(new KeyValuePair<int, string>(id, s));
			}
			long readAmount = decoder.BaseStream.Position - chunkStart;
			long alignAmount = chunkBodyLength - readAmount;
			if(alignAmount < 0 || alignAmount > 3)
			{
				throw new BadDataException(string.Format("Expected {0} bytes in DICT chunk but read {1} in entries.", chunkBodyLength, readAmount));
			}
			// Reads the padding up to the declared body length, e.g. 13 bytes read in a 16-byte
			// body skips 3; the RIFF pad byte after an odd body is skipped by the caller.
			while(readAmount < chunkBodyLength)
			{
				++readAmount;
				decoder.ReadByte();
			}
			m_addDelegate(m_entries);
		}
	}
}
