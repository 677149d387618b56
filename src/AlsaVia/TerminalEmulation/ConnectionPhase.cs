/*
 * Two-state phase where Inactive is 0 and therefore the default value.
 */
using System.Runtime.CompilerServices;

namespace AlsaVia.TerminalEmulation
{
	enum ConnectionPhase
	{
		Inactive,
		Active
	}
}
