/*
 * Flags whose LightColor = 1 and Bold = 8 match BlinkingText's members of the same names.
 */
using System;
using System.Runtime.CompilerServices;

namespace AlsaVia.TerminalEmulation
{
	[Flags]
	public enum SelectGraphicRendition1
	{
		LightColor = 1,
		Bold = 8
	}
}
