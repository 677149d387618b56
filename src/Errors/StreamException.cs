/*
 * Exception with a message constructor for internal callers and a protected null-message
 * constructor for subclasses.
 */
using System;

namespace Errors
{
	class StreamException : Exception
	{
		protected StreamException() : base(null)
		{
		}

		internal StreamException(string message) : base(message)
		{
		}
	}
}
