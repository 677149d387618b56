/*
 * Public choice between Backspace, the zero default, and Del for that key.
 */
namespace AlsaVia.TerminalEmulation
{
	public enum BackspaceSequence
	{
		Backspace,
		Del
	}
}
