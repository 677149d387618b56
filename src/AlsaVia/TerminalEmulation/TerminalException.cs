using System;

namespace AlsaVia.TerminalEmulation
{
	/// <summary>
	/// The exception thrown by the terminal emulation, scripting and file transfers; Status tells
	/// what kind of failure it was.
	/// </summary>
	public class TerminalException : Exception
	{
		private readonly TerminalExceptionStatus status;

		public TerminalException(string message)
			: this(TerminalExceptionStatus.UnclassifiableError, message, null)
		{
		}

		public TerminalException(string message, Exception innerException)
			: this(TerminalExceptionStatus.UnclassifiableError, message, innerException)
		{
		}

		public TerminalException(TerminalExceptionStatus status, string message)
			: this(status, message, null)
		{
		}

		public TerminalException(TerminalExceptionStatus status, string message, Exception innerException)
			: base(message, innerException)
		{
			this.status = status;
		}

		public TerminalExceptionStatus Status
		{
			get { return status; }
		}
	}
}
