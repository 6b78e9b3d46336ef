/*
 * Expands two placeholder forms in a range of a template string: "$[id]" takes the string with
 * that ID from the shared string table, and "%[n]" takes element n of an argument array. Both
 * accept a fallback after ':' ("$[id:text]", "%[n:text]"), and "$[id;text]" gives the fallback
 * without the missing-ID marker. A doubled escape ("$$", "%%") writes one literal escape
 * character, and an escape char that starts no valid placeholder is copied as it stands. The
 * public Expand methods build into one static StringBuilder that is reset at each call.
 */
using System;
using System.Text;
using HfxLocalization.Support;
using HfxString;


using UnityEngine;


namespace HfxLocalization.UI
{
	public static class TextLocalizationHelper
	{
		private const char k_EscapeChar = '$';
		private const char k_ArgEscapeChar = '%';
		private const char k_LocBracketLeft = '[';
		private const char k_LocBracketRight = ']';
		private const char k_FallbackSeparator = ':';
		private const char k_FallbackSeparatorSpecial = ';';
		
		private static readonly StringBuilder m_stringBuilder = new StringBuilder();
		private static readonly string[] m_EmptyArgList = new string[0];
		
		private static string m_LocalizationFallbackFormat = "<Missing_Id{0}>";
		private static string m_ArgumentFallbackFormat = "<Missing_Arg{0}>";
		
		
		public static string ExpandLocPlaceholders(string template)
		{
			return ExpandLocPlaceholders(template, 0, int.MaxValue);
		}
		
		
		/// <summary>
		/// A whole template with no '$' is returned as is; a partial range always yields a new
		/// string holding only that range.
		/// </summary>
		public static string ExpandLocPlaceholders(string template, int startIndex, int maxLength)
		{
			// See if any expansions are necessary
			if(startIndex == 0 && maxLength >= template.Length)
			{
				if(template.IndexOf(k_EscapeChar, startIndex) < 0)
				{
					return template;
				}
			}
			
			m_stringBuilder.Length = 0;
			return MakeLocalizedText(template, startIndex, maxLength, m_stringBuilder);
		}
		
		
		public static string ExpandArgumentPlaceholders(string template, string[] arguments)
		{
			return ExpandArgumentPlaceholders(template, 0, int.MaxValue, arguments);
		}
		
		
		public static string ExpandArgumentPlaceholders(string template, int startIndex, int maxLength, string[] arguments)
		{
			// See if any expansions are necessary
			if(startIndex == 0 && maxLength >= template.Length)
			{
				if(template.IndexOf(k_ArgEscapeChar, startIndex) < 0)
				{
					return template;
				}
			}
			
			m_stringBuilder.Length = 0;
			InsertArguments(template, startIndex, maxLength, m_stringBuilder, arguments);
			return m_stringBuilder.ToString();
		}
		
		
		/// <summary>
		/// Appends to sb and normally returns all of sb as a string. When the range is exactly one
		/// found "$[id...]" and sb was empty, the table's own string is returned; e.g. "$[12]"
		/// returns the entry for 12 itself.
		/// </summary>
		public static string MakeLocalizedText(string template, int startIndex, int maxLength, StringBuilder sb)
		{
			string s = BuildLocalizedTextAux(template, startIndex, maxLength, sb, true);
			return s ?? sb.ToString();
		}


		
		
		public static void InsertArguments(string template, int startIndex, int maxLength, StringBuilder sb, string[] arguments)
		{
			if(arguments == null)
			{
				arguments = m_EmptyArgList;
			}
			// The limit is computed in long so that startIndex + int.MaxValue cannot wrap, then
			// clamped to the template length.
			int limit = (int)Math.Min(template.Length, (long)startIndex + maxLength);
			int copyStart = startIndex;
			int nextEscapeIndex = template.IndexOf(k_ArgEscapeChar, startIndex, limit - copyStart);
			LoopLimiter limiter = new LoopLimiter(100);
			while(nextEscapeIndex >= 0)
			{
				sb.Append(template, copyStart, nextEscapeIndex - copyStart);
				copyStart = nextEscapeIndex;
				if(copyStart + 1 < limit)
				{
					switch(template[copyStart + 1])
					{
						case k_ArgEscapeChar:
							sb.Append(k_ArgEscapeChar);
							copyStart += 2;
							break;
						
						case k_LocBracketLeft:
							NumericParseHelper.DecodeResult<int> dr = new Substring(template, copyStart + 2, limit - (copyStart + 2)).DecodeDecimal();
							if(!dr.overflow && dr.length > 0)
							{
								int fallbackStart = copyStart + 2 + dr.length;
								int closeBracket = template.IndexOfUnescaped(k_LocBracketRight, fallbackStart, limit - fallbackStart);
								// Only ':' may follow the number here, so "%[2;x]" stays literal
								// text. An existing argument is appended; otherwise the fallback
								// text is appended, or a missing-argument marker when there is
								// none.
								if((closeBracket > fallbackStart && template[fallbackStart] == k_FallbackSeparator)
									|| closeBracket == fallbackStart)
								{
									copyStart = closeBracket + 1;
									if(dr.value < arguments.Length)
									{
										sb.Append(arguments[dr.value]);
									}
									else if(template[fallbackStart] == k_FallbackSeparator)
									{
										StringBuilderWrapper wrappedSb = new StringBuilderWrapper(sb);
										Substring fallback = new Substring(template, fallbackStart + 1, closeBracket - (fallbackStart + 1));
										UnescapeHelper.TryWriteUnescaped(fallback, wrappedSb, Substring.CreateSegment, FixedStringCodePointReplacement.questionMark.Replace, UnescapeHelper.RecoverEscape<Substring, StringBuilderWrapper>);
									}
									else
									{
										sb.Append(string.Format(m_ArgumentFallbackFormat, dr.value));
									}
								}
							}
							break;
						
						default:
							break;
					}
				}
				// When no placeholder matched, copyStart stays on the escape char. Searching from
				// one past it keeps the loop moving, and that char is later copied literally; e.g.
				// "50% off" copies "50", finds no further '%', then appends "% off".
				int lastSafeIndex = Math.Max(copyStart, nextEscapeIndex + 1);
				nextEscapeIndex = template.IndexOf(k_ArgEscapeChar, lastSafeIndex, limit - lastSafeIndex);
			}
			
			sb.Append(template, copyStart, limit - copyStart);
		}


		
		
