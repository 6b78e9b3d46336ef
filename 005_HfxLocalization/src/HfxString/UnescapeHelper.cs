using System;
using System.Collections.Generic;


namespace HfxString
{
	/// <summary>
	/// Backslash escapes: "\\", "\n", "\r", "\t", "\uXXXX" (one UTF-16 unit) and "\UXXXXXXXX" (a
	/// code point). Any other escaped character is handed to a recovery.
	/// </summary>
	public static class UnescapeHelper
	{
		private const char k_escapeChar = '\\';
		
		
		public struct WriteResult
		{
			public enum ECode
			{
				/// <summary>The whole segment was written.</summary>
				Done,
				/// <summary>An escape runs past the end of the segment.</summary>
				EndOfInput,
				/// <summary>The recovery left an escape to the caller.</summary>
				Continuation,
				/// <summary>An escape has a character that is not a hex digit.</summary>
				BadEscape,
			}
			
			public ECode code;
			/// <summary>
			/// Characters read and written; unless code is Done, the index of the escape character
			/// that stopped the write.
			/// </summary>
			public int numRead;
			
			
			public WriteResult(ECode code, int numRead)
			{
				this.code = code;
				this.numRead = numRead;
			}
		}
		
		
		/// <summary>
		/// Writes the segment to writer with its escapes decoded. A code point that cannot be
		/// written is replaced by replaceCodePoint's string. For other escapes, recoverEscape gets
		/// the rest of the segment from the escape character on and returns how many characters it
		/// read, or 0 to stop with Continuation.
		/// </summary>
		public static WriteResult TryWriteUnescaped<TSeg, TWriter>(TSeg segment, TWriter writer, Func<TSeg, int, int, TSeg> createSegment, Func<int, string> replaceCodePoint, Func<TSeg, TWriter, int> recoverEscape)
			where TSeg : IReadOnlyList<char>
			where TWriter : ICharWriter
		{
			int count = segment.Count;
			int i = 0;
			while(i < count)
			{
				char c = segment[i];
				if(c != k_escapeChar)
				{
					writer.Write(c);
					++i;
					continue;
				}
				if(i + 1 >= count)
				{
					return new WriteResult(WriteResult.ECode.EndOfInput, i);
				}
				int numRead = 2;
				switch(segment[i + 1])
				{
					case k_escapeChar:
						writer.Write(k_escapeChar);
						break;
					case 'n':
						writer.Write('\n');
						break;
					case 'r':
						writer.Write('\r');
						break;
					case 't':
						writer.Write('\t');
						break;
					case 'u':
					case 'U':
						int numDigits = segment[i + 1] == 'u' ? 4 : 8;
						if(i + 2 + numDigits > count)
						{
							return new WriteResult(WriteResult.ECode.EndOfInput, i);
						}
						long value = 0;
						for(int j = i + 2; j < i + 2 + numDigits; ++j)
						{
							int digit = HexDigitValue(segment[j]);
							if(digit < 0)
							{
								return new WriteResult(WriteResult.ECode.BadEscape, i);
							}
							value = value * 16 + digit;
						}
						if(numDigits == 4)
						{
							writer.Write((char)value);
						}
						else if(value > 0x10ffff || (value >= 0xd800 && value <= 0xdfff))
						{
							Write(writer, replaceCodePoint((int)value));
						}
						else
						{
							Write(writer, char.ConvertFromUtf32((int)value));
						}
						numRead += numDigits;
						break;
					default:
						numRead = recoverEscape(createSegment(segment, i, count - i), writer);
						if(numRead <= 0)
						{
							return new WriteResult(WriteResult.ECode.Continuation, i);
						}
						break;
				}
				i += numRead;
			}
			return new WriteResult(WriteResult.ECode.Done, count);
		}
		
		
		/// <summary>
		/// The usual recovery: the escaped character is written as itself, so "\]" gives "]".
		/// </summary>
		public static int RecoverEscape<TSeg, TWriter>(TSeg escape, TWriter writer)
			where TSeg : IReadOnlyList<char>
			where TWriter : ICharWriter
		{
			writer.Write(escape[1]);
			return 2;
		}
		
		
		/// <summary>
		/// Index of the first value in s[startIndex, startIndex + count) that is not escaped, or -1.
		/// </summary>
		public static int IndexOfUnescaped(this string s, char value, int startIndex, int count)
		{
			int end = startIndex + count;
			for(int i = startIndex; i < end; ++i)
			{
				if(s[i] == k_escapeChar)
				{
					++i;
				}
				else if(s[i] == value)
				{
					return i;
				}
			}
			return -1;
		}
		
		
		private static void Write<TWriter>(TWriter writer, string s) where TWriter : ICharWriter
		{
			for(int i = 0; i < s.Length; ++i)
			{
				writer.Write(s[i]);
			}
		}
		
		
		private static int HexDigitValue(char c)
		{
			if(c >= '0' && c <= '9')
			{
				return c - '0';
			}
			if(c >= 'a' && c <= 'f')
			{
				return c - 'a' + 10;
			}
			if(c >= 'A' && c <= 'F')
			{
				return c - 'A' + 10;
			}
			return -1;
		}
	}
}
