/*
 * Exception type that wraps another exception and keeps it as the inner exception.
 */
using System;

namespace AlsaVia;

internal class WrappedException : Exception
{
	/// <summary>
	/// Reuses the inner exception's message; passing null throws NullReferenceException.
	/// </summary>
	public WrappedException(Exception innerException)
		: this(innerException.Message, innerException)
	{
	}

	public WrappedException(String message, Exception innerException)
		: base(message, innerException)
	{
	}
}
