/*
 * Single-callback contract that takes FileSendingEventArgs and returns nothing.
 */
namespace AlsaVia.TerminalEmulation
{
	interface IFileSendHandler
	{
		void OnFileSending2(FileSendingEventArgs e);
	}
}
