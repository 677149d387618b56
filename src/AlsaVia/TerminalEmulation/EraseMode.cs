/*
 * Erase direction ToCursor (0) or ToEnd (1), passed to IScreenBuffer.EraseLine.
 */
using System.Runtime.CompilerServices;

namespace AlsaVia.TerminalEmulation
{
	enum EraseMode
	{
		ToCursor,
		ToEnd
	}
}
