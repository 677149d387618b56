/*
 * Side flags where None is 0 and All equals Left|Right|Top, that is 1 + 2 + 4 = 7.
 */
using System;
using System.Runtime.CompilerServices;

namespace AlsaVia.TerminalEmulation
{
	[Flags]
	enum CharacterSetFlags
	{
		None,
		Left,
		Right = 2,
		Top = 4,
		All = 7
	}
}
