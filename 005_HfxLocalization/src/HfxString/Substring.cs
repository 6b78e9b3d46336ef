using System.Collections;
using System.Collections.Generic;


namespace HfxString
{
	/// <summary>
	/// A read-only view of length characters of realString starting at realStartIndex, so text can
	/// be cut into pieces without copying. Index 0 is the first character of the view.
	/// </summary>
	public struct Substring : IReadOnlyList<char>
	{
		public static readonly Substring Empty = new Substring(string.Empty);
		
		private readonly string m_string;
		private readonly int m_startIndex;
		private readonly int m_length;
		
		
		public Substring(string s) : this(s, 0, s.Length)
		{
		}
		
		
		public Substring(string s, int start, int length)
		{
			m_string = s;
			m_startIndex = start;
			m_length = length;
		}
		
		
		/// <summary>
		/// start is counted from the start of ss, not of the whole string.
		/// </summary>
		public Substring(Substring ss, int start, int length) : this(ss.m_string, ss.m_startIndex + start, length)
		{
		}
		
		
		public string realString { get { return m_string; } }
		public int realStartIndex { get { return m_startIndex; } }
		public int length { get { return m_length; } }
		
		public char this[int index] { get { return m_string[m_startIndex + index]; } }
		
		int IReadOnlyCollection<char>.Count { get { return m_length; } }
		
		
		/// <summary>
		/// The segment factory handed to the HfxString helpers.
		/// </summary>
		public static Substring CreateSegment(Substring source, int start, int length)
		{
			return new Substring(source, start, length);
		}
		
		
		public IEnumerator<char> GetEnumerator()
		{
			for(int i = 0; i < m_length; ++i)
			{
				yield return m_string[m_startIndex + i];
			}
		}
		
		
		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
