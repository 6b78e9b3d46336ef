using System.Text;


namespace HfxString
{
	/// <summary>
	/// Appends what UnescapeHelper writes to a StringBuilder.
	/// </summary>
	public struct StringBuilderWrapper : ICharWriter
	{
		private StringBuilder m_builder;
		
		
		public StringBuilderWrapper(StringBuilder builder)
		{
			m_builder = builder;
		}
		
		
		public void Write(char c)
		{
			m_builder.Append(c);
		}
	}
}
