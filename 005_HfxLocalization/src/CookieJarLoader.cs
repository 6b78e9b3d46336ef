/*
 * Parses a line-based text format into id/string pairs and adds them to a caller-supplied
 * collection. A line starting with "%%" ends the current item and may name the next item's ID as
 * "ID" followed by decimal digits. Every other line is unescaped into one shared StringBuilder,
 * and lines are joined with '\n'. FinishItem stores the built text under the current ID, or drops
 * it when no valid ID was read, and then empties the builder.
 */
using System;
using System.Collections.Generic;
using System.Text;

using HfxString;


namespace HfxLocalization
{
	public class CookieJarLoader
	{
		private const char k_endl = '\n';
		private int k_invalidId = -1;
		
		private const int k_bufferLength = 1024;
		
		private BufferedLineReader m_reader;
		private ICollection<KeyValuePair<int, string>> m_collection;
		private string m_fileName;
		private int m_currentId;
		private char[] m_buffer;
		private StringBuilder m_stringBuilder;
		/// <summary>
		/// Writes into m_stringBuilder, the same builder that Load's wrapper appends unescaped text
		/// to, so both feed one item's text.
		/// </summary>
		private System.IO.StringWriter m_stringWriter;
		
		
		public CookieJarLoader(System.IO.TextReader reader, ICollection<KeyValuePair<int, string>> collection, string fileName = null)
		{
			m_buffer = new char[k_bufferLength];
			m_reader = new BufferedLineReader(reader, m_buffer);
			m_fileName = fileName ?? string.Empty;
			m_collection = collection;
			m_currentId = k_invalidId;
			m_stringBuilder = new StringBuilder(k_bufferLength);
			m_stringWriter = new System.IO.StringWriter(m_stringBuilder);
		}
		
		
		public void Load()
		{
			// wantsNewLine is set when a line's unescaping ended on its last character; the next
			// line is then appended with no '\n' and is never taken as a "%%" header. wroteNothing
			// stops the first text line after a header from getting a leading '\n'.
			bool wantsNewLine = false;
			bool wroteNothing = true;
			StringBuilderWrapper wrappedSb = new StringBuilderWrapper(m_stringBuilder);
			
			while(m_reader.HaveData())
			{
				Subarray<char> line = m_reader.ReadLine();
				if(!wantsNewLine && "%%".CompareOrdinalToArraySegment(line, 2) == 0)
				{
					FinishItem();
					wroteNothing = true;
					// Skips blanks after "%%" and takes the next word; e.g. "%% ID42" yields
					// "ID42" and then the ID 42, while "%% ID 42" yields just "ID", sets no ID,
					// and the text that follows is dropped.
					Subarray<char> idField = new Subarray<char>(line.Array, line.Offset + 2, line.Count - 2).GetNextWordSegmentAfterDelimiters<Subarray<char>>(BasicLatinHelper.IsBlank, Subarray<char>.CreateSegment);
					if("ID".CompareToSubarray(idField, BasicLatinHelper.CompareIgnoringCase, 2) == 0)
					{
						NumericParseHelper.DecodeResult<int> dr = new Subarray<char>(idField.Array, idField.Offset + 2, idField.Count - 2).DecodeDecimal();
						if(dr.length > 0 && !dr.overflow)
						{
							m_currentId = dr.value;
						}
					}
				}
				else
				{
					if(!wantsNewLine && !wroteNothing)
					{
						m_stringWriter.Write(k_endl);
					}
					wantsNewLine = false;
					while(line.Count > 0)
					{
						char nextChar;
						UnescapeHelper.WriteResult wr = UnescapeHelper.TryWriteUnescaped<Subarray<char>, StringBuilderWrapper>(line, wrappedSb, Subarray<char>.CreateSegment, FixedStringCodePointReplacement.questionMark.Replace, UnescapeHelper.RecoverEscape<Subarray<char>, StringBuilderWrapper>);
						var numRead = wr.numRead;
						switch(wr.code)
						{
							case UnescapeHelper.WriteResult.ECode.EndOfInput:
								++numRead;
								if(wr.numRead == line.Count - 1)
								{
									wantsNewLine = true;
								}
								break;
							case UnescapeHelper.WriteResult.ECode.Continuation:
								nextChar = line.Array[line.Offset + wr.numRead + 1];
								++numRead;
								break;
							case UnescapeHelper.WriteResult.ECode.Done:
								break;
							default:
								numRead = line.Count;
								break;
						}
						line = new Subarray<char>(line.Array, line.Offset + numRead, line.Count - numRead);
					}
					wroteNothing = false;
				}
			}
			FinishItem();
		}
		
		
		/// <summary>
		/// The writer is flushed before the builder is read, and the ID is reset so text without a
		/// new header is not stored twice.
		/// </summary>
		private void FinishItem()
		{
			m_stringWriter.Flush();
			if(m_currentId != k_invalidId)
			{
				m_collection.Add(new KeyValuePair<int, string>(m_currentId, m_stringBuilder.ToString()));
				m_currentId = k_invalidId;
			}
			m_stringBuilder.Length = 0;
		}
	}
}
