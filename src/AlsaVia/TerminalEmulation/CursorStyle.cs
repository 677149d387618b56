/*
 * Cursor shapes Block, Underscore and Bar, as held by IScreenBuffer.CursorStyle.
 */
using System.Runtime.CompilerServices;

namespace AlsaVia.TerminalEmulation
{
	enum CursorStyle
	{
		Block,
		Underscore,
		Bar
	}
}
