/*
 * Exception for malformed input data, used by the RIFF dictionary loader.
 */
using System;


namespace HfxLocalization.Support
{
	public class BadDataException : Exception
	{
		public BadDataException(string message) : base(message)
		{
		}
	}
}
