/*
 * Names the function-key schemes; CommonExtended, as member zero, is the default.
 */
namespace AlsaVia.TerminalEmulation
{
	public enum FunctionKeysMode
	{
		CommonExtended,
		Common,
		Linux,
		XtermR6,
		VT400,
		VT100Plus,
		Sco,
		CommonAlternative,
		VT52,
		LinuxAlternative,
		ScoAlternative,
		Wyse60,
		HpUx,
		Pick,
		Xterm
	}
}
