using System;
using System.ComponentModel;

namespace AlsaVia.TerminalEmulation
{
	// Provides data for a terminal error events.
	[Serializable]
	public class ErrorEventArgs : HandledEventArgs
	{
		// Exception.
		private Exception _exception;

		// Initializes a new instance of the ErrorEventArgs class.
		public ErrorEventArgs(Exception exception)
			:
			this(exception, false)
		{
		}

		// Initializes a new instance of the ErrorEventArgs class.
		public ErrorEventArgs(Exception exception, bool defaultHandledValue)
			:
			base(defaultHandledValue)
		{
			// The exception is stored as given, null included; Handled starts at
			// defaultHandledValue.
			_exception = exception;
		}

		// Gets the exception.
		public Exception Exception
		{
			get
			{
				return _exception;
			}
		}
	}
}
