/*
 * Defines a telnet-specific connection error: the public message constructors record an
 * unclassifiable status, while internal constructors let code in the same assembly choose the
 * status.
 */
using System;

namespace AlsaVia.Net
{
	public class TelnetException : NetConnectionException
	{
		/// <summary>
		/// Unlike the other constructors, this one does not assign Status.
		/// </summary>
		public TelnetException()
			: base("Unspecified telnet error.")
		{
		}

		public TelnetException(string message)
			: this(message, NetConnectionExceptionStatus.UnclassifiableError)
		{
		}

		public TelnetException(string message, Exception inner)
			: this(message, inner, NetConnectionExceptionStatus.UnclassifiableError)
		{
		}

		internal TelnetException(string message, NetConnectionExceptionStatus status)
			: base(message)
		{
			base.Status = status;
		}

		internal TelnetException(string message, Exception inner, NetConnectionExceptionStatus status)
			: base(message, inner)
		{
			base.Status = status;
		}
	}
}
