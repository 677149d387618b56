using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.Collections;
using System.IO;
using System.Security;
using AlsaVia.TerminalEmulation.Interop;

namespace AlsaVia.TerminalEmulation
{
	/// <summary>
	/// Character grid of a terminal: the active and alternate cell arrays, the scrollback history,
	/// cursor, scroll region, tab stops and selection. All mutable state is guarded by syncRoot;
	/// changed cells are drawn through the renderer and mirrored to the optional console screen.
	/// </summary>
	class TerminalScreen2 : IScreenBuffer, ITerminalBuffer
	{
		/// <summary>
		/// Negative sentinel. Code tests "selectionMode &lt; 0" for "no selection", so real
		/// selection modes must stay non-negative.
		/// </summary>
		const TextSelectionMode NoSelection = (TextSelectionMode)(-1);

		readonly object syncRoot;
		readonly TerminalRenderer renderer;
		readonly bool isDummyRenderer;
		int pixelWidth;
		int pixelHeight;
		readonly ITerminalBuffer buffer;
		IScreen screen;
		IActionHandler actionHandler;
		TerminalOptions options;
		int columns;
		int rows;
		int scrollRegionTop;
		int scrollRegionBottom;
		int viewportOffset;
		/// <summary>
		/// Row-major grid, always columns * rows long; cell (x, y) sits at index y * columns + x.
		/// </summary>
		TerminalCell[] cells;
		/// <summary>
		/// The inactive grid, swapped with cells when the active buffer changes in EraseLine.
		/// ResizeBuffers keeps it at the same size as cells.
		/// </summary>
		TerminalCell[] backCells;
		EraseMode activeBuffer;
		/// <summary>
		/// Index 0 is the most recent line, so on-screen row -1 maps to history[0]. Lines are
		/// trimmed and may be shorter than columns, or empty.
		/// </summary>
		readonly List<TerminalCell[]> history;
		int historyCapacity;
		TerminalCell[] blankLine;
		/// <summary>
		/// X may equal columns after a character is written in the last column with auto-wrap on;
		/// the wrap is deferred until the next printable character.
		/// </summary>
		Point cursor;
		bool cursorVisible;
		Point savedCursor;
		/// <summary>
		/// Set while the cursor cell is drawn without the cursor. Capture sets it temporarily and
		/// restores it in a finally block.
		/// </summary>
		bool cursorHidden;
		/// <summary>
		/// While set, ScrollOneLine raises viewportOffset instead of redrawing, so the visible
		/// lines stay where they are as output arrives.
		/// </summary>
		bool updatesSuspended;
		LineStyle lineMode;
		TextSelectionMode selectionMode;
		Point selectionStart;
		Point selectionEnd;
		bool disposed;
		List<int> tabStops;
		int foreColor;
		int backColor;
		Color? cachedColor;
		SolidColorBrush backgroundBrush;
		int schemeVersion;
		int paletteVersion;
		ConsoleUnderline underlineStyle;
		ScrollDirection intensity;
		CursorStyle blinkStyle;
		bool italic;
		TerminalFont font;
		int cellWidth;
		int cellHeight;
		Rectangle[] clipRectangles;
		TerminalPalette palette;
		SolidColorBrush[] brushes;
		/// <summary>
		/// The renderer must be non-null because it is resized right away. ResizeBuffers runs
		/// before history is created; this is safe only because the empty grid makes copyRows zero,
		/// so nothing is pushed to history.
		/// </summary>
		public TerminalScreen2(TerminalRenderer terminalRenderer,
			IScreen targetScreen, IActionHandler handler, int columnCount, int rowCount, TerminalFont terminalFont)
		{
			this.syncRoot = new object();
			this.font = terminalFont;
			if (terminalFont != null)
			{
				this.cellWidth = terminalFont.Width;
				this.cellHeight = terminalFont.Height;
			}
			else
			{
				// A one-pixel cell keeps the pixel-to-cell divisions in ScrollPixels from dividing
				// by zero when there is no font.
				this.cellWidth = 1;
				this.cellHeight = 1;
			}
			this.renderer = terminalRenderer;
			this.pixelWidth = columnCount * this.cellWidth;
			this.pixelHeight = rowCount * this.cellHeight;
			this.renderer.Resize(this.pixelWidth, this.pixelHeight);
			this.isDummyRenderer = this.renderer.IsDummy;
			this.screen = targetScreen;
			this.buffer = this;
			this.actionHandler = handler;
			this.cursor = new Point(0, 0);
			this.brushes = new SolidColorBrush[16];
			// Foreground index 7 paired with background 0 is the same default that CreateBlankLine
			// uses.
			this.foreColor = 7;
			this.palette = TerminalPalette.Ansi;
			this.RefreshPalette();
			this.selectionMode = NoSelection;
			this.clipRectangles = new Rectangle[4];
			this.tabStops = new List<int>();
			this.cells = new TerminalCell[0];
			this.backCells = new TerminalCell[0];
			this.ResizeBuffers(columnCount, rowCount);
			this.history = new List<TerminalCell[]>();
			this.cursorVisible = true;
			this.historyCapacity = 256;
			// Passes the new columns and rows, because ResizeBuffers has just set them.
			this.ResetCells(0, 0, this.columns, this.rows);
			if (this.screen != null)
			{
				this.screen.Resize(columnCount, rowCount);
			}
		}
		void DisposeBrushes()
		{
			for (int i = 0; i < this.brushes.Length; i++)
			{
				SolidColorBrush brush = this.brushes[i];
				if (brush != null)
				{
					brush.Dispose();
					this.brushes[i] = null;
				}
			}
		}
		/// <summary>
		/// The background brush is disposed before the disposed check, so a repeated call disposes
		/// it again. Palette brushes and the renderer are released only once.
		/// </summary>
		public void Release()
		{
			lock (this.syncRoot)
			{
				// backgroundBrush is not set to null here. A later FillCells is stopped by the
				// disposed flag, so it does not reuse this brush.
				if (this.backgroundBrush != null)
				{
					this.backgroundBrush.Dispose();
				}
				if (this.disposed)
				{
					return;
				}
				this.DisposeBrushes();
				this.renderer.Dispose();
				this.disposed = true;
			}
			GC.SuppressFinalize(this);
		}
		public void ApplyOptions(TerminalOptions terminalOptions)
		{
			lock (this.syncRoot)
			{
				this.options = terminalOptions;
				this.RefreshPalette();
			}
		}
		public object SyncRoot
		{
			get
			{
				return this.syncRoot;
			}
		}
		public TerminalFont Font
		{
			get
			{
				return this.font;
			}
			set
			{
				lock (this.syncRoot)
				{
					this.font = value;
					if (value != null)
					{
						this.cellWidth = this.font.Width;
						this.cellHeight = this.font.Height;
					}
					else
					{
						this.cellWidth = 1;
						this.cellHeight = 1;
					}
				}
			}
		}
		public int ScrollTop
		{
			get
			{
				return this.cellWidth;
			}
		}
		public int ScrollBottom
		{
			get
			{
				return this.cellHeight;
			}
		}
		public int LeftMargin
		{
			get
			{
				return this.pixelWidth;
			}
		}
		public int RightMargin
		{
			get
			{
				return this.pixelHeight;
			}
		}
		public IScreen Screen
		{
			get
			{
				return this.screen;
			}
			set
			{
				this.screen = value;
			}
		}
		public IActionHandler ActionHandler
		{
			get
			{
				return this.actionHandler;
			}
			set
			{
				this.actionHandler = value;
			}
		}
		EraseMode IScreenBuffer.EraseMode
		{
			get
			{
				return this.activeBuffer;
			}
		}
		/// <summary>
		/// Hides the cursor and records its position. Repeated calls are ignored until ScrollDown
		/// runs, so savedCursor keeps the first position.
		/// </summary>
		void ITerminalBuffer.ScrollUp()
		{
			lock (this.syncRoot)
			{
				if (this.cursorHidden)
				{
					return;
				}

				if (!this.cursorVisible)
				{
					return;
				}
				this.HideCursorCell();
				this.cursorHidden = true;
				this.savedCursor = this.cursor;
			}
		}
		/// <summary>
		/// Reverses ScrollUp. It redraws the cursor cell only if the cursor is meant to be visible.
		/// </summary>
		void ITerminalBuffer.ScrollDown()
		{
			lock (this.syncRoot)
			{
				if (!this.cursorHidden)
				{
					return;
				}

				this.cursorHidden = false;
				if (this.cursorVisible)
				{
					this.InvalidateCursor();
				}
			}
		}
		/// <summary>
		/// Freezes the view only when it is already scrolled to the bottom. Later output then
		/// raises viewportOffset in ScrollOneLine instead of moving the visible lines.
		/// </summary>
		void ITerminalBuffer.InsertLine()
		{
			lock (this.syncRoot)
			{
				if (!this.updatesSuspended)
				{
					if (this.viewportOffset == 0)
					{
						this.updatesSuspended = true;
						return;
					}
				}
			}
		}
		/// <summary>
		/// Unfreezes the view and snaps back to the bottom. Activate is called outside the lock, so
		/// the handler can call back into this object.
		/// </summary>
		void ITerminalBuffer.DeleteLine()
		{
			lock (this.syncRoot)
			{
				if (!this.updatesSuspended)
				{
					return;
				}
				this.updatesSuspended = false;
				this.SetViewportOffset(0);
			}
			this.actionHandler.Activate();
		}
		/// <summary>
		/// The default blank cell: a space with foreground 7 and background 0. Rows added on
		/// resize, and history cells past a trimmed line's length, use it.
		/// </summary>
		static TerminalCell[] CreateBlankLine(int length)
		{
			TerminalCell blank = default(TerminalCell);
			blank.Character = ' ';
			blank.BackColor = 0;
			blank.ForeColor = 7;
			blank.Italic = false;
			blank.Underline = ConsoleUnderline.None;
			blank.Bold = false;
			blank.Blink = false;
			TerminalCell[] array = new TerminalCell[length];
			for (int i = 0; i < length; i++)
			{
				array[i] = blank;
			}
			return array;
		}
		void IScreenBuffer.RequestAction(ActionRequestEventArgs args)
		{
			this.actionHandler.HandleAction(args);
		}
		public event EventHandler ScreenChanged;
		public event EventHandler BufferResized;
		/// <summary>
		/// ScreenChanged fires before the lock is taken and BufferResized after it is released.
		/// Both handlers are read once at the start, so a handler unsubscribed in between is still
		/// called.
		/// </summary>
		public void Resize(int columnCount, int rowCount)
		{
			EventHandler changedHandler = this.ScreenChanged;
			EventHandler resizedHandler = this.BufferResized;
			if (changedHandler != null)
			{
				changedHandler(this, System.EventArgs.Empty);
			}
			bool flag;
			lock (this.syncRoot)
			{
				this.ClearSelection();
				// Clearing the selection first is needed because its coordinates do not survive a
				// change in grid size.
				flag = this.ResizeBuffers(columnCount, rowCount);
				this.pixelWidth = columnCount * this.cellWidth;
				this.pixelHeight = rowCount * this.cellHeight;
				this.renderer.Resize(this.pixelWidth, this.pixelHeight);
				if (this.screen != null)
				{
					this.screen.Resize(columnCount, rowCount);
				}
			}
			if (flag)
			{
				this.actionHandler.Activate();
			}
			if (resizedHandler != null)
			{
				resizedHandler(this, System.EventArgs.Empty);
			}
		}
		/// <summary>
		/// Returns true when lines were pushed to history, which tells the caller to refresh. Equal
		/// dimensions return false and keep both grids untouched.
		/// </summary>
		bool ResizeBuffers(int columnCount, int rowCount)
		{
			if (this.columns == columnCount && this.rows == rowCount)
			{
				return false;
			}
			this.scrollRegionTop = 0;
			this.scrollRegionBottom = rowCount;
			TerminalCell[] array = new TerminalCell[columnCount * rowCount];
			TerminalCell[] array2 = new TerminalCell[columnCount * rowCount];
			this.blankLine = TerminalScreen2.CreateBlankLine(columnCount);
			int copyColumns = Math.Min(columnCount, this.columns);
			int copyRows = Math.Min(rowCount, this.rows);
			int lastUsedRow = 0;
			// Finds the last row holding a non-space character or a non-zero background. If the
			// grid is all blank, lastUsedRow stays 0.
			for (int i = this.cells.Length - 1; i >= 0; i--)
			{
				if (this.cells[i].Character != ' ' || this.cells[i].BackColor != 0)
				{
					lastUsedRow = i / this.columns;
					break;
				}
			}
			bool flag = false;
			// Rows above the content that must scroll off to keep the last used row visible.
			// Example: content down to row 29 shrunk to 25 rows gives 29 - 25 + 1 = 5 rows
			// dropped.
			int removedRows = Math.Max(lastUsedRow - copyRows + 1, 0);
			// Only a shrink pushes the dropped top rows to history. Without this branch, shrinking
			// would lose them.
			if (copyRows < this.rows && this.historyCapacity > 0)
			{
				for (int i = 0; i < removedRows; i++)
				{
					this.AddToHistory(this.GetTrimmedLine(i));
					flag = true;
				}
			}
			int target = 0;
			// Copying starts after the rows sent to history, so the bottom of the content stays on
			// screen.
			int sourceRow = removedRows;
			for (int i = 0; i < copyRows; i++)
			{
				Array.Copy(this.cells, sourceRow * this.columns, array, target, copyColumns);
				Array.Copy(this.backCells, sourceRow * this.columns, array2, target, copyColumns);
				// When widening, the tail of each row is padded with default blanks, not the
				// current colours.
				if (columnCount > copyColumns)
				{
					Array.Copy(this.blankLine, 0, array, target + copyColumns, columnCount - copyColumns);
					Array.Copy(this.blankLine, 0, array2, target + copyColumns, columnCount - copyColumns);
				}
				target += columnCount;
				sourceRow++;
			}
			// Extra rows are blank-filled only when history is enabled. With historyCapacity 0
			// they keep default(TerminalCell), whose character is not a space.
			if (rowCount > copyRows && this.historyCapacity > 0)
			{
				for (int i = copyRows; i < rowCount; i++)
				{
					Array.Copy(this.blankLine, 0, array, target, columnCount);
					Array.Copy(this.blankLine, 0, array2, target, columnCount);
					target += columnCount;
					// In the ToEnd buffer an empty history entry is added for each new row, which
					// keeps history's row alignment.
					if (this.activeBuffer == EraseMode.ToEnd)
					{
						this.AddToHistory(new TerminalCell[0]);
						flag = true;
					}
				}
			}
			this.AdjustTabStops(columnCount);
			// Clamps the cursor into the new grid. With zero columns or rows this gives -1.
			this.cursor.X = Math.Min(this.cursor.X, columnCount - 1);
			this.cursor.Y = Math.Min(this.cursor.Y, rowCount - 1);
			this.cells = array;
			this.backCells = array2;
			this.columns = columnCount;
			this.rows = rowCount;
			return flag;
		}
		/// <summary>
		/// Adds a line at the front (newest first). Entries from index historyCapacity onward are
		/// dropped; with capacity 0 nothing is kept.
		/// </summary>
		void AddToHistory(TerminalCell[] line)
		{
			if (this.historyCapacity > 0)
			{
				history.Insert(0, line);
				if (this.history.Count >= this.historyCapacity)
				{
					this.history.RemoveRange(this.historyCapacity, this.history.Count - this.historyCapacity);
				}
			}
		}
		/// <summary>
		/// Like AddToHistory, but the lines go to the front in their given order, so the caller
		/// must give the newest line first.
		/// </summary>
		void AddRangeToHistory(IEnumerable<TerminalCell[]> lines)
		{
			if (this.historyCapacity > 0)
			{
				this.history.InsertRange(0, lines);
				if (this.history.Count >= this.historyCapacity)
				{
					this.history.RemoveRange(this.historyCapacity, this.history.Count - this.historyCapacity);
				}
			}
		}
		/// <summary>
		/// Called before this.columns is updated, so it compares against the old width. Widening
		/// adds stops every 8 columns after the last existing stop; narrowing drops stops at or
		/// past the new width.
		/// </summary>
		void AdjustTabStops(int columnCount)
		{
			if (columnCount > this.columns)
			{
				int stop;
				if (this.tabStops.Count == 0)
				{
					// With no stops, the first default stop is column 8, not 0.
					stop = 8;
				}
				else
				{
					stop = this.tabStops[this.tabStops.Count - 1] + 8;
				}
				while (stop < columnCount)
				{
					this.tabStops.Add(stop);
					stop += 8;
				}
				return;
			}
			if (columnCount < this.columns)
			{
				if (this.tabStops.Count > 0)
				{
					// BinarySearch needs tabStops kept sorted ascending; every insert path here
					// keeps that order.
					int index = this.tabStops.BinarySearch(columnCount);
					if (index < 0)
					{
						index = ~index;
					}
					if (index == 0)
					{
						this.tabStops.Clear();
						return;
					}
					for (int i = this.tabStops.Count - 1; i >= index; i--)
					{
						this.tabStops.RemoveAt(i);
					}
				}
			}
		}
		/// <summary>
		/// Returns the first stop right of the cursor, or columns when there is none. Example:
		/// stops 8, 16, 24 with the cursor at 10 gives 16.
		/// </summary>
		int GetNextTabStop()
		{
			if (this.cursor.X < this.columns && this.tabStops.Count != 0)
			{
				int index = this.tabStops.BinarySearch(this.cursor.X);
				if (index < 0)
				{
					// When there is no exact match, this gives the index of the last stop left of
					// the cursor, or -1 if none.
					index = ~index - 1;
				}
				if (index + 1 < this.tabStops.Count)
				{
					return this.tabStops[index + 1];
				}
				return this.columns;
			}
			return this.columns;
		}
		public TerminalPalette Palette
		{
			get
			{
				return this.palette;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				lock (this.syncRoot)
				{
					if (object.ReferenceEquals(this.palette, value))
					{
						return;
					}
					this.palette = value;
					this.RefreshPalette();
				}
			}
		}
		/// <summary>
		/// Records the palette and scheme change counters so DrawCells can tell when the cached
		/// brushes are stale. Only slot 0 is rebuilt here; the other slots are filled on demand.
		/// </summary>
		void RefreshPalette()
		{
			this.paletteVersion = this.palette.ChangeCount;
			this.DisposeBrushes();
			this.brushes[0] = new SolidColorBrush(this.palette.GetColor(0));
			if (this.options != null)
			{
				this.schemeVersion = this.options.SchemeVersion;
			}
			this.cachedColor = null;
		}
		int IScreenBuffer.ScrollTop
		{
			get
			{
				return this.foreColor;
			}
			set
			{
				this.foreColor = value;
			}
		}
		/// <summary>
		/// Changing the background drops cachedColor, so the next CurrentColor call resolves it
		/// again.
		/// </summary>
		int IScreenBuffer.ScrollBottom
		{
			get
			{
				return this.backColor;
			}
			set
			{
				lock (this.syncRoot)
				{
					if (this.backColor == value)
					{
						return;
					}
					this.backColor = value;
					this.cachedColor = null;
				}
			}
		}
		/// <summary>
		/// Background colour used for freshly cleared cells. For non-ANSI schemes it goes through
		/// ResolveColors, so the attributes can change the result. The value is cached until the
		/// background or palette changes.
		/// </summary>
		internal Color CurrentColor
		{
			get
			{
				if (this.cachedColor == null)
				{
					if (this.options != null && this.options.ColorScheme != ColorScheme.Color)
					{
						FontStyle style;
						int fore = this.foreColor;
						int back = this.backColor;
						// Bold is taken as intensity == Down and blink as any style other than
						// Block, the same mapping WriteText uses for new cells.
						this.options.ResolveColors(this.palette, this.italic, this.underlineStyle, this.intensity == ScrollDirection.Down, this.blinkStyle != CursorStyle.Block, ref fore, ref back, out style);
						this.cachedColor = new Color?(this.palette.GetColor(back));
					}
					else
					{
						this.cachedColor = new Color?(this.palette.GetColor(this.backColor));
					}
				}
				return this.cachedColor.Value;
			}
		}
		ConsoleUnderline IScreenBuffer.UnderlineStyle
		{
			get
			{
				return this.underlineStyle;
			}
			set
			{
				this.underlineStyle = value;
			}
		}
		ScrollDirection IScreenBuffer.ScrollDirection
		{
			get
			{
				return this.intensity;
			}
			set
			{
				this.intensity = value;
			}
		}
		CursorStyle IScreenBuffer.CursorStyle
		{
			get
			{
				return this.blinkStyle;
			}
			set
			{
				this.blinkStyle = value;
			}
		}
		bool IScreenBuffer.AutoWrapEnabled
		{
			get
			{
				return this.italic;
			}
			set
			{
				this.italic = value;
			}
		}
		public bool AutoWrapEnabled
		{
			get
			{
				return this.lineMode != LineStyle.Horizontal;
			}
		}
		public LineStyle LineMode
		{
			get
			{
				return this.lineMode;
			}
		}
		LineStyle IScreenBuffer.LineStyle
		{
			get
			{
				return this.lineMode;
			}
			set
			{
				this.lineMode = value;
			}
		}
		int IScreenBuffer.Height
		{
			get
			{
				return this.scrollRegionTop;
			}
		}
		int IScreenBuffer.MaxHistory
		{
			get
			{
				return this.scrollRegionBottom - 1;
			}
		}
		/// <summary>
		/// Sets the scroll region from inclusive 0-based rows. A negative bottom means the full
		/// height; a negative top is clamped to 0. bottom is stored exclusive (bottom + 1).
		/// </summary>
		void IScreenBuffer.MoveCursor(int top, int bottom)
		{
			lock (this.syncRoot)
			{
				// An empty or inverted region throws. bottom of -1 is allowed because it means "to
				// the end".
				if (bottom <= top && bottom != -1)
				{
					throw new TerminalException(TerminalExceptionStatus.ProcessingError, "Invalid scroll area.");
				}
				if (bottom >= this.rows)
				{
					throw new TerminalException(TerminalExceptionStatus.ProcessingError, "Invalid scroll area.");
				}
				if (top < 0)
				{
					this.scrollRegionTop = 0;
				}
				else
				{
					this.scrollRegionTop = top;
				}
				if (bottom < 0)
				{
					this.scrollRegionBottom = this.rows;
				}
				else
				{
					this.scrollRegionBottom = bottom + 1;
				}
			}
		}
		public int TopMargin
		{
			get
			{
				return this.viewportOffset;
			}
		}
		/// <summary>
		/// Number of history lines the view can scroll back, capped at historyCapacity.
		/// </summary>
		public int PageNumber
		{
			get
			{
				int result;
				lock (this.syncRoot)
				{
					result = Math.Min(this.history.Count, this.historyCapacity);
				}
				return result;
			}
		}
		/// <summary>
		/// Setting this changes the history capacity and snaps the view to the bottom. In the ToEnd
		/// buffer the limit is raised by rows, so the primary screen copy pushed on entry is kept.
		/// </summary>
		public int VisibleRows
		{
			get
			{
				return this.historyCapacity;
			}
			set
			{
				bool flag = false;
				lock (this.syncRoot)
				{
					flag = this.SetViewportOffset(0);
					if (this.historyCapacity != value)
					{
						int limit = this.historyCapacity = value;
						if (this.activeBuffer == EraseMode.ToEnd)
						{
							limit += this.rows;
						}
						if (this.history.Count > limit)
						{
							this.ClearSelection();
							this.history.RemoveRange(limit, this.history.Count - limit);
							flag = true;
						}
					}
				}
				if (flag)
				{
					this.actionHandler.Activate();
				}
			}
		}
		/// <summary>
		/// Adds one single-row rectangle per selected row, in view coordinates (row +
		/// viewportOffset). An end before the start adds nothing. Regular mode runs the middle rows
		/// full width; Block mode uses the same columns on every row.
		/// </summary>
		void AddSelectionRectangles(Point start, Point end, List<Rectangle> rectangles)
		{
			if (start.Y <= end.Y)
			{
				if (start.Y != end.Y || start.X <= end.X)
				{
					for (int y = start.Y; y <= end.Y; y++)
					{
						int left = (y == start.Y || this.selectionMode == TextSelectionMode.Block) ? start.X : 0;
						int right = (y == end.Y || this.selectionMode == TextSelectionMode.Block) ? end.X + 1 : this.columns;
						rectangles.Add(new Rectangle(left, y + this.viewportOffset, right - left, 1));
					}
				}
			}
		}
		/// <summary>
		/// Adds the parts of area that lie outside common, by cutting the grid into four bands
		/// around common: above, below, left and right.
		/// </summary>
		void AddBlockDifference(Rectangle area, Rectangle common, List<Rectangle> rectangles)
		{
			if (common.Width != 0 && common.Height != 0)
			{
				this.clipRectangles[0] = new Rectangle(0, -this.historyCapacity, this.columns, common.Top + this.historyCapacity);
				this.clipRectangles[1] = new Rectangle(0, common.Bottom, this.columns, this.rows - common.Bottom);
				this.clipRectangles[2] = new Rectangle(0, common.Top, common.Left, common.Height);
				this.clipRectangles[3] = new Rectangle(common.Right, common.Top, this.columns - common.Right, common.Height + this.historyCapacity);
				for (int i = 0; i < 4; i++)
				{
					Rectangle rectangle = Rectangle.Intersect(this.clipRectangles[i], area);
					if (rectangle.Width != 0 && rectangle.Height != 0)
					{
						this.AddSelectionRectangles(rectangle.Location, PointMath.Offset(rectangle.Location, rectangle.Size), rectangles);
					}
				}
				return;
			}
			this.AddSelectionRectangles(area.Location, PointMath.Offset(area.Location, area.Size), rectangles);
		}
		/// <summary>
		/// Moves the selection up by the given number of lines as content scrolls. Ends that reach
		/// the oldest history line (or row 0 outside the ToCursor buffer) are pinned there. The
		/// selection is dropped if it collapses.
		/// </summary>
		void ShiftSelection(int lines)
		{
			if (this.selectionMode < 0)
			{
				return;
			}
			int minStart = -this.history.Count;
			int minEnd = minStart;
			// Outside the ToCursor buffer, scrolled-out rows are not available as history, so an
			// on-screen endpoint cannot move above row 0.
			if (this.activeBuffer != EraseMode.ToCursor)
			{
				if (this.selectionStart.Y >= 0)
				{
					minStart = 0;
				}
				if (this.selectionEnd.Y >= 0)
				{
					minEnd = 0;
				}
			}
			this.selectionStart.Y -= lines;
			this.selectionEnd.Y -= lines;
			if (this.selectionStart.Y < minStart)
			{
				this.selectionStart.Y = minStart;
				if (this.selectionMode == TextSelectionMode.Standard)
				{
					this.selectionStart.X = 0;
				}
			}
			if (this.selectionEnd.Y < minEnd)
			{
				this.selectionEnd.Y = minEnd;
				if (this.selectionMode == TextSelectionMode.Standard)
				{
					this.selectionEnd.X = 0;
				}
			}
			if (this.selectionStart.Y > this.selectionEnd.Y || (this.selectionStart.Y == this.selectionEnd.Y && this.selectionStart.X >= this.selectionEnd.X))
			{
				this.selectionMode = NoSelection;
			}
		}
		/// <summary>
		/// Mode is reset before redrawing, so the redrawn cells appear without the highlight.
		/// </summary>
		void ClearSelection()
		{
			if (this.selectionMode < 0)
			{
				return;
			}
			this.selectionMode = NoSelection;
			List<Rectangle> list = new List<Rectangle>();
			this.AddSelectionRectangles(this.selectionStart, this.selectionEnd, list);
			this.InvalidateRects(list);
		}
		public TextSelectionMode Selection
		{
			get
			{
				return this.selectionMode;
			}
		}
		/// <summary>
		/// Returns null when nothing is selected or the selection is empty. Negative rows read from
		/// history. Line breaks become CRLF.
		/// </summary>
		public string GetSelectedText()
		{
			string result;
			lock (this.syncRoot)
			{
				if (this.selectionMode < 0)
				{
					result = null;
				}
				else
				{
					StringBuilder stringBuilder = new StringBuilder();
					int y = this.selectionStart.Y;
					bool continuesLine = false;
					while (y <= this.selectionEnd.Y)
					{
						// Rows past the grid end the loop. Start and end can equal rows because
						// SetSelection clamps to rows, not rows - 1.
						if (y >= this.rows)
						{
							break;
						}
						int left = (y == this.selectionStart.Y || this.selectionMode == TextSelectionMode.Block) ? this.selectionStart.X : 0;
						int right = (y == this.selectionEnd.Y || this.selectionMode == TextSelectionMode.Block) ? this.selectionEnd.X : this.columns - 1;
						if (y < 0)
						{
							int historyIndex = -y - 1;
							if (historyIndex < this.history.Count)
							{
								TerminalCell[] line = this.history[historyIndex];
								for (int x = left; x < line.Length && x <= right; x++)
								{
									TerminalCell cell = line[x];
									stringBuilder.Append(cell.Character);
									continuesLine = cell.IgnoreEndOfLine;
								}
							}
						}
						else
						{
							int offset = y * this.columns;
							int last = this.columns - 1;
							// Trailing spaces on screen rows are left out of the copied text.
							while (last >= 0 && this.cells[offset + last].Character == ' ')
							{
								last--;
							}
							for (int x = left; x <= last && x <= right; x++)
							{
								TerminalCell cell = this.cells[offset + x];
								stringBuilder.Append(cell.Character);
								continuesLine = cell.IgnoreEndOfLine;
							}
						}
						y++;
						if (y <= this.selectionEnd.Y)
						{
							// A line that wrapped (its last copied cell has IgnoreEndOfLine) joins
							// the next line without a break, except in Block mode.
							if (this.selectionMode == TextSelectionMode.Block || !continuesLine)
							{
								stringBuilder.Append('\n');
							}
						}
					}
					if (stringBuilder.Length == 0)
					{
						result = null;
					}
					else
					{
						// Any run of trailing breaks is collapsed into a single one, and only if
						// the text ended with one.
						bool endsWithNewLine = stringBuilder[stringBuilder.Length - 1] == '\n';
						while (stringBuilder.Length > 0)
						{
							if (stringBuilder[stringBuilder.Length - 1] != '\n')
							{
								break;
							}
							stringBuilder.Length--;
						}
						if (endsWithNewLine)
						{
							stringBuilder.Append('\n');
						}
						result = stringBuilder.ToString().Replace("\n", "\r\n");
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Word class used for double-click selection: 0 for blank, control or out of range; 2 for
		/// word characters, including '-', '.', '/', '_' and any char at U+0080 or above; 1 for
		/// other punctuation.
		/// </summary>
		static int GetCharClass(TerminalCell[] line, int index)
		{
			if (index >= line.Length)
			{
				return 0;
			}
			char character = line[index].Character;
			if (character <= ' ' || character == '\u007f')
			{
				return 0;
			}
			if (character >= '\u0080' || char.IsLetterOrDigit(character))
			{
				return 2;
			}
			switch (character)
			{
			case '-':
			case '.':
			case '/':
			case '_':
				return 2;
			default:
				return 1;
			}
		}
		/// <summary>
		/// Extends a point to the edge of a word (default alignment) or of a line (Right). start
		/// chooses the left edge when true, the right edge when false. Words can follow wrapped
		/// lines across rows and into history.
		/// </summary>
		public Point ExpandPoint(Point point, TabAlignment alignment, bool start)
		{
			Point result;
			lock (this.syncRoot)
			{
				switch (alignment)
				{
				case TabAlignment.Left:
					result = point;
					break;
				case TabAlignment.Right:
					{
						int x = start ? 0 : (this.columns - 1);
						result = new Point(x, point.Y);
					}
					break;
				default:
					if (point.Y >= -this.history.Count && point.Y < this.rows && point.X >= 0 && point.X < this.columns)
					{
						TerminalCell[] line;
						int offset;
						if (point.Y < 0)
						{
							line = this.history[-point.Y - 1];
							offset = 0;
						}
						else
						{
							line = this.cells;
							offset = point.Y * this.columns;
						}
						int charClass = TerminalScreen2.GetCharClass(line, offset + point.X);
						if (start)
						{
							Point first = point;
							int x = point.X;
							while (x >= 0 && TerminalScreen2.GetCharClass(line, offset + x) == charClass)
							{
								first.X = x;
								if (x == 0)
								{
									// At column 0, the walk moves to the line above if that line
									// wrapped and ends with the same class. For row 0 the line
									// above is history[0].
									if (first.Y <= 0 && -first.Y < this.history.Count)
									{
										line = this.history[-first.Y];
										int lastIndex = line.Length - 1;
										if (line.Length < this.columns || !line[lastIndex].IgnoreEndOfLine || TerminalScreen2.GetCharClass(line, lastIndex) != charClass)
										{
											break;
										}
										x = this.columns - 1;
										first.Y--;
										first.X = x;
									}
									else if (first.Y > 0 && line[offset - 1].IgnoreEndOfLine && TerminalScreen2.GetCharClass(line, offset - 1) == charClass)
									{
										x = this.columns - 1;
										offset -= this.columns;
										first.Y--;
										first.X = x;
									}
								}
								x--;
							}
							return first;
						}
						Point last = point;
						for (int i = point.X; i < this.columns; i++)
						{
							int nextClass = TerminalScreen2.GetCharClass(line, offset + i);
							if (nextClass != charClass)
							{
								break;
							}
							last.X = i;
							if (i == this.columns - 1)
							{
								if (last.Y < 0)
								{
									if (line.Length < this.columns)
									{
										break;
									}
									if (!line[line.Length - 1].IgnoreEndOfLine)
									{
										break;
									}
									// The line after history[0] is screen row 0; after history[k]
									// it is history[k - 1].
									if (last.Y == -1)
									{
										line = this.cells;
									}
									else
									{
										line = this.history[-last.Y - 2];
									}
									if (TerminalScreen2.GetCharClass(line, 0) != charClass)
									{
										break;
									}
									i = 0;
									last.Y++;
									last.X = i;
								}
								else if (last.Y < this.rows - 1 && line[offset + i].IgnoreEndOfLine && TerminalScreen2.GetCharClass(line, offset + i + 1) == charClass)
								{
									offset += this.columns;
									i = 0;
									last.Y++;
									last.X = i;
								}
							}
						}
						return last;
					}
					return point;
				}
			}
			return result;
		}
		/// <summary>
		/// Sets the selection in grid coordinates and redraws only the cells whose highlight
		/// changed. Endpoints are put in order and then clamped, with Y allowed down to minus the
		/// history count. A zero-length Regular selection becomes no selection.
		/// </summary>
		public void SetSelection(Point start, Point end, TextSelectionMode mode, TabAlignment alignment)
		{
			lock (this.syncRoot)
			{
				bool flag = false;
				if (mode == TextSelectionMode.Block)
				{
					if (start.X > end.X)
					{
						flag = true;
					}
				}
				else if (start.Y > end.Y || (start.Y == end.Y && start.X > end.X))
				{
					flag = true;
				}
				if (flag)
				{
					Point point = start;
					start = end;
					end = point;
				}
				// Clamping allows X == columns and Y == rows, one past the last cell.
				start = new Point(Math.Max(Math.Min(start.X, this.columns), 0), Math.Max(Math.Min(start.Y, this.rows), -this.PageNumber));
				end = new Point(Math.Max(Math.Min(end.X, this.columns), 0), Math.Max(Math.Min(end.Y, this.rows), -this.PageNumber));
				if (alignment != TabAlignment.Left)
				{
					start = this.ExpandPoint(start, alignment, true);
					end = this.ExpandPoint(end, alignment, false);
				}
				else if (mode == TextSelectionMode.Standard && start == end)
				{
					mode = NoSelection;
				}
				if (mode == TextSelectionMode.Block)
				{
					Point topLeft = new Point(Math.Min(end.X, start.X), Math.Min(end.Y, start.Y));
					Point bottomRight = new Point(Math.Max(end.X, start.X), Math.Max(end.Y, start.Y));
					start = topLeft;
					end = bottomRight;
				}
				if (!(start == this.selectionStart) || !(end == this.selectionEnd) || mode != this.selectionMode)
				{
					List<Rectangle> list = new List<Rectangle>();
					if (this.selectionMode != mode)
					{
						if (mode != NoSelection)
						{
							this.AddSelectionRectangles(start, end, list);
						}
						if (this.selectionMode != NoSelection)
						{
							this.AddSelectionRectangles(this.selectionStart, this.selectionEnd, list);
						}
					}
					else if (this.selectionMode == TextSelectionMode.Standard)
					{
						// For Regular mode, if the old and new ranges overlap, only the strips
						// between the moved endpoints are redrawn. Otherwise both whole ranges are
						// redrawn.
						bool startsAfter = start.Y > this.selectionEnd.Y || (start.Y == this.selectionEnd.Y && start.X >= this.selectionEnd.X);
						bool endsBefore = end.Y < this.selectionStart.Y || (end.Y == this.selectionStart.Y && end.X <= this.selectionStart.X);
						if (!startsAfter && !endsBefore)
						{
							bool startMovedBack = start.Y < this.selectionStart.Y || (start.Y == this.selectionStart.Y && start.X < this.selectionStart.X);
							bool endMovedForward = end.Y > this.selectionEnd.Y || (end.Y == this.selectionEnd.Y && end.X > this.selectionEnd.X);
							bool endMovedBack = end.Y < this.selectionEnd.Y || (end.Y == this.selectionEnd.Y && end.X < this.selectionEnd.X);
							bool startMovedForward = start.Y > this.selectionStart.Y || (start.Y == this.selectionStart.Y && start.X > this.selectionStart.X);
							if (startMovedBack)
							{
								this.AddSelectionRectangles(start, this.selectionStart, list);
							}
							if (endMovedForward)
							{
								this.AddSelectionRectangles(this.selectionEnd, end, list);
							}
							if (endMovedBack)
							{
								this.AddSelectionRectangles(end, this.selectionEnd, list);
							}
							if (startMovedForward)
							{
								this.AddSelectionRectangles(this.selectionStart, start, list);
							}
						}
						else
						{
							this.AddSelectionRectangles(this.selectionStart, this.selectionEnd, list);
							this.AddSelectionRectangles(start, end, list);
						}
					}
					else if (this.selectionMode == TextSelectionMode.Block)
					{
						// Block width and height are end minus start, not + 1, so the difference
						// is computed on those spans.
						Rectangle oldArea = new Rectangle(this.selectionStart.X, this.selectionStart.Y, this.selectionEnd.X - this.selectionStart.X, this.selectionEnd.Y - this.selectionStart.Y);
						Rectangle newArea = new Rectangle(start.X, start.Y, end.X - start.X, end.Y - start.Y);
						Rectangle common = Rectangle.Intersect(oldArea, newArea);
						this.AddBlockDifference(oldArea, common, list);
						this.AddBlockDifference(newArea, common, list);
					}
					this.selectionMode = mode;
					this.selectionStart = start;
					this.selectionEnd = end;
					this.InvalidateRects(list);
				}
			}
		}
		public void ScrollViewport(int offset)
		{
			bool flag;
			lock (this.syncRoot)
			{
				flag = this.SetViewportOffset(offset);
			}
			if (flag)
			{
				this.actionHandler.Activate();
			}
		}
		/// <summary>
		/// Clamps the offset to [0, history count]. Scrolls the existing pixels by the difference
		/// and redraws only the newly shown rows. A jump of a full screen or more redraws
		/// everything. Returns true when the offset changed.
		/// </summary>
		bool SetViewportOffset(int offset)
		{
			bool result;
			lock (this.syncRoot)
			{
				offset = Math.Min(Math.Max(offset, 0), this.history.Count);
				if (this.viewportOffset == offset)
				{
					result = false;
				}
				else
				{
					// A positive delta means the view moved toward the live screen, so pixels
					// shift up and the bottom rows are redrawn.
					int delta = this.viewportOffset - offset;
					this.viewportOffset = offset;
					if (Math.Abs(delta) >= this.rows)
					{
						this.InvalidateCells(0, 0, this.columns, this.rows);
					}
					else if (delta > 0)
					{
						this.ScrollPixels(0, delta, this.columns, this.rows - delta, 0, 0);
						this.InvalidateCells(0, this.rows - delta, this.columns, delta);
					}
					else
					{
						this.ScrollPixels(0, 0, this.columns, this.rows + delta, 0, -delta);
						this.InvalidateCells(0, 0, this.columns, -delta);
					}
					result = true;
				}
			}
			return result;
		}
		/// <summary>
		/// Arguments are in cells. The renderer returns the pixel areas it could not copy, and
		/// those are redrawn from the cells, rounded outward to whole cells.
		/// </summary>
		void ScrollPixels(int left, int top, int width, int height, int targetLeft, int targetTop)
		{
			if (this.isDummyRenderer)
			{
				return;
			}
			if (this.disposed)
			{
				return;
			}
			left *= this.cellWidth;
			top *= this.cellHeight;
			width *= this.cellWidth;
			height *= this.cellHeight;
			targetLeft *= this.cellWidth;
			targetTop *= this.cellHeight;
			foreach (Rectangle rectangle in this.renderer.ScrollRegion(left, top, width, height, targetLeft, targetTop))
			{
				int column = rectangle.Left / this.cellWidth;
				int row = rectangle.Top / this.cellHeight;
				int columnCount = (rectangle.Right - 1) / this.cellWidth + 1 - column;
				int rowCount = (rectangle.Bottom - 1) / this.cellHeight + 1 - row;
				this.DrawCells(this.renderer, this.font, column, row, columnCount, rowCount);
			}
		}
		/// <summary>
		/// Fills a cell area with the current background. The brush is kept and replaced only when
		/// that colour changes.
		/// </summary>
		void FillCells(int left, int top, int width, int height)
		{
			if (this.isDummyRenderer)
			{
				return;
			}
			if (this.disposed)
			{
				return;
			}
			Color color = this.CurrentColor;
			if (this.backgroundBrush == null)
			{
				this.backgroundBrush = new SolidColorBrush(color);
			}
			else if (this.backgroundBrush.Color != color)
			{
				this.backgroundBrush.Dispose();
				this.backgroundBrush = new SolidColorBrush(color);
			}
			left *= this.cellWidth;
			top *= this.cellHeight;
			width *= this.cellWidth;
			height *= this.cellHeight;
			this.renderer.FillBackground(this.backgroundBrush, left, top, width, height);
		}
		/// <summary>
		/// Goes through a temporary copy, so overlapping source and target areas move correctly.
		/// </summary>
		void MoveCells(int left, int top, int width, int height, int targetLeft, int targetTop)
		{
			TerminalCell[] array = new TerminalCell[width * height];
			for (int i = 0; i < height; i++)
			{
				Array.Copy(this.cells, (i + top) * this.columns + left, array, i * width, width);
			}
			for (int i = 0; i < height; i++)
			{
				Array.Copy(array, i * width, this.cells, (i + targetTop) * this.columns + targetLeft, width);
			}
		}
		/// <summary>
		/// Blanks the area using the current colours, not the defaults, so erased cells keep the
		/// active background.
		/// </summary>
		void ResetCells(int left, int top, int width, int height)
		{
			TerminalCell blank = default(TerminalCell);
			blank.Character = ' ';
			blank.BackColor = this.backColor;
			blank.ForeColor = this.foreColor;
			blank.Italic = false;
			blank.Underline = ConsoleUnderline.None;
			blank.Bold = false;
			blank.Blink = false;
			int offset = top * this.columns + left;
			for (int i = 0; i < height; i++)
			{
				for (int j = 0; j < width; j++)
				{
					this.cells[offset + j] = blank;
				}
				offset += this.columns;
			}
		}
		/// <summary>
		/// True only for a non-empty area that lies fully inside the grid.
		/// </summary>
		bool IsValidArea(int left, int top, int width, int height)
		{
			if (left >= 0 && top >= 0 && width > 0 && height > 0)
			{
				int right = left + width;
				if (right > this.columns)
				{
					return false;
				}
				int bottom = top + height;
				if (bottom > this.rows)
				{
					return false;
				}
				return true;
			}
			return false;
		}
		void IScreenBuffer.ClearRegion(int left, int top, int width, int height)
		{
			if (this.screen != null)
			{
				this.screen.SetColor(this.foreColor, this.backColor);
				this.screen.Clear(left, top, width, height);
			}
			this.ClearArea(left, top, width, height);
		}
		/// <summary>
		/// Invalid areas are ignored silently. The fill goes at top + viewportOffset because
		/// drawing rows are counted from the top of the view.
		/// </summary>
		void ClearArea(int left, int top, int width, int height)
		{
			lock (this.syncRoot)
			{
				if (this.IsValidArea(left, top, width, height))
				{
					this.ClearSelection();
					this.ResetCells(left, top, width, height);
					this.FillCells(left, top + this.viewportOffset, width, height);
					this.InvalidateCursor();
				}
			}
		}
		/// <summary>
		/// Clears the part of area outside covered, using the same four-band split as
		/// AddBlockDifference. Cleared pieces are added to the list so the console screen can be
		/// cleared the same way.
		/// </summary>
		void ClearUncovered(Rectangle area, Rectangle covered, List<Rectangle> cleared)
		{
			if (covered.Width != 0 && covered.Height != 0)
			{
				this.clipRectangles[0] = new Rectangle(0, 0, this.columns, covered.Top);
				this.clipRectangles[1] = new Rectangle(0, covered.Bottom, this.columns, this.rows - covered.Bottom);
				this.clipRectangles[2] = new Rectangle(0, covered.Top, covered.Left, covered.Height);
				this.clipRectangles[3] = new Rectangle(covered.Right, covered.Top, this.columns - covered.Right, covered.Height);
				for (int i = 0; i < 4; i++)
				{
					Rectangle rectangle = Rectangle.Intersect(this.clipRectangles[i], area);
					if (rectangle.Width != 0 && rectangle.Height != 0)
					{
						if (cleared != null)
						{
							cleared.Add(rectangle);
						}
						this.ClearArea(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
					}
				}
				return;
			}
			this.ClearArea(area.X, area.Y, area.Width, area.Height);
		}
		/// <summary>
		/// Moves a block of cells and clears what the source leaves uncovered. Both areas must fit
		/// the grid or nothing happens. The console screen is updated after the lock is released.
		/// </summary>
		void IScreenBuffer.CopyRegion(int left, int top, int width, int height, int targetLeft, int targetTop)
		{
			List<Rectangle> list;
			if (this.screen != null)
			{
				list = new List<Rectangle>();
			}
			else
			{
				list = null;
			}
			lock (this.syncRoot)
			{
				if (this.IsValidArea(left, top, width, height))
				{
					if (this.IsValidArea(targetLeft, targetTop, width, height))
					{
						this.ClearSelection();
						Rectangle source = new Rectangle(left, top, width, height);
						Rectangle target = new Rectangle(targetLeft, targetTop, width, height);
						Rectangle common = Rectangle.Intersect(source, target);
						this.HideCursorCell();
						this.MoveCells(left, top, width, height, targetLeft, targetTop);
						// When scrolled back, rows that fall below the visible part are redrawn
						// instead of pixel-scrolled. Example: 24 rows with offset 4 leaves 20
						// visible rows.
						if (this.viewportOffset > 0)
						{
							int visibleRows = this.rows - this.viewportOffset;
							if (visibleRows > 0)
							{
								int hiddenRows = Math.Min(Math.Max(0, Math.Max(source.Bottom, target.Bottom) - visibleRows), height);
								if (hiddenRows < height)
								{
									this.ScrollPixels(left, top + this.viewportOffset, width, height - hiddenRows, targetLeft, targetTop + this.viewportOffset);
								}
								if (hiddenRows > 0)
								{
									this.InvalidateCells(targetLeft, targetTop + this.viewportOffset + height - hiddenRows, width, hiddenRows);
								}
							}
						}
						else
						{
							this.ScrollPixels(left, top + this.viewportOffset, width, height, targetLeft, targetTop + this.viewportOffset);
						}
						this.ClearUncovered(source, common, list);
						this.InvalidateCursor();
					}
				}
			}
			if (this.screen != null)
			{
				this.screen.SetColor(this.foreColor, this.backColor);
				this.screen.Copy(left, top, targetLeft, targetTop, width, height);
				foreach (Rectangle rectangle in list)
				{
					this.screen.Clear(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
				}
			}
		}
		/// <summary>
		/// Primary fills the screen with 'E'. Secondary removes the stop at the cursor, Tertiary
		/// removes all stops, and Quaternary adds a stop at the cursor while keeping the list
		/// sorted.
		/// </summary>
		void IScreenBuffer.ReportStatus(ReportType type)
		{
			lock (this.syncRoot)
			{
				switch (type)
				{
				case ReportType.Primary:
					this.RunAlignmentTest(type);
					break;
				case ReportType.Secondary:
					if (this.tabStops.Count > 0)
					{
						int index = this.tabStops.BinarySearch(this.cursor.X);
						if (index >= 0)
						{
							this.tabStops.RemoveAt(index);
						}
					}
					break;
				case ReportType.Tertiary:
					this.tabStops.Clear();
					break;
				case ReportType.Quaternary:
					if (this.tabStops.Count == 0)
					{
						this.tabStops.Add(this.cursor.X);
					}
					else
					{
						int index = this.tabStops.BinarySearch(this.cursor.X);
						if (index < 0)
						{
							this.tabStops.Insert(~index, this.cursor.X);
						}
					}
					break;
				default:
					throw ArgumentHelper.CreateOutOfRangeException("feature", type, "Argument is out of range of valid values.");
				}
			}
		}
		void RunAlignmentTest(ReportType type)
		{
			lock (this.syncRoot)
			{
				this.ClearSelection();
				if (type == ReportType.Primary)
				{
					TerminalCell cell = default(TerminalCell);
					cell.Character = 'E';
					cell.ForeColor = 7;
					for (int i = 0; i < this.cells.Length; i++)
					{
						this.cells[i] = cell;
					}
				}
				else
				{
					throw ArgumentHelper.CreateOutOfRangeException("feature", type, "Argument is out of range of valid values.");
				}
				this.InvalidateCells(0, 0, this.columns, this.rows);
				this.UpdateScreenArea(0, 0, this.columns, this.rows);
			}
		}
		/// <summary>
		/// Copies a grid row without its trailing default blanks (a space on background 0). An
		/// all-blank row gives an empty array.
		/// </summary>
		TerminalCell[] GetTrimmedLine(int row)
		{
			int offset = row * this.columns;
			int last = this.columns - 1;
			while (last >= 0 && this.cells[offset + last].Character == ' ' && this.cells[offset + last].BackColor == 0)
			{
				last--;
			}
			if (last < 0)
			{
				return new TerminalCell[0];
			}
			TerminalCell[] array = new TerminalCell[last + 1];
			Array.Copy(this.cells, offset, array, 0, last + 1);
			return array;
		}
		/// <summary>
		/// Returns null for an index outside the history.
		/// </summary>
		TerminalCell[] ITerminalBuffer.GetLineCells(int index)
		{
			if (index >= 0 && index < this.history.Count)
			{
				return this.history[index];
			}
			return null;
		}
		/// <summary>
		/// Always appends from column to the end of the row, even when length is smaller. When
		/// length is larger, the result is padded with spaces.
		/// </summary>
		void ITerminalBuffer.ExtractText(int row, int column, int length, StringBuilder output)
		{
			lock (this.syncRoot)
			{
				int offset = row * this.columns + column;
				int available = this.columns - column;
				for (int i = 0; i < available; i++)
				{
					output.Append(this.cells[offset + i].Character);
				}
				if (length > available)
				{
					output.Append("".PadRight(length - available, ' '));
				}
			}
		}
		/// <summary>
		/// Scrolls the scroll region up one line. Returns true when the view's scroll range
		/// changed, so the caller should refresh. Only a full-screen region feeds history; a
		/// partial region is moved with CopyRegion.
		/// </summary>
		bool ScrollOneLine()
		{
			if (this.scrollRegionTop == 0)
			{
				if (this.scrollRegionBottom == this.rows)
				{
					bool result = false;
					if (this.activeBuffer == EraseMode.ToCursor)
					{
						int historyCount = this.history.Count;
						this.AddToHistory(this.GetTrimmedLine(0));
						if (historyCount != this.history.Count)
						{
							result = true;
						}
					}
					this.MoveCells(0, 1, this.columns, this.rows - 1, 0, 0);
					this.ResetCells(0, this.rows - 1, this.columns, 1);
					if (this.screen != null)
					{
						this.screen.SetColor(this.foreColor, this.backColor);
						this.screen.Scroll(1);
					}
					// When frozen, the view moves one line up so what is shown stays put.
					if (this.updatesSuspended)
					{
						this.viewportOffset++;
						this.ShiftSelection(1);
						result = false;
					}
					else if (this.viewportOffset == 0)
					{
						this.ShiftSelection(1);
						this.ScrollPixels(0, 1, this.columns, this.rows - 1, 0, 0);
						this.FillCells(0, this.rows - 1, this.columns, 1);
						this.InvalidateCursor();
					}
					else
					{
						if (this.activeBuffer == EraseMode.ToCursor)
						{
							// When scrolled back in the ToCursor buffer, the offset follows the
							// content until it reaches the history capacity. After that the pixels
							// scroll instead.
							if (this.viewportOffset < this.historyCapacity)
							{
								this.viewportOffset++;
								result = true;
							}
							else
							{
								this.ScrollPixels(0, 1, this.columns, this.rows - 1, 0, 0);
							}
						}
						this.ShiftSelection(1);
					}
					return result;
				}
			}
			this.buffer.CopyRegion(0, this.scrollRegionTop + 1, this.columns, this.scrollRegionBottom - this.scrollRegionTop - 1, 0, this.scrollRegionTop);
			return false;
		}
		/// <summary>
		/// Screen mode first saves the non-empty screen rows to history, newest first, leaving out
		/// blank rows at the bottom. Line mode also clears all history. The cursor is homed through
		/// SetScrollRegion (0, 0).
		/// </summary>
		void IScreenBuffer.ClearScreen(ClearMode mode)
		{
			bool flag = false;
			lock (this.syncRoot)
			{
				int historyCount = this.history.Count;
				if (mode == ClearMode.Screen)
				{
					List<TerminalCell[]> list = new List<TerminalCell[]>();
					for (int i = 0; i < this.rows; i++)
					{
						list.Insert(0, this.GetTrimmedLine(i));
					}
					int j = 0;
					while (j < list.Count)
					{
						if (list[j].Length != 0)
						{
							break;
						}
						j++;
					}
					list.RemoveRange(0, j);
					this.AddRangeToHistory(list);
				}
				this.buffer.SetScrollRegion(0, 0);
				this.buffer.ClearRegion(0, 0, this.columns, this.rows);
				if (mode == ClearMode.Line)
				{
					this.ClearSelection();
					this.history.Clear();
					flag = this.SetViewportOffset(0);
				}
				flag |= (historyCount != this.history.Count);
			}
			if (flag && !this.updatesSuspended)
			{
				this.actionHandler.Activate();
			}
		}
		/// <summary>
		/// Switches between the two cell grids. Entering ToEnd pushes the current screen into
		/// history; leaving it removes that many lines again. Switching to the buffer already
		/// active does nothing.
		/// </summary>
		void IScreenBuffer.EraseLine(EraseMode mode, bool clear)
		{
			bool flag = false;
			lock (this.syncRoot)
			{
				if (this.activeBuffer != mode)
				{
					switch (mode)
					{
					case EraseMode.ToCursor:
					case EraseMode.ToEnd:
						this.ClearSelection();
						if (this.viewportOffset != 0)
						{
							this.viewportOffset = 0;
							flag = true;
						}
						if (mode == EraseMode.ToEnd)
						{
							if (this.history.Count < this.historyCapacity - 1)
							{
								flag = true;
							}
							for (int i = 0; i < this.rows; i++)
							{
								this.history.Insert(0, this.GetTrimmedLine(i));
							}
						}
						else
						{
							// Assumes the rows pushed on entry are still at the front of history;
							// RemoveRange throws if history now holds fewer than rows lines.
							this.history.RemoveRange(0, this.rows);
							if (this.history.Count < this.historyCapacity - 1)
							{
								flag = true;
							}
						}
						TerminalCell[] array = this.cells;
						this.cells = this.backCells;
						this.backCells = array;
						this.activeBuffer = mode;
						if (clear)
						{
							this.ResetCells(0, 0, this.columns, this.rows);
						}
						this.InvalidateCells(0, 0, this.columns, this.rows);
						if (this.screen != null)
						{
							if (clear)
							{
								this.screen.SetColor(this.foreColor, this.backColor);
								this.screen.Clear(0, 0, this.columns, this.rows);
							}
							else
							{
								this.UpdateScreenArea(0, 0, this.columns, this.rows);
							}
						}
						break;
					}
				}
			}
			if (flag)
			{
				this.actionHandler.Activate();
			}
		}
		int IScreenBuffer.LeftMargin
		{
			get
			{
				return this.cursor.X;
			}
		}
		/// <summary>
		/// Clamped, because cursor.X can equal columns while a wrap is pending.
		/// </summary>
		int IScreenBuffer.RightMargin
		{
			get
			{
				int result;
				lock (this.syncRoot)
				{
					result = Math.Min(this.cursor.X, this.columns - 1);
				}
				return result;
			}
		}
		int IScreenBuffer.TopMargin
		{
			get
			{
				return this.cursor.Y;
			}
		}
		bool IScreenBuffer.OriginMode
		{
			get
			{
				return this.cursorVisible;
			}
			set
			{
				lock (this.syncRoot)
				{
					// Redraws only if the cursor is not suppressed by ScrollUp. While suppressed,
					// ScrollDown redraws it later.
					bool flag = this.cursorVisible != value && !this.cursorHidden;
					this.cursorVisible = value;
					if (flag)
					{
						this.InvalidateCells(this.cursor.X, this.cursor.Y + this.viewportOffset, 1, 1);
					}
				}
			}
		}
		/// <summary>
		/// Redraws the cursor cell without the cursor by forcing cursorHidden on during the draw,
		/// then restores the flag.
		/// </summary>
		void HideCursorCell()
		{
			if (this.cursorVisible && !this.cursorHidden && this.cursor.X < this.columns)
			{
				bool hidden = this.cursorHidden;
				this.cursorHidden = true;
				this.InvalidateCells(this.cursor.X, this.cursor.Y + this.viewportOffset, 1, 1);
				this.cursorHidden = hidden;
			}
		}
		public void InvalidateCursor()
		{
			if (this.cursorVisible && !this.cursorHidden)
			{
				this.InvalidateCells(this.cursor.X, this.cursor.Y + this.viewportOffset, 1, 1);
			}
		}
		public int Width
		{
			get
			{
				return this.rows;
			}
		}
		public int BottomMargin
		{
			get
			{
				return this.columns;
			}
		}
		TerminalCell[] ITerminalBuffer.Cells
		{
			get
			{
				return this.cells;
			}
		}
		/// <summary>
		/// Moves the cursor, clamped into the grid, and redraws the old and new cursor cells.
		/// </summary>
		void IScreenBuffer.SetScrollRegion(int x, int y)
		{
			lock (this.syncRoot)
			{
				int oldX = this.cursor.X;
				int oldY = this.cursor.Y;
				this.cursor.X = Math.Max(Math.Min(x, this.columns - 1), 0);
				this.cursor.Y = Math.Max(Math.Min(y, this.rows - 1), 0);
				if (this.cursorVisible && !this.cursorHidden)
				{
					this.InvalidateCells(oldX, oldY + this.viewportOffset, 1, 1);
					this.InvalidateCells(this.cursor.X, this.cursor.Y + this.viewportOffset, 1, 1);
				}
			}
		}
		void IScreenBuffer.WriteCharacter(char character)
		{
			this.buffer.WriteText(character.ToString());
		}
		/// <summary>
		/// Writes text at the cursor, handling BS/DEL, tab, CR and LF, with wrap and scrolling.
		/// Changed cells are tracked as a dirty run [dirtyStart, dirtyEnd] on the current row,
		/// flushed at each row change. dirtyEnd starts one below dirtyStart when the cursor is not
		/// drawn, so an untouched run is empty.
		/// </summary>
		void ITerminalBuffer.WriteText(string text)
		{
			bool scrolled = false;
			lock (this.syncRoot)
			{
				bool showCursor = this.cursorVisible && !this.cursorHidden;
				int dirtyStart = this.cursor.X;
				int dirtyEnd = this.cursor.X;
				if (!showCursor)
				{
					dirtyEnd--;
				}
				TerminalCell cell = default(TerminalCell);
				cell.BackColor = this.backColor;
				cell.ForeColor = this.foreColor;
				cell.Italic = this.italic;
				cell.Underline = this.underlineStyle;
				cell.Bold = (this.intensity == ScrollDirection.Down);
				cell.Blink = (this.blinkStyle != CursorStyle.Block);
				for (int i = 0; i < text.Length; i++)
				{
					char c = text[i];
					switch (c)
					{
					case '\b':
					case '\u007f':
						if (this.cursor.X > 0)
						{
							this.cursor.X--;
							if (c == '\u007f')
							{
								cell.Character = ' ';
								cell.IgnoreEndOfLine = false;
								this.cells[this.cursor.Y * this.columns + this.cursor.X] = cell;
							}
							dirtyStart = Math.Min(dirtyStart, this.cursor.X);
						}
						else if (this.cursor.Y > 0 && this.options.IsBackspaceWrap)
						{
							if (dirtyEnd >= dirtyStart)
							{
								this.UpdateLine(dirtyStart, this.cursor.Y, dirtyEnd - dirtyStart + 1);
							}
							dirtyEnd = (dirtyStart = this.columns - 1);
							if (!showCursor)
							{
								dirtyEnd--;
							}
							this.cursor.Y--;
							this.cursor.X = this.columns - 1;
							if (c == '\u007f')
							{
								cell.Character = ' ';
								cell.IgnoreEndOfLine = false;
								this.cells[this.cursor.Y * this.columns + this.cursor.X] = cell;
							}
						}
						continue;
					case '\t':
					{
						bool pastEnd = this.cursor.X >= this.columns;
						this.cursor.X = this.GetNextTabStop();
						bool breakLine = false;
						if (this.cursor.X >= this.columns)
						{
							if (this.options.IsDosWrap)
							{
								breakLine = true;
							}
							else if (pastEnd && this.options.IsAutoWrap)
							{
								if (this.cursor.X <= this.columns)
								{
									continue;
								}
								breakLine = true;
							}
							else
							{
								this.cursor.X = this.columns - 1;
							}
						}
						if (!breakLine)
						{
							dirtyEnd = Math.Max(dirtyEnd, this.cursor.X);
							continue;
						}
						break;
					}
					case '\n':
					case '\r':
						break;
					default:
						if (c < ' ')
						{
							c = ' ';
						}
						if (this.cursor.X >= this.columns)
						{
							// A pending wrap: step back so this character is handled again after
							// the line break below.
							i--;
						}
						else
						{
							cell.Character = c;
							cell.IgnoreEndOfLine = false;
							int index = this.cursor.Y * this.columns + this.cursor.X;
							int changedColumn = this.cursor.X;
							if (showCursor)
							{
								dirtyEnd = Math.Max(dirtyEnd, this.cursor.X + 1);
							}
							else if (dirtyEnd < changedColumn)
							{
								// Without a visible cursor, a space written over an identical
								// space does not widen the dirty run.
								if (c == ' ')
								{
									TerminalCell previous = this.cells[index];
									if (previous.Character == c && cell.BackColor == previous.BackColor)
									{
										changedColumn = dirtyEnd;
									}
								}
								dirtyEnd = changedColumn;
							}
							this.cells[index] = cell;
							this.cursor.X++;
							if (this.cursor.X < this.columns)
							{
								continue;
							}
							if (!this.options.IsAutoWrap)
							{
								this.cursor.X = this.columns - 1;
								continue;
							}
							// At exactly columns with auto-wrap on, the wrap waits for the next
							// character (deferred wrap), unless DOS wrap forces it now.
							if (this.cursor.X <= this.columns && !this.options.IsDosWrap)
							{
								continue;
							}
						}
						break;
					}
					// An LF that arrives during a pending wrap is handled as a plain wrap (c
					// becomes '\0'), so the line breaks only once.
					if (this.cursor.X >= this.columns && c == '\n')
					{
						c = '\0';
					}
					if (c != '\n')
					{
						if (c != '\r')
						{
							// Marks the row as wrapped, so selection and word expansion treat it
							// as continuing onto the next row.
							this.cells[this.cursor.Y * this.columns + this.columns - 1].IgnoreEndOfLine = true;
						}
						this.cursor.X = 0;
					}
					int row = this.cursor.Y;
					if (c != '\r')
					{
						int nextRow = row + 1;
						// Reaching the scroll region bottom scrolls instead of moving the cursor.
						// The dirty run is flushed first because the rows move.
						if (nextRow == this.scrollRegionBottom)
						{
							if (dirtyEnd >= dirtyStart)
							{
								this.UpdateLine(dirtyStart, row, dirtyEnd - dirtyStart + 1);
							}
							this.HideCursorCell();
							scrolled |= this.ScrollOneLine();
							dirtyEnd = (dirtyStart = this.cursor.X);
							if (!showCursor)
							{
								dirtyEnd--;
							}
							continue;
						}
						else if (nextRow >= this.rows)
						{
							this.cursor.Y = this.rows - 1;
						}
						else
						{
							this.cursor.Y = nextRow;
						}
					}
					if (dirtyEnd >= dirtyStart)
					{
						this.UpdateLine(dirtyStart, row, dirtyEnd - dirtyStart + 1);
					}
					dirtyStart = (dirtyEnd = this.cursor.X);
					if (!showCursor)
					{
						dirtyEnd--;
					}
				}
				if (dirtyEnd >= dirtyStart)
				{
					this.UpdateLine(dirtyStart, this.cursor.Y, dirtyEnd - dirtyStart + 1);
				}
			}
			if (scrolled && !this.updatesSuspended)
			{
				this.actionHandler.Activate();
			}
		}
		/// <summary>
		/// The caller owns the returned bitmap. It is drawn with the given font, with no scrollback
		/// offset.
		/// </summary>
#if NETFRAMEWORK
		[SecuritySafeCritical]
		public System.Drawing.Bitmap RenderToBitmap(TerminalFont terminalFont)
		{
			System.Drawing.Bitmap result;
			lock (this.syncRoot)
			{
				System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(this.columns * terminalFont.Width, this.rows * terminalFont.Height);
				using (TerminalRenderer bitmapRenderer = TerminalRenderer.CreateForBitmap(bitmap))
				{
					this.DrawCells(bitmapRenderer, terminalFont, 0, 0, this.columns, this.rows);
				}
				result = bitmap;
			}
			return result;
		}
#endif
		void UpdateScreenArea(int left, int top, int width, int height)
		{
			if (this.screen == null)
			{
				return;
			}
			if (top >= 0)
			{
				if (top < this.rows)
				{
					if (width > 0)
					{
						if (height > 0)
						{
							for (int i = 0; i < height; i++)
							{
								this.UpdateScreenLine(left, top + i, width);
							}
							return;
						}
					}
				}
			}
		}
		/// <summary>
		/// Writes one grid row to the console screen, split into runs of the same foreground and
		/// background so each run needs one SetColor call.
		/// </summary>
		void UpdateScreenLine(int left, int row, int width)
		{
			if (this.screen == null)
			{
				return;
			}
			if (row >= 0)
			{
				if (row < this.rows)
				{
					if (width > 0)
					{
						if (left + width > this.columns)
						{
							width = this.columns - left;
						}
						int fore = -1;
						int back = -1;
						StringBuilder stringBuilder = new StringBuilder();
						int index = row * this.columns + left;
						for (int i = 0; i < width; i++)
						{
							TerminalCell cell = this.cells[index];
							if (fore != cell.ForeColor || back != cell.BackColor)
							{
								if (i > 0)
								{
									this.screen.SetColor(fore, back);
									this.screen.Write(left, row, stringBuilder.ToString());
									left += stringBuilder.Length;
									stringBuilder.Length = 0;
								}
								fore = cell.ForeColor;
								back = cell.BackColor;
							}
							stringBuilder.Append(cell.Character);
							index++;
						}
						this.screen.SetColor(fore, back);
						this.screen.Write(left, row, stringBuilder.ToString());
						return;
					}
				}
			}
		}
		void UpdateLine(int left, int row, int width)
		{
			if (this.screen != null)
			{
				this.UpdateScreenLine(left, row, width);
			}
			if (this.isDummyRenderer)
			{
				return;
			}
			this.DrawCells(this.renderer, this.font, left, row + this.viewportOffset, width, 1);
		}
		public void InvalidateCells(int left, int top, int width, int height)
		{
			if (this.isDummyRenderer)
			{
				return;
			}
			this.DrawCells(this.renderer, this.font, left, top, width, height);
		}
		public void InvalidateRects(IEnumerable<Rectangle> rectangles)
		{
			if (this.isDummyRenderer)
			{
				return;
			}
			foreach (Rectangle rectangle in rectangles)
			{
				this.DrawCells(this.renderer, this.font, rectangle.Left, rectangle.Top, rectangle.Width, rectangle.Height);
			}
		}
		/// <summary>
		/// Draws cells at view rows, where row counts from the top of the view, so rows above
		/// viewportOffset come from history. Shared brushes for indexes under 16 are cached;
		/// brushes for higher indexes are made per run and disposed here. options must be set.
		/// </summary>
		[SecuritySafeCritical]
		public void DrawCells(TerminalRenderer target, TerminalFont terminalFont, int column, int row, int columnCount, int rowCount)
		{
			if (target.IsDummy)
			{
				return;
			}
			if (terminalFont == null)
			{
				throw new InvalidOperationException("Font not specified.");
			}
			lock (this.syncRoot)
			{
				if (this.disposed)
				{
					return;
				}
				if (this.palette.ChangeCount != this.paletteVersion || this.options.SchemeVersion != this.schemeVersion)
				{
					this.RefreshPalette();
				}
				SolidColorBrush defaultBrush = this.brushes[0];
				if (this.options.ColorScheme != ColorScheme.Color)
				{
					int defaultFore = 0;
					int defaultBack = 0;
					FontStyle defaultStyle;
					this.options.ResolveColors(this.palette, false, ConsoleUnderline.None, false, false, ref defaultFore, ref defaultBack, out defaultStyle);
					if (defaultBack < 16)
					{
						if (this.brushes[defaultBack] == null)
						{
							this.brushes[defaultBack] = new SolidColorBrush(this.palette.GetColor(defaultBack));
						}
						defaultBrush = this.brushes[defaultBack];
					}
				}
				int currentBack = 0;
				SolidColorBrush backBrush = this.brushes[0];
				int currentFore = 0;
				SolidColorBrush foreBrush = this.brushes[0];
				try
				{
					terminalFont.ResetDrawingState();
					int charWidth = terminalFont.Width;
					int charHeight = terminalFont.Height;
					int offset = (row - this.viewportOffset) * this.columns + column;
					int y = row;
					for (int i = 0; i < rowCount; i++)
					{
						int x = column;
						if (y >= 0 && y < this.rows)
						{
							TerminalCell[] line = null;
							if (offset < 0)
							{
								// Example: with 80 columns, offset -1 to -80 maps to history[0]
								// and -81 maps to history[1].
								int historyIndex = (-offset - 1) / this.columns;
								if (historyIndex < this.history.Count)
								{
									line = this.history[historyIndex];
								}
								else
								{
									line = new TerminalCell[0];
								}
							}
							bool cursorRow = this.cursorVisible && !this.cursorHidden && y == this.cursor.Y + this.viewportOffset;
							int selectionLeft = this.columns;
							int selectionRight = -1;
							int lineIndex = y - this.viewportOffset;
							if (this.selectionMode >= 0 && lineIndex >= this.selectionStart.Y && lineIndex <= this.selectionEnd.Y)
							{
								selectionLeft = (lineIndex == this.selectionStart.Y || this.selectionMode == TextSelectionMode.Block) ? this.selectionStart.X : 0;
								selectionRight = (lineIndex == this.selectionEnd.Y || this.selectionMode == TextSelectionMode.Block) ? this.selectionEnd.X + 1 : this.columns;
							}
							for (int j = 0; j < columnCount; j++)
							{
								// Negative columns are filled with the default background and
								// skipped.
								if (x < 0)
								{
									target.FillBackground(defaultBrush, x * charWidth, y * charHeight, Math.Min(columnCount, -x) * charWidth, charHeight);
									j = -x;
									if (j >= columnCount)
									{
										continue;
									}
								}
								FontStyle style = FontStyle.Regular;
								TerminalCell cell;
								if (offset >= 0)
								{
									if (x >= this.columns)
									{
										target.FillBackground(defaultBrush, x * charWidth, y * charHeight, (columnCount - j) * charWidth, charHeight);
										continue;
									}
									cell = this.cells[offset + j];
								}
								else
								{
									if (x >= line.Length)
									{
										cell = this.blankLine[0];
									}
									else
									{
										cell = line[x];
									}
								}
								int fore = cell.ForeColor;
								int back = cell.BackColor;
								if (this.options.ColorScheme == ColorScheme.Color)
								{
									style = this.options.BuildFontStyle(cell.Italic, cell.Underline, cell.Bold, cell.Blink);
								}
								else
								{
									this.options.ResolveColors(this.palette, cell.Italic, cell.Underline, cell.Bold, cell.Blink, ref fore, ref back, out style);
								}
								bool isCursor = false;
								bool isSelected = false;
								if (cursorRow && x == this.cursor.X)
								{
									isCursor = true;
									this.actionHandler.ReadCursorPosition(ref fore, ref back);
								}
								else if (x >= selectionLeft && x < selectionRight)
								{
									int swap = fore;
									fore = back;
									back = swap;
									// Selected cells swap colours. If that would hide the text
									// (same colours), the background becomes 7; a swapped
									// foreground of 7 gets background 0.
									if (fore == back)
									{
										back = 7;
									}
									else if (fore == 7)
									{
										back = 0;
									}
									isSelected = true;
								}
								if (currentBack != back)
								{
									if (currentBack >= 16)
									{
										backBrush.Dispose();
									}
									if (back >= 16)
									{
										backBrush = new SolidColorBrush(this.palette.GetColor(back));
									}
									else
									{
										if (this.brushes[back] == null)
										{
											this.brushes[back] = new SolidColorBrush(this.palette.GetColor(back));
										}
										backBrush = this.brushes[back];
									}
									currentBack = back;
								}
								char character = cell.Character;
								// Runs of identical plain spaces are drawn as one background fill.
								// The run stops at the cursor, at a selection edge, or at any
								// change of attributes.
								if (!isCursor && character == ' ' && (style & (FontStyle.Underline | FontStyle.Strikeout)) == 0)
								{
									int run;
									for (run = 1; x + run < this.columns; run++)
									{
										if (j + run >= columnCount)
										{
											break;
										}
										if (y == this.cursor.Y + this.viewportOffset && x + run == this.cursor.X)
										{
											break;
										}
										if (isSelected)
										{
											if (x + run >= selectionRight)
											{
												break;
											}
										}
										else if (x + run < selectionRight && x + run >= selectionLeft)
										{
											break;
										}
										TerminalCell next;
										if (offset >= 0)
										{
											next = this.cells[offset + j + run];
										}
										else if (x + run >= line.Length)
										{
											next = this.blankLine[0];
										}
										else
										{
											next = line[x + run];
										}
										if (next.Character != character || next.Underline != cell.Underline || next.Blink != cell.Blink || next.BackColor != cell.BackColor)
										{
											break;
										}
									}
									target.FillBackground(backBrush, x * charWidth, y * charHeight, run * charWidth, charHeight);
									x += run;
									j += run - 1;
									continue;
								}
								if (currentFore != fore)
								{
									if (currentFore >= 16)
									{
										foreBrush.Dispose();
									}
									if (fore >= 16)
									{
										foreBrush = new SolidColorBrush(this.palette.GetColor(fore));
									}
									else
									{
										if (this.brushes[fore] == null)
										{
											this.brushes[fore] = new SolidColorBrush(this.palette.GetColor(fore));
										}
										foreBrush = this.brushes[fore];
									}
									currentFore = fore;
								}
								if (this.disposed)
								{
									return;
								}
								target.DrawCharacter(character, x * charWidth, y * charHeight, terminalFont, style, foreBrush, backBrush);
								x++;
							}
						}
						else
						{
							int pixelTop = y * charHeight;
							if (pixelTop >= this.pixelHeight)
							{
								break;
							}
							int pixelBottom = pixelTop + charHeight;
							if (pixelBottom >= 0)
							{
								target.FillBackground(defaultBrush, x * charWidth, pixelTop, columnCount * charWidth, charHeight);
							}
						}
						offset += this.columns;
						y++;
					}
				}
				finally
				{
					// Runs even when drawing throws, so the frame is finished and temporary
					// brushes are released.
					target.BeginFrame();
					if (currentFore >= 16)
					{
						foreBrush.Dispose();
					}
					if (currentBack >= 16)
					{
						backBrush.Dispose();
					}
				}
			}
		}
		/// <summary>
		/// Writes the history (oldest first) and then the given grid as plain text, one line per
		/// row. Control characters are written as spaces.
		/// </summary>
		void CaptureText(Stream output, TerminalCell[] screenCells, bool includeHistory)
		{
			lock (this.syncRoot)
			{
				if (output == null)
				{
					throw new ArgumentNullException("output");
				}
				if (screenCells == null)
				{
					throw new ArgumentNullException("cells");
				}
				StreamWriter streamWriter = new StreamWriter(output);
				ArrayList lines = new ArrayList();
				if (includeHistory)
				{
					lines.AddRange(this.history);
				}
				int column = 0;
				TerminalCell[] line = new TerminalCell[this.columns];
				// Splits the flat cell array into rows of this.columns. Rows are inserted at the
				// front so they share history's newest-first order; the loop below then reads them
				// back to front.
				for (int i = 0; i < screenCells.Length; i++)
				{
					if (column >= this.columns)
					{
						lines.Insert(0, line);
						column = 0;
						line = new TerminalCell[this.columns];
					}
					line[column] = screenCells[i];
					column++;
				}
				lines.Insert(0, line);
				for (int j = lines.Count - 1; j >= 0; j--)
				{
					TerminalCell[] current = (TerminalCell[])lines[j];
					for (int l = 0; l < current.Length; l++)
					{
						char character = current[l].Character;
						streamWriter.Write((character < ' ') ? ' ' : character);
					}
					streamWriter.WriteLine();
				}
				streamWriter.Flush();
			}
		}
		void CaptureAnsi(Stream output, TerminalCell[] screenCells, bool includeHistory, bool includeResolution)
		{
			lock (this.syncRoot)
			{
				if (output == null)
				{
					throw new ArgumentNullException("output");
				}
				if (screenCells == null)
				{
					throw new ArgumentNullException("cells");
				}
				StreamWriter streamWriter = new StreamWriter(output);
				if (includeResolution)
				{
					// Optional prefix that records the grid's columns and rows ahead of the cell
					// data.
					streamWriter.Write("\u001b[{0}$|\u001b[{1}*|", this.columns, this.rows);
				}
				ArrayList lines = new ArrayList();
				if (includeHistory)
				{
					lines.AddRange(this.history);
				}
				int column = 0;
				TerminalCell[] line = new TerminalCell[this.columns];
				for (int i = 0; i < screenCells.Length; i++)
				{
					if (column >= this.columns)
					{
						lines.Insert(0, line);
						column = 0;
						line = new TerminalCell[this.columns];
					}
					line[column] = screenCells[i];
					column++;
				}
				lines.Insert(0, line);
				ArrayList attributes = new ArrayList();
				int back = -1;
				int fore = -1;
				ConsoleUnderline underline = ConsoleUnderline.None;
				for (int j = lines.Count - 1; j >= 0; j--)
				{
					TerminalCell[] current = (TerminalCell[])lines[j];
					for (int k = 0; k < current.Length; k++)
					{
						if (back != current[k].BackColor)
						{
							back = current[k].BackColor;
							attributes.Add(TerminalPalette.FormatSgrColor(back, false));
						}
						if (fore != current[k].ForeColor)
						{
							fore = current[k].ForeColor;
							attributes.Add(TerminalPalette.FormatSgrColor(fore, true));
						}
						if (underline != current[k].Underline)
						{
							underline = current[k].Underline;
							switch (underline)
							{
							case ConsoleUnderline.None:
								attributes.Add(24);
								break;
							case ConsoleUnderline.Single:
								attributes.Add(4);
								break;
							case ConsoleUnderline.Double:
								attributes.Add(21);
								break;
							}
						}
						if (attributes.Count > 0)
						{
							streamWriter.Write("\u001b[{0}", attributes[0]);
							for (int l = 1; l < attributes.Count; l++)
							{
								streamWriter.Write(";{0}", attributes[l]);
							}
							streamWriter.Write("m");
							attributes.Clear();
						}
						char character = current[k].Character;
						streamWriter.Write((character < ' ') ? ' ' : character);
					}
					if (j == 0)
					{
						streamWriter.Write("\u001b[m");
					}
					else
					{
						// After each line the attributes are reset and CRLF is written; the colour
						// state is reset so the next line writes its colours again. A non-empty
						// line also gets a backspace before the CRLF.
						streamWriter.Write("\u001b[m{0}\r\n", (current.Length == 0) ? "" : "\b");
					}
					fore = (back = -1);
				}
				streamWriter.Flush();
			}
		}
		/// <summary>
		/// Writes an XHTML page with one span per colour run and &lt;u&gt; for underline. Control
		/// characters become &amp;nbsp;, and quotes, &amp;, &lt; and &gt; are escaped as numeric
		/// entities.
		/// </summary>
		void CaptureHtml(Stream output, TerminalCell[] screenCells, bool includeHistory)
		{
			lock (this.syncRoot)
			{
				if (output == null)
				{
					throw new ArgumentNullException("output");
				}
				if (screenCells == null)
				{
					throw new ArgumentNullException("cells");
				}
				StreamWriter streamWriter = new StreamWriter(output);
				streamWriter.WriteLine("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
				streamWriter.WriteLine("<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">");
				streamWriter.WriteLine("<html xmlns=\"http://www.w3.org/1999/xhtml\">");
				streamWriter.WriteLine("<head>");
				streamWriter.WriteLine("<title>Terminal</title>");
				streamWriter.WriteLine("</head>");
				streamWriter.WriteLine("<body style=\"font-family: courier new; font-size: 11pt\">");
				streamWriter.WriteLine();
				ArrayList lines = new ArrayList();
				if (includeHistory)
				{
					lines.AddRange(this.history);
				}
				int column = 0;
				TerminalCell[] line = new TerminalCell[this.columns];
				for (int i = 0; i < screenCells.Length; i++)
				{
					if (column >= this.columns)
					{
						lines.Insert(0, line);
						column = 0;
						line = new TerminalCell[this.columns];
					}
					line[column] = screenCells[i];
					column++;
				}
				lines.Insert(0, line);
				bool first = true;
				int back = 0;
				int fore = 0;
				ConsoleUnderline underline = ConsoleUnderline.None;
				for (int j = lines.Count - 1; j >= 0; j--)
				{
					TerminalCell[] current = (TerminalCell[])lines[j];
					for (int k = 0; k < current.Length; k++)
					{
						if (back != current[k].BackColor || fore != current[k].ForeColor || first)
						{
							back = current[k].BackColor;
							fore = current[k].ForeColor;
							if (!first)
							{
								if (underline != ConsoleUnderline.None)
								{
									underline = ConsoleUnderline.None;
									streamWriter.Write("</u>");
								}
								streamWriter.Write("</span>");
							}
							Color foreground = this.palette.GetColor(fore);
							Color background = this.palette.GetColor(back);
							streamWriter.Write("<span style=\"background-color: #{0:x2}{1:x2}{2:x2}; color: #{3:x2}{4:x2}{5:x2}\">", new object[]
							{
								background.R,
								background.G,
								background.B,
								foreground.R,
								foreground.G,
								foreground.B
							});
						}
						if (underline != current[k].Underline || first)
						{
							if (!first && underline != ConsoleUnderline.None)
							{
								streamWriter.Write("</u>");
							}
							underline = current[k].Underline;
							if (underline != ConsoleUnderline.None)
							{
								streamWriter.Write("<u>");
							}
						}
						char character = current[k].Character;
						if (character <= ' ')
						{
							streamWriter.Write("&nbsp;");
						}
						else
						{
							switch (character)
							{
							case '"':
							case '&':
							case '<':
							case '>':
								streamWriter.Write("&#{0};", (int)character);
								break;
							default:
								streamWriter.Write(character);
								break;
							}
						}
						if (first)
						{
							first = false;
						}
					}
					streamWriter.WriteLine("<br />");
				}
				streamWriter.WriteLine("</span>");
				streamWriter.WriteLine();
				streamWriter.WriteLine("</body>");
				streamWriter.WriteLine("</html>");
				streamWriter.Flush();
			}
		}
		[SecuritySafeCritical]
		void CaptureImage(Stream output, TerminalFont terminalFont, System.Drawing.Imaging.ImageFormat format)
		{
#if NETFRAMEWORK
			using (System.Drawing.Bitmap bitmap = this.RenderToBitmap(terminalFont))
			{
				bitmap.Save(output, format);
			}
#else
			throw new PlatformNotSupportedException("Image capture draws through GDI; it runs in the net48 build only.");
#endif
		}
		/// <summary>
		/// source selects which grid to save: Inactive means the grid on screen (cells), Active
		/// means the other one (backCells). Image formats always draw the grid on screen. The
		/// cursor is hidden during the capture unless DoNotHideCursor is set.
		/// </summary>
		[SecuritySafeCritical]
		public void Capture(Stream output, TerminalCaptureFormat format, TerminalCaptureOptions captureOptions, TerminalFont terminalFont, ConnectionPhase source)
		{
			lock (this.syncRoot)
			{
				if (output == null)
				{
					throw new ArgumentNullException("output");
				}
				TerminalCell[] array;
				switch (source)
				{
				case ConnectionPhase.Inactive:
					array = this.cells;
					break;
				case ConnectionPhase.Active:
					array = this.backCells;
					break;
				default:
					throw ArgumentHelper.CreateOutOfRangeException("buffer", source, "Argument is out of range of valid values.");
				}
				bool hidden = this.cursorHidden;
				try
				{
					if ((captureOptions & TerminalCaptureOptions.DoNotHideCursor) == 0)
					{
						this.cursorHidden = true;
					}
					bool includeHistory = (captureOptions & TerminalCaptureOptions.SaveHistory) != 0;
					switch (format)
					{
					case TerminalCaptureFormat.Bmp:
						this.CaptureImage(output, terminalFont, System.Drawing.Imaging.ImageFormat.Bmp);
						break;
					case TerminalCaptureFormat.Jpeg:
						this.CaptureImage(output, terminalFont, System.Drawing.Imaging.ImageFormat.Jpeg);
						break;
					case TerminalCaptureFormat.Png:
						this.CaptureImage(output, terminalFont, System.Drawing.Imaging.ImageFormat.Png);
						break;
					case TerminalCaptureFormat.Gif:
						this.CaptureImage(output, terminalFont, System.Drawing.Imaging.ImageFormat.Gif);
						break;
					case TerminalCaptureFormat.Tiff:
						this.CaptureImage(output, terminalFont, System.Drawing.Imaging.ImageFormat.Tiff);
						break;
					case TerminalCaptureFormat.Text:
						this.CaptureText(output, array, includeHistory);
						break;
					case TerminalCaptureFormat.Ansi:
						this.CaptureAnsi(output, array, includeHistory, (captureOptions & TerminalCaptureOptions.SaveTerminalResolution) != 0);
						break;
					case TerminalCaptureFormat.Html:
						this.CaptureHtml(output, array, includeHistory);
						break;
					default:
						throw ArgumentHelper.CreateOutOfRangeException("format", format, "Unknown capture format.");
					}
				}
				finally
				{
					this.cursorHidden = hidden;
				}
			}
		}
		void ITerminalBuffer.InsertCharacters()
		{
			this.renderer.EndFrame();
			if (this.screen != null)
			{
				this.screen.SetCursorPosition(0, 0, false);
			}
		}
		/// <summary>
		/// Sends the cursor to the console screen. A hidden cursor, or one with a pending wrap, is
		/// reported as hidden at (0, 0).
		/// </summary>
		void ITerminalBuffer.DeleteCharacters()
		{
			if (this.screen != null)
			{
				int x = this.cursor.X;
				int y = this.cursor.Y;
				bool visible = this.cursorVisible;
				if (x >= this.columns)
				{
					visible = false;
				}
				if (!visible)
				{
					x = 0;
					y = 0;
				}
				this.screen.SetCursorPosition(x, y, visible);
			}
			this.renderer.Reset();
		}
	}
}
