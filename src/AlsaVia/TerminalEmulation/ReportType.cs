/*
 * Numbering starts at Primary = 1, so 0 is no member; IScreenBuffer.ReportStatus takes this type.
 */
using System.Runtime.CompilerServices;

namespace AlsaVia.TerminalEmulation
{
	enum ReportType
	{
		Primary = 1,
		Secondary,
		Tertiary,
		Quaternary
	}
}
