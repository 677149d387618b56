/*
 * Two column widths, with Narrow as 0 and therefore the default value.
 */
using System.Runtime.CompilerServices;

namespace AlsaVia.TerminalEmulation
{
	enum ColumnMode
	{
		Narrow,
		Wide
	}
}
