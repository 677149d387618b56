/*
 * Six slots, G0 through G5, whose values 0 to 5 match their digits.
 */
using System.Runtime.CompilerServices;

namespace AlsaVia.TerminalEmulation
{
	enum CharsetSlot
	{
		G0,
		G1,
		G2,
		G3,
		G4,
		G5
	}
}
