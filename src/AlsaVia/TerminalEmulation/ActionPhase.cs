/*
 * Ordinal phases First, Second and Third, with default values 0 to 2.
 */
using System.Runtime.CompilerServices;

namespace AlsaVia.TerminalEmulation
{
	enum ActionPhase
	{
		First,
		Second,
		Third
	}
}
