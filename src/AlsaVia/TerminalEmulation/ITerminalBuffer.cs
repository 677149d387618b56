/*
 * Extends IScreenBuffer with a page number, visible rows, a SyncRoot lock object, screen-changed
 * and resize events, cell arrays, text writing and extraction, and insertion or deletion of lines
 * and characters.
 */
using System;
using System.Text;

namespace AlsaVia.TerminalEmulation
{
	interface ITerminalBuffer : IScreenBuffer
	{
		int PageNumber { get; }
		int VisibleRows { get; }
		object SyncRoot { get; }
		IActionHandler ActionHandler { get; set; }

		event EventHandler ScreenChanged;
		event EventHandler BufferResized;

		TerminalCell[] Cells { get; }
		TerminalCell[] GetLineCells(int row);

		void WriteText(string text);
		/// <summary>
		/// Appends one row's cells, from startColumn to endColumn, to the caller's StringBuilder.
		/// </summary>
		void ExtractText(int row, int startColumn, int endColumn, System.Text.StringBuilder output);
		void ScrollUp();
		void ScrollDown();
		void InsertLine();
		void DeleteLine();
		void InsertCharacters();
		void DeleteCharacters();
	}
}
