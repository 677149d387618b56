/*
 * Event signature pairing a sender object with ErrorEventArgs.
 */
namespace AlsaVia.TerminalEmulation
{
	public delegate void ErrorEventHandler(object sender, ErrorEventArgs e);
}