		private static string BuildLocalizedTextAux(string template, int startIndex, int maxLength, StringBuilder sb, bool returnExistingStringIfPossible)
		{
			int limit = (int)Math.Min(template.Length, (long)startIndex + maxLength);
			int copyStart = startIndex;
			int nextEscapeIndex = template.IndexOf(k_EscapeChar, startIndex, limit - copyStart);
			LoopLimiter limiter = new LoopLimiter(100);
			string result = null;
			while(nextEscapeIndex >= 0)
			{
				sb.Append(template, copyStart, nextEscapeIndex - copyStart);
				copyStart = nextEscapeIndex;
				if(copyStart + 1 < limit)
				{
					switch(template[copyStart + 1])
					{
						case k_EscapeChar:
							sb.Append(k_EscapeChar);
							copyStart += 2;
							break;
						
						case k_LocBracketLeft:
							NumericParseHelper.DecodeResult<int> dr = new Substring(template, copyStart + 2, limit - (copyStart + 2)).DecodeDecimal();
							if(!dr.overflow && dr.length > 0)
							{
								int fallbackStart = copyStart + 2 + dr.length;
								int closeBracket = template.IndexOfUnescaped(k_LocBracketRight, fallbackStart, limit - fallbackStart);
								int fallbackLength = closeBracket - fallbackStart;
								// Both ':' and ';' may follow the ID here, and tryReturnString is
								// set only when the placeholder ends exactly at the limit.
								if(fallbackLength == 0 || (fallbackLength > 0 && (template[fallbackStart] == k_FallbackSeparator || template[fallbackStart] == k_FallbackSeparatorSpecial)))
								{
									copyStart = closeBracket + 1;
									bool tryReturnString = returnExistingStringIfPossible && copyStart == limit;
									result = EndLocSequence(dr.value, sb, new Substring(template, fallbackStart, fallbackLength), tryReturnString);
								}
							}
							break;
						
						default:
							break;
					}
				}
				int lastSafeIndex = Math.Max(copyStart, nextEscapeIndex + 1);
				nextEscapeIndex = template.IndexOf(k_EscapeChar, lastSafeIndex, limit - lastSafeIndex);
			}
			
			sb.Append(template, copyStart, limit - copyStart);
			return result;
		}
		
		
		/// <summary>
		/// A found string is appended. For a missing ID 7, "$[7]" gives "&lt;Missing_Id7&gt;",
		/// "$[7:Hello]" gives "&lt;Missing_Id7&gt; Hello" and "$[7;Hello]" gives only "Hello";
		/// fallback text passes through the unescaper.
		/// </summary>
		private static string EndLocSequence(int stringId, StringBuilder sb, Substring fallback, bool tryReturnString)
		{
			string locStr = LocalizationSelector.stringTable.GetItem(stringId);
			if(locStr != null)
			{
				// The table string can be returned directly only when nothing precedes it in sb.
				tryReturnString &= sb.Length == 0;
				sb.Append(locStr);
				if(tryReturnString)
				{
					return locStr;
				}
			}
			else
			{
				if(fallback.length == 0 || fallback[0] != k_FallbackSeparatorSpecial)
				{
					sb.Append(string.Format(m_LocalizationFallbackFormat, stringId));
					if(fallback.length > 1 && fallback[0] == k_FallbackSeparator)
					{
						sb.Append(' ');
					}
				}
				if(fallback.length > 1)
				{
					StringBuilderWrapper wrappedSb = new StringBuilderWrapper(sb);
					UnescapeHelper.TryWriteUnescaped(new Substring(fallback, 1, fallback.length - 1), wrappedSb, Substring.CreateSegment, FixedStringCodePointReplacement.questionMark.Replace, UnescapeHelper.RecoverEscape<Substring, StringBuilderWrapper>);
				}
			}
			return null;
		}
	}
}
