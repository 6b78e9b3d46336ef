using System;


namespace HfxString
{
	/// <summary>
	/// Compares and splits strings against character segments without copying them.
	/// </summary>
	public static class SegmentExtensions
	{
		private static readonly Comparison<char> s_compareOrdinal = CompareOrdinal;
		
		
		/// <summary>
		/// Compares the first length characters of s and segment; when one side ends first, the
		/// shorter one sorts first.
		/// </summary>
		public static int CompareToSubarray(this string s, Subarray<char> segment, Comparison<char> comparison, int length)
		{
			for(int i = 0; i < length; ++i)
			{
				bool inString = i < s.Length;
				bool inSegment = i < segment.Count;
				if(!inString || !inSegment)
				{
					return (inString ? 1 : 0) - (inSegment ? 1 : 0);
				}
				int result = comparison(s[i], segment[i]);
				if(result != 0)
				{
					return result;
				}
			}
			return 0;
		}
		
		
		public static int CompareOrdinalToArraySegment(this string s, Subarray<char> segment, int length)
		{
			return s.CompareToSubarray(segment, s_compareOrdinal, length);
		}
		
		
		/// <summary>
		/// Skips the delimiters at the start of segment and returns the word that follows, up to the
		/// next delimiter; empty when only delimiters remain.
		/// </summary>
		public static TSeg GetNextWordSegmentAfterDelimiters<TSeg>(this Subarray<char> segment, Predicate<char> isDelimiter, Func<Subarray<char>, int, int, TSeg> createSegment)
		{
			int start = 0;
			while(start < segment.Count && isDelimiter(segment[start]))
			{
				++start;
			}
			int end = start;
			while(end < segment.Count && !isDelimiter(segment[end]))
			{
				++end;
			}
			return createSegment(segment, start, end - start);
		}
		
		
		private static int CompareOrdinal(char a, char b)
		{
			return a - b;
		}
	}
}
