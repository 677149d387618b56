/*
 * Wraps another exception, reusing its message and keeping it as inner.
 */
using System;

namespace AlsaVia.Net
{
	internal class FtpWrappingException : Exception
	{
		public FtpWrappingException(Exception innerException) : base(innerException.Message, innerException)
		{
		}
	}
}
