/*
 * Screen model contract. Margins, size, history limit and erase mode are read-only, while the
 * scroll region, style and mode settings can be written. Its methods move the cursor, write
 * characters, clear, copy and erase regions or lines, and raise action requests or status reports.
 * Column arguments come before row arguments throughout.
 */
namespace AlsaVia.TerminalEmulation
{
	interface IScreenBuffer
	{
		EraseMode EraseMode { get; }
		int ScrollTop { get; set; }
		int ScrollBottom { get; set; }
		ConsoleUnderline UnderlineStyle { get; set; }
		ScrollDirection ScrollDirection { get; set; }
		CursorStyle CursorStyle { get; set; }
		bool AutoWrapEnabled { get; set; }
		bool OriginMode { get; set; }
		LineStyle LineStyle { get; set; }
		int BottomMargin { get; }
		int Width { get; }
		int LeftMargin { get; }
		int RightMargin { get; }
		int TopMargin { get; }
		int Height { get; }
		int MaxHistory { get; }

		void MoveCursor(int column, int row);
		void SetScrollRegion(int top, int bottom);
		void WriteCharacter(char character);
		void ClearRegion(int left, int top, int right, int bottom);
		/// <summary>
		/// The source is given by its four edges, but the target only by its top-left corner, so
		/// the copied size comes from the source.
		/// </summary>
		void CopyRegion(int sourceLeft, int sourceTop, int sourceRight, int sourceBottom, int targetLeft, int targetTop);
		void ClearScreen(ClearMode mode);
		void EraseLine(EraseMode mode, bool selective);
		void RequestAction(ActionRequestEventArgs e);
		void ReportStatus(ReportType type);
	}
}
