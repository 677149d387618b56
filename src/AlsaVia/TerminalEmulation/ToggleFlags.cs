/*
 * Flags with None = 0 and Enabled = 1 as the single bit.
 */
using System;
using System.Runtime.CompilerServices;

namespace AlsaVia.TerminalEmulation
{
	[Flags]
	enum ToggleFlags
	{
		None,
		Enabled
	}
}
