/*
 * Combinable bit flags choosing how a shell channel runs.
 */
using System;

namespace AlsaVia.TerminalEmulation
{
	[Flags]
	public enum ShellChannelOptions
	{
		Shell = 1,
		Terminal = 2,
		RemoteExecute = 4,
		AwaitingPrompt = 8,
		/// <summary>
		/// Sets both the Shell and Terminal bits, giving value 3.
		/// </summary>
		EmulateDumbTerminal = Shell | Terminal,
		// Answered by ShellChannel.HasFlag from ForceTelnetSendEscapeCr.
		TelnetTranslateLocalEcho = 0x100000
	}
}
