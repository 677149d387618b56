/*
 * Event signature used by ITerminal.ActionRequested, passing the sender plus
 * ActionRequestEventArgs.
 */
namespace AlsaVia.TerminalEmulation
{
	public delegate void ActionRequestEventHandler(object sender, ActionRequestEventArgs e);
}
