namespace HfxString
{
	/// <summary>
	/// Character tests for the Basic Latin block only; other characters are left as they are.
	/// </summary>
	public static class BasicLatinHelper
	{
		public static bool IsBlank(char c)
		{
			return c == ' ' || c == '\t';
		}
		
		
		/// <summary>
		/// Compares with 'A'-'Z' folded to 'a'-'z'.
		/// </summary>
		public static int CompareIgnoringCase(char a, char b)
		{
			return ToLower(a) - ToLower(b);
		}
		
		
		private static char ToLower(char c)
		{
			return (c >= 'A' && c <= 'Z') ? (char)(c + ('a' - 'A')) : c;
		}
	}
}
