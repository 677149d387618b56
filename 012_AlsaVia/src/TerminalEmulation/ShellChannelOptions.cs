using System;

namespace AlsaVia.TerminalEmulation
{
	[Flags]
	public enum ShellChannelOptions
	{
		Shell = 1,
		Terminal = 2,
		RemoteExecute = 4,
		AwaitingPrompt = 8
	}
}
