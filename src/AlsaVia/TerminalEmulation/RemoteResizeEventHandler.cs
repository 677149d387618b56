/*
 * Event signature for ITerminal.RemoteResize, passing the sender and RemoteResizeEventArgs.
 */
namespace AlsaVia.TerminalEmulation
{
	public delegate void RemoteResizeEventHandler(object sender, RemoteResizeEventArgs e);
}
