using System;
using System.IO;


namespace HfxString
{
	/// <summary>
	/// Reads a text line by line into one char buffer. ReadLine returns the line without its "\n"
	/// or "\r\n" as a view into the buffer, valid until the next call. A line longer than the
	/// buffer moves the reader to a buffer twice as large.
	/// </summary>
	public class BufferedLineReader
	{
		private TextReader m_reader;
		private char[] m_buffer;
		private int m_start;
		private int m_end;
		private bool m_endOfInput;
		
		
		public BufferedLineReader(TextReader reader, char[] buffer)
		{
			m_reader = reader;
			m_buffer = buffer;
		}
		
		
		public bool HaveData()
		{
			if(m_start == m_end)
			{
				Fill();
			}
			return m_start < m_end;
		}
		
		
		public Subarray<char> ReadLine()
		{
			int scanned = m_start;
			while(true)
			{
				int lineEnd = Array.IndexOf(m_buffer, '\n', scanned, m_end - scanned);
				if(lineEnd >= 0)
				{
					return TakeLine(lineEnd, lineEnd + 1);
				}
				if(m_endOfInput)
				{
					// The last line has no line end.
					return TakeLine(m_end, m_end);
				}
				int numScanned = m_end - m_start;
				Fill();
				scanned = m_start + numScanned;
			}
		}
		
		
		private Subarray<char> TakeLine(int lineEnd, int next)
		{
			int start = m_start;
			m_start = next;
			if(lineEnd > start && m_buffer[lineEnd - 1] == '\r')
			{
				--lineEnd;
			}
			return new Subarray<char>(m_buffer, start, lineEnd - start);
		}
		
		
		/// <summary>
		/// Moves the unread characters to the front of the buffer and reads more after them.
		/// </summary>
		private void Fill()
		{
			if(m_endOfInput)
			{
				return;
			}
			int numUnread = m_end - m_start;
			char[] target = m_buffer;
			if(numUnread == m_buffer.Length)
			{
				target = new char[m_buffer.Length * 2];
			}
			Array.Copy(m_buffer, m_start, target, 0, numUnread);
			m_buffer = target;
			m_start = 0;
			m_end = numUnread;
			int numRead = m_reader.Read(m_buffer, m_end, m_buffer.Length - m_end);
			m_endOfInput = numRead == 0;
			m_end += numRead;
		}
	}
}
