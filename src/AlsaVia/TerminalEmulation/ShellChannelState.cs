/*
 * Public connection state: NotConnected (0, the default) or Connected.
 */
namespace AlsaVia.TerminalEmulation
{
	public enum ShellChannelState
	{
		NotConnected,
		Connected
	}
}
