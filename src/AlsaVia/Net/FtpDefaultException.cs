/*
 * An exception type with no message, inner exception or extra data.
 */
using System;

namespace AlsaVia.Net
{
	internal class FtpDefaultException : Exception
	{
		public FtpDefaultException()
		{
		}
	}
}
