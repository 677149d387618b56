/*
 * Bit flags for text styling that combine freely; for example, Bold|Underline equals 8 + 4 = 12.
 */
using System;
using System.Runtime.CompilerServices;

namespace AlsaVia.TerminalEmulation
{
	[Flags]
	public enum BlinkingText
	{
		LightColor = 1,
		Italic = 2,
		Underline = 4,
		Bold = 8,
		InverseColor = 0x10,
		LightBackColor = 0x20
	}
}
