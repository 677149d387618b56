/*
 * Single member Unused with value 0, equal to the type's default.
 */
using System.Runtime.CompilerServices;

namespace AlsaVia.TerminalEmulation
{
	enum ReservedState
	{
		Unused
	}
}
