using System.Collections.Generic;


namespace HfxString
{
	public static class NumericParseHelper
	{
		/// <summary>
		/// length is the number of characters read, 0 when there was no number; value is only
		/// meaningful when overflow is false.
		/// </summary>
		public struct DecodeResult<T>
		{
			public T value;
			public int length;
			public bool overflow;
		}
		
		
		/// <summary>
		/// Reads the decimal digits at the start of the segment as a non-negative int, e.g. "42]"
		/// gives 42 with length 2. Digits past int.MaxValue still count in length and set overflow.
		/// </summary>
		public static DecodeResult<int> DecodeDecimal<TSeg>(this TSeg segment) where TSeg : IReadOnlyList<char>
		{
			DecodeResult<int> result = new DecodeResult<int>();
			int count = segment.Count;
			while(result.length < count)
			{
				int digit = segment[result.length] - '0';
				if(digit < 0 || digit > 9)
				{
					break;
				}
				if(result.value > (int.MaxValue - digit) / 10)
				{
					result.overflow = true;
				}
				else
				{
					result.value = result.value * 10 + digit;
				}
				++result.length;
			}
			return result;
		}
	}
}
