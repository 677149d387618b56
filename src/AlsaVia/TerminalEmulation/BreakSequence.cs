/*
 * Public break choice: Default is 0, then Telnet, SSH and control-key variants from 1 to 6.
 */
namespace AlsaVia.TerminalEmulation
{
	public enum BreakSequence
	{
		Default,
		TelnetBreakCommand,
		TelnetBreakCode,
		SshBreakCommand,
		ControlC,
		ControlX,
		ControlZ
	}
}
