/*
 * Extends both IDisposable and ITerminal with exception logging, activation, a logger owner, and
 * byte or formatted-text log writes at a LogLevel.
 */
using System;

namespace AlsaVia.TerminalEmulation
{
	interface ILoggingTerminal : IDisposable, ITerminal
	{
		void LogException(Exception exception);
		void Activate();
		IVerboseLoggerOwner LoggerOwner { get; }

		/// <summary>
		/// Logs count bytes of data starting at offset, together with an area name and a message.
		/// </summary>
		void WriteLogBytes(LogLevel level, string area, string message, byte[] data, int offset, int count);
		void WriteLogFormat(LogLevel level, string area, string format, params object[] args);
	}
}
