namespace BelroLix.Core
{
	/// <summary>
	/// How a POST body is encoded.
	/// </summary>
	public enum EContentType
	{
		URL_ENCODED,
	}
}
