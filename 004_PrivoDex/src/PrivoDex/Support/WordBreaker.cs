using System;
using System.Collections.Generic;
using PrivoDex.Support;

namespace PrivoDex.Support
{
	/// <summary>
	/// Splits text into lines by asking an ITextWidth for each candidate's width, shrinking the
	/// candidate until it fits or falls back to a hard break.
	/// </summary>
	internal class WordBreaker
	{
		public WordBreaker(ITextWidth textWidth)
		{
			m_textWidth = textWidth;
		}
		
		private ITextWidth m_textWidth;
		
		
		// String values that are considered whitespace by the break algorithm
		private static string k_whitespaceString = " \t";
		
		
		/// <summary>
		/// Break the substring into a list of substrings that either have no whitespace
		/// at the end, or are a single character in length.
		/// </summary>
		/// <param name="ss">the substring to break</param>
		/// <param name="maxWidth">the maximum width allowed for any resultant substring</param>
		/// <returns>list of substrings</returns>
		public List<Substring> BreakIntoLines(Substring ss, float maxWidth)
		{
			int discardLength;
			// The concatenated length is only needed internally, so it is discarded here.
			return InternalBreakIntoSubstring(ss, maxWidth, out discardLength);
		}
		
		
		/// <summary>
		/// Break the substring into a list of lines. Which are split either at
		/// the last whitespace, or the (width) limit imposed. The lines returned from this
		/// algorithm are guaranteed to always be withing the maxWidth supplied.
		/// </summary>
		/// <param name="ss">string to break into lines</param>
		/// <param name="maxWidth">maximum width a line should be</param>
		/// <param name="resultLength">length of the concatenated substrings</param>
		/// <returns>List of substrings</returns>
		private List<Substring> InternalBreakIntoSubstring(Substring ss, float maxWidth, out int resultLength)
		{
			List<Substring> ssl = new List<Substring>();
			int start = 0;
			int end = ss.length;
			
			resultLength = 0;
			
			// loop until we break up the whole string
			do
			{
				// get a substring to check
				Substring ssub = new Substring(ss, start, end);
				// Width is measured for the whole remaining text first, so text that already fits
				// comes back as a single line.
				float substringWidth = m_textWidth.GetStringWidth(ssub);
				
				// either the string fits into the width, or it couldn't be broken up
				// because it has no whitespace
				if (substringWidth <= maxWidth || end <= 1)
				{
					// the width fits, so we have our line; skip the leading
					// whitespace of the next one
					ssl.Add(ssub);
					
					// Leading whitespace skipped after a line is not counted in resultLength, so
					// it can be smaller than ss.length.
					resultLength += end;
					start += end;
					// advance over whitespace
					for(; start < ss.length && k_whitespaceString.IndexOf(ss[start]) != -1; ++start) { };
					// The next candidate is always the whole remainder, which is then shrunk again
					// from its end.
					end = ss.length - start;
					continue;
				}
				
				// too wide, so find a break point
				// first, walk back to the last whitespace, then strip the whitespace
				// off the end of the line, so the result aligns nicely when both
				// left and right justify is set.
				int oldEnd = end;
				// Walk back to the last whitespace; index 0 is never tested, so a leading space
				// alone cannot cause a break.
				for(; end > 1 && k_whitespaceString.IndexOf(ss[start+end-1]) == -1; --end) { }
				// reset to the original/default if no acceptable whitespace found
				if (end == 1)
				{
					// No whitespace found: retry one character shorter than the failed candidate,
					// so a single long word is cut character by character until it fits or end
					// reaches 1.
					end = oldEnd-1;
					continue;
				}
				
				// we walk from the back, until we find a word that has whitespace preceding it.
				for(; end > 1 && k_whitespaceString.IndexOf(ss[start+end-1]) != -1; --end) { }
				
				// now we either have an end with a non-whitespace, or just 1 character
			} while (start < ss.length);
			
			return ssl;
		}
		
	}
}
