/*
 * Holds the one shared StringTable that placeholder expansion looks up.
 */
namespace HfxLocalization
{
	public static class LocalizationSelector
	{
		private static StringTable m_stringTable = new StringTable();
		
		
		public static StringTable stringTable
		{
			get { return m_stringTable; }
		}
	}
}
