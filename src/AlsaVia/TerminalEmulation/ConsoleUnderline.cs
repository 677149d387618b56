/*
 * Underline kinds None, Single and Double; IScreenBuffer.UnderlineStyle holds this type.
 */
using System;
using System.Runtime.CompilerServices;

namespace AlsaVia.TerminalEmulation
{
	public enum ConsoleUnderline
	{
		None,
		Single,
		Double
	}
}
