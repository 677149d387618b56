/*
 * Combinable save flags with None as 0; for example, SaveHistory|DoNotHideCursor equals 5.
 */
using System;

namespace AlsaVia.TerminalEmulation
{
	[Flags]
	public enum TerminalCaptureOptions
	{
		None = 0,
		DoNotHideCursor = 1,
		SaveTerminalResolution = 2,
		SaveHistory = 4
	}
}
