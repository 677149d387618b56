/*
 * Mouse handling: Disabled (0, the default), Normal or Tracking.
 */
using System.Runtime.CompilerServices;

namespace AlsaVia.TerminalEmulation
{
	enum MouseMode
	{
		Disabled,
		Normal,
		Tracking
	}
}
