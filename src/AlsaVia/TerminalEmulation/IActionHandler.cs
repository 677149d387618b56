/*
 * Handler contract to reset, activate, handle action requests, flush, and fill in the cursor
 * column and row by ref.
 */
namespace AlsaVia.TerminalEmulation
{
	interface IActionHandler
	{
		void Reset();
		void Activate();
		void HandleAction(ActionRequestEventArgs e);
		void Flush();
		void ReadCursorPosition(ref int column, ref int row);
	}
}
