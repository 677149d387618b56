/*
 * Names three shell modes; Prompt, member zero, is the default.
 */
namespace AlsaVia.TerminalEmulation
{
	public enum ShellMode
	{
		Prompt,
		WellKnownShell,
		RawShell
	}
}
