/*
 * Directions Up, Down and Both, as held by IScreenBuffer.ScrollDirection.
 */
using System.Runtime.CompilerServices;

namespace AlsaVia.TerminalEmulation
{
	enum ScrollDirection
	{
		Up,
		Down,
		Both
	}
}
