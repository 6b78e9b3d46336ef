namespace HfxString
{
	/// <summary>
	/// Stands one fixed string in for any code point that cannot be written.
	/// </summary>
	public class FixedStringCodePointReplacement
	{
		public static readonly FixedStringCodePointReplacement questionMark = new FixedStringCodePointReplacement("?");
		
		private string m_replacement;
		
		
		public FixedStringCodePointReplacement(string replacement)
		{
			m_replacement = replacement;
		}
		
		
		public string Replace(int codePoint)
		{
			return m_replacement;
		}
	}
}
