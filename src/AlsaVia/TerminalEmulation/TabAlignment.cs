/*
 * Alignment choice: Left (0, the default), Center or Right.
 */
using System.Runtime.CompilerServices;

namespace AlsaVia.TerminalEmulation
{
	enum TabAlignment
	{
		Left,
		Center,
		Right
	}
}
