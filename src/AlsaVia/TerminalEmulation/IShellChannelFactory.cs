/*
 * Public factory that builds a ShellChannel from options and a column-by-row size; ITerminal.Bind
 * accepts it.
 */
namespace AlsaVia.TerminalEmulation
{
	public interface IShellChannelFactory
	{
		ShellChannel CreateShellChannel(TerminalOptions options, int columns, int rows);
	}
}
