namespace HfxString
{
	/// <summary>
	/// Where UnescapeHelper writes the characters it decodes.
	/// </summary>
	public interface ICharWriter
	{
		void Write(char c);
	}
}
