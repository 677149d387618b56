/*
 * Values 1, 2, 4 and 8 are distinct bits, although the enum lacks [Flags].
 */
using System.Runtime.CompilerServices;

namespace AlsaVia.TerminalEmulation
{
	enum LineStyle
	{
		Horizontal = 1,
		Vertical = 2,
		Diagonal = 4,
		Outline = 8
	}
}
