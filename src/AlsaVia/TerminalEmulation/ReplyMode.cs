/*
 * Two-state switch: Off (0, the default) or On (1).
 */
using System.Runtime.CompilerServices;

namespace AlsaVia.TerminalEmulation
{
	enum ReplyMode
	{
		Off,
		On
	}
}
