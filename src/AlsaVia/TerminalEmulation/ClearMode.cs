/*
 * Clear scope Cursor, Line or Screen, as taken by IScreenBuffer.ClearScreen.
 */
using System.Runtime.CompilerServices;

namespace AlsaVia.TerminalEmulation
{
	enum ClearMode
	{
		Cursor,
		Line,
		Screen
	}
}
