/*
 * Single-callback contract that takes FileReceivingEventArgs and returns nothing.
 */
namespace AlsaVia.TerminalEmulation
{
	interface IFileReceiveHandler
	{
		void OnFileReceiving2(FileReceivingEventArgs e);
	}
}
