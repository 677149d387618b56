/*
 * Internal exception types: a bare signal and a wrapper that reuses another exception's message
 * and keeps it as inner.
 */
using System;

internal class InternalSignalException : Exception
{
	public InternalSignalException()
	{ }
}

internal class InternalWrapperException : Exception
{
	public InternalWrapperException(Exception ex)
		: base(ex.Message, ex)
	{ }
}
