/*
 * Exception whose message only code in this assembly can set.
 */
using System;

namespace AlsaVia.Compression
{
	class CompressionException : Exception
	{
		protected CompressionException() : base(null)
		{
		}

		internal CompressionException(string message) : base(message)
		{
		}
	}
}
