/*
 * Event signature for ITerminal.DataReceived, carrying the sender and DataReceivedEventArgs.
 */
namespace AlsaVia.TerminalEmulation
{
	public delegate void DataReceivedEventHandler(object sender, DataReceivedEventArgs e);
}
