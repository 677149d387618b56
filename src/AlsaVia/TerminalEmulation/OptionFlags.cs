/*
 * Six single-bit flags from 1 to 0x20; for example, Option1|Option3 equals 5.
 */
using System;
using System.Runtime.CompilerServices;

namespace AlsaVia.TerminalEmulation
{
	[Flags]
	enum OptionFlags
	{
		Option1 = 1,
		Option2 = 2,
		Option3 = 4,
		Option4 = 8,
		Option5 = 0x10,
		Option6 = 0x20
	}
}
